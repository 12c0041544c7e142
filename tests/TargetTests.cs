/*
 * Checks where and whether the backup writes. A second target gets a copy of the primary's date
 * folder, and switch targets are used in turn. The FreeGB setting aborts the run when the disk is
 * too small, or when free space is still short after older date folders are deleted. A volume
 * prefix that matches no volume also aborts. Each failure ends with exit code 1 and an event that
 * the test reads.
 */
using System;
using System.IO;
using Xunit;

namespace GaldaVia.DalreNo.Backup.Tests
{
	public class TargetTests
	{
		[Fact]
		public void SecondTargetReceivesACopyOfThePrimaryDateFolder()
		{
			using (BackupRun run = new BackupRun())
			{
				// Source and Target return config text, so two sources, like the two targets
				// below, are joined by concatenation.
				string sources = run.Source("One") + run.Source("Two");
				run.File("src/One/sub/a.txt", "alpha");
				run.File("src/Two/b.txt", "beta");

				Assert.Equal(0, run.Start("FullBackup", run.Config(run.Target("primary", "") + run.Target("secondary", ""), sources, "")));

				string date = run.Dir("secondary/" + BackupRun.DatePrefix);
				Assert.Equal("alpha", File.ReadAllText(date + "/One/sub/a.txt"));
				Assert.Equal("beta", File.ReadAllText(date + "/Two/b.txt"));
			}
		}

		[Theory]
		[InlineData("FullBackup", "no", "switch1")]
		[InlineData("FullBackup", "yes", "switch2")]
		[InlineData("IncrementalBackup", "no", "switch1")]
		public void SwitchFoldersAreUsedInTurn(string program, string reuse, string thirdRunTarget)
		{
			using (BackupRun run = new BackupRun())
			{
				string targets = "<Target><Switch Path=\"" + run.Dir("switch1") + "\"/><Switch Path=\"" + run.Dir("switch2") + "\"/></Target>";
				string sections = "<ExistingDateFolder DeleteBySource=\"no\" ReuseSwitchTarget=\"" + reuse + "\"/>";
				// The yyMMdd form matches the date folder names. The first run's DayOffset of 24
				// hours makes it write yesterday's folder into switch1.
				string yesterday = DateTime.Now.AddDays(-1).ToString("yyMMdd");
				run.File("src/One/a.txt", "alpha");

				// both empty: the first; then the one without date folder; then the one with the older date
				Assert.Equal(0, run.Start(program, run.Config(targets, run.Source("One"), sections + "<DayOffset Hours=\"24\"/>")));
				Assert.True(File.Exists(run.Folder + "/switch1/" + yesterday + "/One/a.txt"));
				Assert.Equal(0, run.Start(program, run.Config(targets, run.Source("One"), sections)));
				Assert.True(File.Exists(run.Folder + "/switch2/" + BackupRun.DatePrefix + "/One/a.txt"));

				Assert.Equal(0, run.Start(program, run.Config(targets, run.Source("One"), sections)));
				// The third run finds a dated folder in both switches. With ReuseSwitchTarget set
				// to no it takes switch1, whose folder is older; with yes it takes switch2 again,
				// which already holds today's folder.
				Assert.True(File.Exists(run.Folder + "/" + thirdRunTarget + "/" + BackupRun.DatePrefix + "/One/a.txt"));
			}
		}

		[Fact]
		public void FreeGBAboveTheDiskSizeAborts()
		{
			using (BackupRun run = new BackupRun())
			{
				run.File("src/One/a.txt", "alpha");

				// A FreeGB of 1000000 is above the size of the disk, so no deletion can meet it
				// and the run ends with event 300.
				Assert.Equal(1, run.Start("FullBackup", run.Config(run.Target("target", "FreeGB=\"1000000\""), run.Source("One"), "")));

				Assert.Contains("The target " + run.Folder + "/target/ is smaller than the space to keep free.", run.Events(300)[0]);
			}
		}

		[Fact]
		public void MissingFreeSpaceDeletesTheOlderDateFoldersTheLicenceAllowsThenAborts()
		{
			using (BackupRun run = new BackupRun())
			{
				run.File("src/One/a.txt", "alpha");
				string today = run.Dir("target/" + BackupRun.DatePrefix);
				string beforeEvaluation = run.Dir("target/200101");
				string insideEvaluation = run.Dir("target/" + DateTime.Now.AddDays(1).ToString("yyMMdd"));
				// The target holds three date folders: today's, 200101 and tomorrow's. FreeGB is
				// set above the current free space, so that the deletions cannot make enough room.
				long freeGB = run.FreeGBAboveFreeSpace();

				// Only tomorrow's folder is deleted and today's is kept. The warning log notes
				// that the evaluation copy may not delete 200101, and since space is still short
				// the run ends with exit code 1.
				Assert.Equal(1, run.Start("IncrementalBackup", run.Config(run.Target("target", "FreeGB=\"" + freeGB + "\""), run.Source("One"), "")));

				Assert.False(Directory.Exists(insideEvaluation));
				Assert.True(Directory.Exists(today));
				Assert.True(Directory.Exists(beforeEvaluation));
				Assert.Contains("The evaluation copy may not delete the folder " + beforeEvaluation, File.ReadAllText(run.Folder + "/logs/" + BackupRun.DatePrefix + "_warning.log"));
				Assert.Contains("There is not enough free space on the target " + run.Folder + "/target/.", run.Events(300)[0]);
			}
		}

		[Fact]
		public void VolumePrefixThatNoVolumeHasEndsWithExitCodeOne()
		{
			using (BackupRun run = new BackupRun())
			{
				// The error message shows that VolumePrefix selects a volume by the start of its
				// name, and NOSUCHVOLUME matches none.
				string target = "<Target Path=\"VolumePrefix[NOSUCHVOLUME]/backup\"/>";

				Assert.Equal(1, run.Start("FullBackup", run.Config(target, run.Source("One"), "")));

				Assert.Contains("No volume name starts with NOSUCHVOLUME.", run.Events(303)[0]);
			}
		}
	}
}
