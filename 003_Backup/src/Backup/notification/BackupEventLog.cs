using System;
using System.Diagnostics;

namespace GaldaVia.DalreNo.Backup.Notification
{
	/// <summary>
	/// Writes the entries of the program into the Application event log.
	/// </summary>
	/// <remarks>
	/// Event ids 1xx are information, 2xx warnings and 3xx errors.
	/// </remarks>
	public sealed class BackupEventLog
	{
		private BackupEventLog()
		{
		}

		/// <summary>The event source: the program name</summary>
		private static string Source
		{
			get { return AppDomain.CurrentDomain.FriendlyName.Replace(".exe", ""); }
		}

		/// <summary>
		/// Create the event source of the program, if it does not exist.
		/// </summary>
		public static void InitLog()
		{
			if (EventLog.SourceExists(Source) == false)
				EventLog.CreateEventSource(Source, "Application");
		}

		/// <summary>
		/// Write an entry.
		/// </summary>
		public static void WriteEntry(string message, int eventID)
		{
			EventLogEntryType type = EventLogEntryType.Information;
			if (eventID >= 300)
				type = EventLogEntryType.Error;
			else if (eventID >= 200)
				type = EventLogEntryType.Warning;

			EventLog.WriteEntry(Source, message, type, eventID);
		}
	}
}
