using System;
using System.IO;
using System.Text;

namespace GaldaVia.DalreNo.Backup.Notification
{
	/// <summary>
	/// Writes the warnings of the backup. The warning log file is only
	/// created when the first warning is written.
	/// </summary>
	public sealed class WarningLogWriter
	{
		private static string _path;
		private static StringBuilder _warnings = new StringBuilder();

		private WarningLogWriter()
		{
		}

		/// <summary>True if a warning was written</summary>
		public static bool HasWarnings
		{
			get { return _warnings.Length > 0; }
		}

		/// <summary>All warnings, one a line</summary>
		public static string WarningText
		{
			get { return _warnings.ToString(); }
		}

		/// <summary>
		/// Set the warning log; a warning log of an earlier run is removed.
		/// </summary>
		public static void Init(string path)
		{
			_path = path;
			File.Delete(path);
		}

		/// <summary>
		/// Write a warning line.
		/// </summary>
		public static void WriteWarning(string text)
		{
			_warnings.Append(text + Environment.NewLine);
			File.AppendAllText(_path, text + Environment.NewLine);
		}
	}
}
