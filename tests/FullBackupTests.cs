/*
 * Starts FullBackup through BackupRun in a fresh temporary folder and checks the results on disk.
 * It checks the copied date folder of the target, the progress and warning logs, the handling of a
 * date folder left by an earlier run of the day, and the copying of folder permission bits. It
 * also checks that the config is looked up beside the program, and the exit codes and event log
 * entries of failing runs. Permission tests change modes with chmod, setpriv and bindfs and undo a
 * mount before the run folder is deleted.
 */
using System.IO;
using Xunit;

namespace GaldaVia.DalreNo.Backup.Tests
{
	public class FullBackupTests
	{
		[Fact]
		public void CopiesEachSourceIntoTheDateFolderOfTheTarget()
		{
			using (BackupRun run = new BackupRun())
			{
				string sources = run.Source("One") + run.Source("Two");
				run.File("src/One/a.txt", "alpha");
				run.File("src/One/sub/nested.txt", "nested");
				// A read-only source file must still be copied with its content.
				File.SetAttributes(run.File("src/One/readonly.txt", "ro"), FileAttributes.ReadOnly);
				// An empty source folder must reappear in the target.
				run.Dir("src/One/empty");
				run.File("src/Two/b.txt", "beta");

				Assert.Equal(0, run.Start("FullBackup", run.Config(run.Target("target", ""), sources, "")));

				string date = run.Dir("target/" + BackupRun.DatePrefix);
				Assert.Equal("alpha", File.ReadAllText(date + "/One/a.txt"));
				Assert.Equal("nested", File.ReadAllText(date + "/One/sub/nested.txt"));
				Assert.Equal("ro", File.ReadAllText(date + "/One/readonly.txt"));
				Assert.True(Directory.Exists(date + "/One/empty"));
				Assert.Equal("beta", File.ReadAllText(date + "/Two/b.txt"));

				string log = File.ReadAllText(run.Dir("logs") + "/" + BackupRun.DatePrefix + "_progress.log");
				Assert.Contains(run.Folder + "/src/One/sub/nested.txt", log);
				Assert.Contains(run.Folder + "/src/Two/b.txt", log);
				// The last "Backup" block is the level-0 statistic of the whole run: 4 files (a,
				// nested, readonly, b) and 17 bytes, from 5 + 6 + 2 + 4 characters.
				Assert.Matches(@"Backup\s+Files:\s+4\s+Bytes:\s+17\s", log.Substring(log.LastIndexOf("Backup")));
			}
		}

		/// <summary>
		/// With "no" the whole date folder is deleted before copying, so beside.txt is lost; with
		/// "yes" only the folders of the sources are deleted and beside.txt stays.
		/// </summary>
		[Theory]
		[InlineData("no")]
		[InlineData("yes")]
		public void SecondRunOfTheDayDeletesTheExistingDateFolderOrEachSourceFolder(string deleteBySource)
		{
			using (BackupRun run = new BackupRun())
			{
				string sources = run.Source("One");
				run.File("src/One/a.txt", "alpha");
				string config = run.Config(run.Target("target", ""), sources,
					"<ExistingDateFolder DeleteBySource=\"" + deleteBySource + "\" ReuseSwitchTarget=\"no\"/>");
				Assert.Equal(0, run.Start("FullBackup", config));
				string date = run.Dir("target/" + BackupRun.DatePrefix);
				// stale.txt lies inside the source's folder, so it is gone in both cases.
				File.WriteAllText(date + "/One/stale.txt", "stale");
				File.WriteAllText(date + "/beside.txt", "beside");

				Assert.Equal(0, run.Start("FullBackup", config));

				Assert.True(File.Exists(date + "/One/a.txt"));
				Assert.False(File.Exists(date + "/One/stale.txt"));
				Assert.Equal(deleteBySource == "yes", File.Exists(date + "/beside.txt"));
			}
		}

		[Fact]
		public void DateFolderThatCannotBeListedAbortsWithThePathOfTheFolder()
		{
			using (BackupRun run = new BackupRun())
			{
				string config = run.Config(run.Target("target", ""), run.Source("One"), "");
				string locked = run.Dir("target/" + BackupRun.DatePrefix + "/locked");
				int exitCode;
				// The folder lies inside today's date folder, which the second-run deletion has to
				// list.
				run.Execute("chmod", "000 " + locked, null, out exitCode);

				// root without the right to read any folder
				Assert.Equal(1, run.Start("FullBackup", config, "setpriv", "--bounding-set -dac_override,-dac_read_search mono "));

				// The error entry names the folder that could not be listed.
				Assert.Contains("Path: " + locked + "\n", run.Events(300)[0]);
			}
		}

		[Theory]
		[InlineData("yes")]
		[InlineData("no")]
		public void SecurityCopyCarriesTheModeOfAFolderOver(string copy)
		{
			using (BackupRun run = new BackupRun())
			{
				string sources = run.Source("One");
				run.File("src/One/private/a.txt", "alpha");
				int exitCode;
				run.Execute("chmod", "750 src/One/private", null, out exitCode);

				Assert.Equal(0, run.Start("FullBackup", run.Config(run.Target("target", ""), sources, "<Security Copy=\"" + copy + "\"/>")));

				string mode = run.Execute("stat", "-c %a target/" + BackupRun.DatePrefix + "/One/private", null, out exitCode);
				// The Security section comes first, so it replaces the default Copy="no". Mode 750
				// arrives only when it is "yes"; otherwise the target folder keeps its own mode.
				Assert.Equal(copy == "yes", mode.Trim() == "750");
			}
		}

		[Fact]
		public void SecurityThatTheTargetRefusesIsAWarning()
		{
			using (BackupRun run = new BackupRun())
			{
				string sources = run.Source("One");
				run.Dir("src/One/private");
				string targets = run.Target("target", "");
				int exitCode;
				// a target that refuses a folder's permission bits, as a FAT disk keeps no access
				// list; a file may keep its own bits, which Mono's File.Copy sets
				run.Execute("bindfs", "--chmod-deny --chmod-allow-x target target", null, out exitCode);
				// Without the mount, the target would accept the permission bits and the test
				// would prove nothing.
				Assert.Equal(0, exitCode);
				try
				{
					Assert.Equal(0, run.Start("FullBackup", run.Config(targets, sources, "<Security Copy=\"yes\"/>")));

					Assert.True(Directory.Exists(run.Folder + "/target/" + BackupRun.DatePrefix + "/One/private"));
					Assert.Contains("The security of " + run.Folder + "/src/One/private could not be copied.", File.ReadAllText(run.Dir("logs") + "/" + BackupRun.DatePrefix + "_warning.log"));
				}
				finally
				{
					// Unmounting in finally lets Dispose delete the run folder even when an
					// assertion fails.
					run.Execute("umount", "target", null, out exitCode);
				}
			}
		}

		[Fact]
		public void ConfigFileBesideTheProgramIsReadWhenTheCurrentFolderHasNone()
		{
			using (BackupRun run = new BackupRun())
			{
				run.File("src/One/a.txt", "alpha");
				// The copy keeps the build folder free of a config file that other tests would
				// find.
				run.CopyProgram();
				File.WriteAllText(run.ProgramFolder + "/FullBackup.conf", run.Config(run.Target("target", ""), run.Source("One"), ""));

				// A null config deletes the one in the run folder, so only the file beside the
				// program can be read.
				Assert.Equal(0, run.Start("FullBackup", null));

				Assert.True(File.Exists(run.Folder + "/target/" + BackupRun.DatePrefix + "/One/a.txt"));
			}
		}

		[Fact]
		public void ConfigErrorsEndWithExitCodeOne()
		{
			using (BackupRun run = new BackupRun())
			{
				// Without any config file, the usage text and the reason go to the console.
				Assert.Equal(1, run.Start("FullBackup", null));
				Assert.Contains("USAGE: FullBackup.exe", run.Output);
				Assert.Contains("The config file was not found.", run.Output);

				string config = run.Config(run.Target("target", ""), run.Source("One"), "");
				Assert.Equal(1, run.Start("FullBackup", config.Replace("<Security Copy=\"no\"/>", "")));
				Assert.Contains("The config file is not valid.\nThe section Security is missing or not valid.", run.Output);

				// A missing source path is error event 303, its path ends with a slash, and no
				// date folder is created.
				Assert.Equal(1, run.Start("FullBackup", config.Replace(run.Folder + "/src/One", run.Folder + "/missing")));
				Assert.Contains("The path " + run.Folder + "/missing/ was not found.", run.Events(303)[0]);
				Assert.False(Directory.Exists(run.Folder + "/target/" + BackupRun.DatePrefix));
			}
		}
	}
}
