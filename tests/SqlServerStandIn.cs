/*
 * Runs a Python TDS server from stubs/sqlserver on a SQLite file, log.db, that is first filled by
 * the BackupLog.sql script. The backup's MSSql logging is pointed at this server with
 * DatabaseLogging, and the logged rows are read back with Rows. The constructor returns only once
 * the port accepts connections, and Dispose kills the server process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GaldaVia.DalreNo.Backup.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in (stubs/sqlserver) on a free port with the
	/// log table of 003_Backup/src/DataLogging/BackupLog.sql in a SQLite file of the run.
	/// </summary>
	internal class SqlServerStandIn : IDisposable
	{
		private BackupRun _run;
		/// <summary>
		/// FreePort sets this as a field initializer, before the constructor body starts the server
		/// on it.
		/// </summary>
		private int _port = FreePort();
		private Process _process;

		public SqlServerStandIn(BackupRun run)
		{
			_run = run;
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test's base directory to the folder that holds Backup.sln. The
			// script and server paths are resolved from that folder.
			while (File.Exists(Path.Combine(root, "Backup.sln")) == false)
				root = Path.GetDirectoryName(root);

			Python("sqlite3.connect('log.db').executescript(open(sys.argv[1]).read())", Path.Combine(root, "003_Backup/src/DataLogging/BackupLog.sql"));
			ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs/sqlserver/tds_server.py") + "\" " + _port + " log.db");
			info.WorkingDirectory = run.Folder;
			info.UseShellExecute = false;
			_process = Process.Start(info);
			// Polls every 100 ms. Attempt 100 rethrows the SocketException, so a server that never
			// opens its port fails the test after about ten seconds.
			for (int i = 0; ; i++)
			{
				try
				{
					new TcpClient("127.0.0.1", _port).Close();
					break;
				}
				catch (SocketException)
				{
					if (i == 100)
						throw;
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>A config section DatabaseLogging pointed at the port</summary>
		public static string DatabaseLogging(int port)
		{
			return "<DatabaseLogging><Type Name=\"MSSql\"/><Connection Name=\"Server=127.0.0.1," + port +
				";Database=backup;User ID=backup;Password=backup;\"/><Table Name=\"BackupLog\"/></DatabaseLogging>";
		}

		public int Port
		{
			get { return _port; }
		}

		public static int FreePort()
		{
			// Port 0 lets the system choose an unused port, which is read back and released for
			// the server to bind.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>The rows of a query on the log table, columns joined by "|"</summary>
		public List<string> Rows(string query)
		{
			string output = Python("[print('|'.join(map(str, row))) for row in sqlite3.connect('log.db').execute(sys.argv[1])]", query);
			// Splitting on newlines and dropping empty entries gives one string per row, and an
			// empty list when the query returns no rows.
			return new List<string>(output.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
		}

		private string Python(string code, string argument)
		{
			int exitCode;
			// Imports sqlite3 and sys ahead of the code and passes the argument as sys.argv[1]. A
			// non-zero exit code throws, with the process output as the message.
			string output = _run.Execute("python3", "-c \"import sqlite3, sys; " + code + "\" \"" + argument + "\"", null, out exitCode);
			if (exitCode != 0)
				throw new InvalidOperationException(output);
			return output;
		}

		public void Dispose()
		{
			_process.Kill();
			_process.WaitForExit();
		}
	}
}
