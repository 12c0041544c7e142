using System;
using System.Net.Mail;

namespace GaldaVia.DalreNo.Backup.Notification
{
	/// <summary>
	/// Sends the notification mails.
	/// </summary>
	public sealed class MailManager
	{
		private static EmailSettings _email;
		private static string _datePrefix;

		private MailManager()
		{
		}

		/// <summary>Mail settings, null if no mail is to be sent</summary>
		public static EmailSettings Email
		{
			get { return _email; }
			set { _email = value; }
		}

		/// <summary>Date prefix of the running backup, put before the subject</summary>
		public static string DatePrefix
		{
			get { return _datePrefix; }
			set { _datePrefix = value; }
		}

		/// <summary>
		/// Send a mail. A mail that cannot be sent is written to the event log.
		/// </summary>
		public static void Send(string subject, string body)
		{
			if (_email == null)
				return;

			if (_datePrefix != null)
				subject = _datePrefix + " " + subject;

			try
			{
				SmtpClient client = new SmtpClient(_email.Server);
				client.Send(_email.From, _email.To, subject, body);
			}
			catch (SmtpException ex)
			{
				BackupEventLog.WriteEntry(ExceptionFormatter.Convert(ex, subject), 205);
			}
		}
	}
}
