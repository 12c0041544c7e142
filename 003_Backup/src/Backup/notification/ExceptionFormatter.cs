using System;
using System.Text;

namespace GaldaVia.DalreNo.Backup.Notification
{
	/// <summary>
	/// Converts an exception into a text for the event log and the mail.
	/// </summary>
	public sealed class ExceptionFormatter
	{
		private ExceptionFormatter()
		{
		}

		/// <summary>
		/// The header, then type, message and stack trace of the exception and
		/// of its inner exceptions.
		/// </summary>
		public static string Convert(Exception exception, string header)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(header);
			for (Exception ex = exception; ex != null; ex = ex.InnerException)
			{
				sb.Append(Environment.NewLine + Environment.NewLine);
				sb.Append(ex.GetType().FullName + ": " + ex.Message + Environment.NewLine);
				sb.Append(ex.StackTrace);
			}
			return sb.ToString();
		}
	}
}
