/*
 * Starts FullBackup and IncrementalBackup through BackupRun against SqlServerStandIn and checks
 * the BackupLog rows they write. The tests cover one row per folder and file of the date, the rows
 * replaced on a second run of the day, the rows removed with a date folder the free-space clean-up
 * deletes, and exit code 1 with error event 300 when no server answers. Each test builds its own
 * run folder and config.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace GaldaVia.DalreNo.Backup.Tests
{
	public class DataLoggingTests
	{
		[Fact]
		public void FullBackupLogsEachFolderAndFileAndReplacesTheRowsOfTheDay()
		{
			using (BackupRun run = new BackupRun())
			using (SqlServerStandIn server = new SqlServerStandIn(run))
			{
				string config = run.Config(run.Target("target", ""), run.Source("One"), SqlServerStandIn.DatabaseLogging(server.Port));
				run.File("src/One/a.txt", "alpha");
				run.File("src/One/sub/nested.txt", "nested");
				// Rows join their fields with '|'. A folder row has an empty Name and length 0,
				// the nested file has SourcePath "sub/", and the lengths are the characters
				// written: 5 for "alpha" and 6 for "nested".
				string expected = "F|" + BackupRun.DatePrefix + "|One|||0,F|" + BackupRun.DatePrefix + "|One||a.txt|5," +
					"F|" + BackupRun.DatePrefix + "|One|sub||0,F|" + BackupRun.DatePrefix + "|One|sub/|nested.txt|6";
				string query = "SELECT BackupType, DatePrefix, SourceName, SourcePath, Name, Length FROM BackupLog ORDER BY SourcePath, Name";

				Assert.Equal(0, run.Start("FullBackup", config));
				Assert.Equal(expected, string.Join(",", server.Rows(query)));

				// A second full run on the same day must yield the same four rows, not eight, so
				// the rows of the day are replaced rather than added.
				Assert.Equal(0, run.Start("FullBackup", config));
				Assert.Equal(expected, string.Join(",", server.Rows(query)));
			}
		}

		[Fact]
		public void IncrementalBackupKeepsOneRowForAnOverwrittenFile()
		{
			using (BackupRun run = new BackupRun())
			using (SqlServerStandIn server = new SqlServerStandIn(run))
			{
				string config = run.Config(run.Target("target", ""), run.Source("One"), SqlServerStandIn.DatabaseLogging(server.Port));
				run.File("src/One/a.txt", "alpha");

				Assert.Equal(0, run.Start("IncrementalBackup", config));
				run.File("src/One/a.txt", "alpha beta");
				Assert.Equal(0, run.Start("IncrementalBackup", config));

				Assert.Equal(new List<string> { "I|10" }, server.Rows("SELECT BackupType, Length FROM BackupLog WHERE Name = 'a.txt'"));
			}
		}

		[Fact]
		public void FreeSpaceCleanUpDeletesTheRowsOfTheDeletedDateFolder()
		{
			using (BackupRun run = new BackupRun())
			using (SqlServerStandIn server = new SqlServerStandIn(run))
			{
				string sections = SqlServerStandIn.DatabaseLogging(server.Port);
				string tomorrow = DateTime.Now.AddDays(1).ToString("yyMMdd");
				run.File("src/One/a.txt", "alpha");
				// a backup dated tomorrow: a date folder inside the evaluation period
				Assert.Equal(0, run.Start("IncrementalBackup", run.Config(run.Target("target", ""), run.Source("One"), sections + "<DayOffset Hours=\"-24\"/>")));
				// Two rows for tomorrow: the folder row of One and the file row of a.txt.
				Assert.Equal(2, server.Rows("SELECT * FROM BackupLog WHERE DatePrefix = '" + tomorrow + "'").Count);

				// FreeGB is the disk's free space in GB plus 2, so the target can never keep that
				// much free and the run ends with exit code 1; tomorrow's date folder and its rows
				// must be gone afterwards.
				Assert.Equal(1, run.Start("IncrementalBackup", run.Config(run.Target("target", "FreeGB=\"" + run.FreeGBAboveFreeSpace() + "\""), run.Source("One"), sections)));

				Assert.False(System.IO.Directory.Exists(run.Folder + "/target/" + tomorrow));
				Assert.Empty(server.Rows("SELECT * FROM BackupLog WHERE DatePrefix = '" + tomorrow + "'"));
			}
		}

		[Fact]
		public void ConnectionThatReachesNoServerEndsWithExitCodeOne()
		{
			using (BackupRun run = new BackupRun())
			{
				string config = run.Config(run.Target("target", ""), run.Source("One"), SqlServerStandIn.DatabaseLogging(SqlServerStandIn.FreePort()));

				Assert.Equal(1, run.Start("FullBackup", config));

				// Ids of 300 and above are written as errors, and the first such entry carries the
				// connection message.
				Assert.Contains("The connection to the logging database could not be opened.", run.Events(300)[0]);
			}
		}
	}
}
