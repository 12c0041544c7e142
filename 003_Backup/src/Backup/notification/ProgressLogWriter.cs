using System.IO;

namespace GaldaVia.DalreNo.Backup.Notification
{
	/// <summary>
	/// Writes the progress log of the backup.
	/// </summary>
	public sealed class ProgressLogWriter
	{
		private static StreamWriter _writer;

		private ProgressLogWriter()
		{
		}

		/// <summary>
		/// Create the progress log.
		/// </summary>
		public static void Init(string path)
		{
			_writer = new StreamWriter(path, false);
		}

		/// <summary>
		/// Write an empty line.
		/// </summary>
		public static void WriteLine()
		{
			_writer.WriteLine();
		}

		/// <summary>
		/// Write a line.
		/// </summary>
		public static void WriteLine(string text)
		{
			_writer.WriteLine(text);
		}

		/// <summary>
		/// Write the buffered lines to the file.
		/// </summary>
		public static void Flush()
		{
			_writer.Flush();
		}

		/// <summary>
		/// Close the progress log; a second call does nothing.
		/// </summary>
		public static void Close()
		{
			if (_writer != null)
			{
				_writer.Close();
				_writer = null;
			}
		}
	}
}
