/*
 * Checks the notifications of a backup run. Each run sends a summary mail whose subject says
 * whether warnings occurred, a mail server that does not answer does not fail the run, and the
 * event log gets entries for start, finish and a configuration error. SmtpListener captures the
 * mails, which the test reads after the runs.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace GaldaVia.DalreNo.Backup.Tests
{
	/// <summary>
	/// Mail and event log. The mail tests share port 25 and run one after the other.
	/// </summary>
	public class NotificationTests
	{
		/// <summary>
		/// Points the mail at 127.0.0.1. The To and From names come back in the RCPT TO and MAIL
		/// FROM commands that the tests check.
		/// </summary>
		private const string SmtpMail = "<SmtpMail><Server Name=\"127.0.0.1\"/><To Name=\"admin@example.org\"/><From Name=\"backup@example.org\"/></SmtpMail>";

		[Fact]
		public void SummaryMailSaysWhetherTheBackupFinishedWithWarnings()
		{
			using (BackupRun run = new BackupRun())
			using (SmtpListener smtp = new SmtpListener())
			{
				string config = run.Config(run.Target("target", ""), run.Source("One"), SmtpMail);
				run.File("src/One/a.txt", "alpha");
				Assert.Equal(0, run.Start("IncrementalBackup", config));
				// a link to itself in the place of the copy of b.txt: the copy fails with a warning
				run.File("src/One/b.txt", "beta");
				int exitCode;
				run.Execute("ln", "-s b.txt target/" + BackupRun.DatePrefix + "/One/b.txt", null, out exitCode);

				Assert.Equal(0, run.Start("IncrementalBackup", config));

				// SmtpListener keeps one string per connection, so mails[0] holds the first run's
				// envelope and data together. That run copied only a.txt, and its 5 bytes give the
				// Files 1, Bytes 5 line.
				List<string> mails = smtp.Mails;
				Assert.Equal(2, mails.Count);
				Assert.Contains("MAIL FROM:<backup@example.org>", mails[0]);
				Assert.Contains("RCPT TO:<admin@example.org>", mails[0]);
				Assert.Contains("Subject: " + BackupRun.DatePrefix + " Backup finished without warnings.", mails[0]);
				Assert.Matches(@"\nBackup\s+Files:\s+1\s+Bytes:\s+5\s", mails[0]);
				Assert.Contains("Subject: " + BackupRun.DatePrefix + " Backup finished with warnings.", mails[1]);
				Assert.Contains("File: " + run.Folder + "/src/One/b.txt", mails[1]);
				Assert.True(File.Exists(run.Folder + "/logs/" + BackupRun.DatePrefix + "_warning.log"));
				Assert.True(File.Exists(run.Folder + "/target/" + BackupRun.DatePrefix + "/" + BackupRun.DatePrefix + "_warning.log"));
			}
		}

		[Fact]
		public void MailServerThatDoesNotAnswerDoesNotFailTheBackup()
		{
			// No SmtpListener is opened here, so the mail cannot be delivered. The run must still
			// end with exit code 0 and log event 205.
			using (BackupRun run = new BackupRun())
			{
				run.File("src/One/a.txt", "alpha");

				Assert.Equal(0, run.Start("FullBackup", run.Config(run.Target("target", ""), run.Source("One"), SmtpMail)));

				Assert.True(File.Exists(run.Folder + "/target/" + BackupRun.DatePrefix + "/One/a.txt"));
				Assert.Contains("Backup finished without warnings.", run.Events(205)[0]);
			}
		}

		[Fact]
		public void EventLogGetsTheStartTheFinishAndTheConfigError()
		{
			using (BackupRun run = new BackupRun())
			{
				Assert.Equal(0, run.Start("FullBackup", run.Config(run.Target("target", ""), run.Source("One"), "")));
				// An empty Configuration element has no Targets section, so this run fails with
				// exit code 1 and event 302.
				Assert.Equal(1, run.Start("FullBackup", "<Configuration/>"));

				// EntryType 4 and 1 are the numbers of the .NET event log entry types Information
				// and Error.
				Assert.Contains("EntryType: 4", run.Events(100)[0]);
				Assert.Contains("EntryType: 4", run.Events(101)[0]);
				Assert.Contains("Backup finished without warnings.", run.Events(101)[0]);
				Assert.Contains("EntryType: 1", run.Events(302)[0]);
				Assert.Contains("The section Targets is missing or not valid.", run.Events(302)[0]);
			}
		}
	}
}
