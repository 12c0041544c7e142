/*
 * Checks how the backup program handles licences. Without License.xml it runs as an evaluation
 * copy, and the end date it reports follows from the last write time of Backup.dll. A licence file
 * whose key is rejected stops the run with exit code 1 before any date folder is made. The
 * evaluation ends after 30 days.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace GaldaVia.DalreNo.Backup.Tests
{
	public class LicenseTests
	{
		[Fact]
		public void WithoutLicenceFileTheBackupRunsAsEvaluationAndSaysWhenItEnds()
		{
			using (BackupRun run = new BackupRun())
			{
				run.File("src/One/a.txt", "alpha");

				Assert.Equal(0, run.Start("FullBackup", run.Config(run.Target("target", ""), run.Source("One"), "")));

				// The expiry is counted from the date part of Backup.dll's last write time: a file
				// written on day D gives D + 29 as the date in the message.
				DateTime installed = File.GetLastWriteTime(run.ProgramFolder + "/Backup.dll").Date;
				Assert.Contains("This evaluation copy expires after " + installed.AddDays(29).ToLongDateString() + ".", run.Events(101)[0]);
				Assert.True(File.Exists(run.Folder + "/target/" + BackupRun.DatePrefix + "/One/a.txt"));
			}
		}

		[Theory]
		[InlineData(1, "The licence is for another version of the program.", 306)]
		[InlineData(0, "The licence is not valid.", 307)]
		public void LicenceFileWithoutValidKeyStopsTheBackup(int versionOffset, string message, int eventID)
		{
			using (BackupRun run = new BackupRun())
			{
				run.CopyProgram();
				// The licence Version is the program's major assembly version plus the offset.
				// Offset 1 names another version and gives event 306; offset 0 names the matching
				// version, whose key is then rejected with event 307.
				int version = AssemblyName.GetAssemblyName(run.ProgramFolder + "/Backup.dll").Version.Major + versionOffset;
				run.File("program/License.xml", "<LicenseKey><PurchaseID>P1</PurchaseID><RunningNo>0001</RunningNo>" +
					"<Name>Jane Roe</Name><Email>jane.roe@example.org</Email><Issued>2026-01-01T00:00:00</Issued>" +
					"<Key>0000-0000-0000</Key><Version>" + version + "</Version></LicenseKey>");

				Assert.Equal(1, run.Start("FullBackup", run.Config(run.Target("target", ""), run.Source("One"), "")));

				Assert.Contains(message, run.Output);
				Assert.Contains(message, run.Events(eventID)[0]);
				Assert.False(Directory.Exists(run.Folder + "/target/" + BackupRun.DatePrefix));
			}
		}

		[Theory]
		[InlineData(29, 0)]
		[InlineData(30, 1)]
		public void EvaluationLastsThirtyDaysFromTheInstallation(int daysAgo, int exitCode)
		{
			using (BackupRun run = new BackupRun())
			{
				run.CopyProgram();
				// Back-dating Backup.dll moves the start of the evaluation. At 29 days ago the run
				// still ends with exit code 0; at 30 days ago it ends with exit code 1 and the
				// "not valid" message.
				File.SetLastWriteTime(run.ProgramFolder + "/Backup.dll", DateTime.Now.AddDays(-daysAgo));

				Assert.Equal(exitCode, run.Start("FullBackup", run.Config(run.Target("target", ""), run.Source("One"), "")));

				Assert.Equal(exitCode == 1, run.Output.Contains("The licence is not valid."));
			}
		}
	}
}
