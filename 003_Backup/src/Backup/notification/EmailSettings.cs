namespace GaldaVia.DalreNo.Backup.Notification
{
	/// <summary>
	/// Settings for the notification mail (config section SmtpMail).
	/// </summary>
	public class EmailSettings
	{
		private string _server;
		private string _to;
		private string _from;

		/// <summary>SMTP server</summary>
		public string Server
		{
			get { return _server; }
			set { _server = value; }
		}

		/// <summary>Receiver address</summary>
		public string To
		{
			get { return _to; }
			set { _to = value; }
		}

		/// <summary>Sender address</summary>
		public string From
		{
			get { return _from; }
			set { _from = value; }
		}
	}
}
