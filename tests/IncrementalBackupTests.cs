/*
 * Runs the incremental backup twice on one source and checks the target's date folder: nested
 * files are copied, empty source folders are not recreated, and a changed file replaces its
 * earlier copy.
 */
using System.IO;
using Xunit;

namespace GaldaVia.DalreNo.Backup.Tests
{
	public class IncrementalBackupTests
	{
		[Fact]
		public void CopiesTheFilesWithoutEmptyFoldersAndOverwritesReadOnlyCopies()
		{
			using (BackupRun run = new BackupRun())
			{
				string config = run.Config(run.Target("target", ""), run.Source("One"), "");
				run.File("src/One/a.txt", "first");
				run.File("src/One/sub/nested.txt", "nested");
				run.Dir("src/One/empty");

				Assert.Equal(0, run.Start("IncrementalBackup", config));

				string date = run.Dir("target/" + BackupRun.DatePrefix);
				Assert.Equal("nested", File.ReadAllText(date + "/One/sub/nested.txt"));
				Assert.False(Directory.Exists(date + "/One/empty"));
				// The earlier copy is made read-only before the second run, so that run must
				// overwrite such a copy instead of failing; the test expects exit code 0 and the
				// new content.
				File.SetAttributes(date + "/One/a.txt", FileAttributes.ReadOnly);
				run.File("src/One/a.txt", "second");

				Assert.Equal(0, run.Start("IncrementalBackup", config));

				Assert.Equal("second", File.ReadAllText(date + "/One/a.txt"));
			}
		}
	}
}
