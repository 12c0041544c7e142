using System;
using GaldaVia.DalreNo.Backup;

namespace GaldaVia.FullBackup
{
	
	/// <summary>
	/// Windows console application that runs FullBackup.
	/// </summary>
	public class FullBackupConsole
	{

		[STAThread]
		static int Main(string[] args)
		{
			// The process exit code is whatever StartApp returns.
			return BackupConsole.StartApp(new FullConfig(), new FullBackup());
		}
	}
}
