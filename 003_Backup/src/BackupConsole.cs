/*
 * Runs one console backup and returns a process exit code: the config file is located and read, a
 * license test gates the run, then BackupBase.Start does the work. Every failure path returns 1
 * and reports through the console, the event log or mail, depending on the stage; only a completed
 * Start returns 0.
 */
using System;
using System.Security;
using System.IO;
using System.Text;
using System.Xml;

using GaldaVia.DalreNo.Backup;
using GaldaVia.DalreNo.Backup.IO;
using GaldaVia.DalreNo.Backup.License;
using GaldaVia.DalreNo.Backup.Notification;
using GaldaVia.DalreNo.Backup.Iteration;


namespace GaldaVia.DalreNo.Backup
{
	public sealed class BackupConsole
	{
		private BackupConsole()
		{
		}


		public static int StartApp(ConfigBase configBase, BackupBase backupBase)
		{
			if (!ReadConfig(configBase))
				return 1;

			// Only required to force creating the log, because MailManager and
			// BackupEventLog needs it.
			BackupEventLog.InitLog();

			// Must come before Start, which reads the config first of all, for the process
			// priority and date prefix.
			backupBase.SetConfig(configBase);
			MailManager.Email = configBase.Email;

			// Only WrongVersion and Invalid stop the run; any other result lets the backup
			// proceed.
			LicenseResult license = LicenseTest.Test();

			if (license == LicenseResult.WrongVersion)
			{
				WrongVersionMessage();
				return 1;
			}
			else if (license == LicenseResult.Invalid)
			{
				LicenseInvalidMessage();
				return 1;
			}

			// BackupException is caught before the general Exception, so known backup aborts are
			// logged with event 300 and anything unexpected with 301; both also send a mail.
			try
			{
				backupBase.Start();
			}
			catch (BackupException ex)
			{
				WriteError(ex, LocalizationStrings.Get("Exception.CriticalError"), 300);
				return 1;
			}
			catch (Exception ex)
			{
				WriteError(ex, LocalizationStrings.Get("Exception.Unhandled"), 301);
				return 1;
			}
			return 0;
		}


		private static bool ReadConfig(ConfigBase configBase)
		{
			// The config name follows the executable, e.g. "Backup.exe" becomes "Backup.conf"; the
			// current directory is tried first, then the application base directory.
			string confFileName = AppDomain.CurrentDomain.FriendlyName.Replace(".exe", ".conf");
			string confFilePath = FileIO.AddBackslash(Environment.CurrentDirectory) + confFileName;
			if (File.Exists(confFilePath) == false)
				confFilePath = FileIO.AddBackslash(AppDomain.CurrentDomain.BaseDirectory) + confFileName;
			if (File.Exists(confFilePath) == false)
			{
				ConfigError(LocalizationStrings.Get("Config.NotFound"));
				return false;
			}
			try
			{
				configBase.ReadConfig(confFilePath);
			}
			catch (PathErrorException ex)
			{
				BackupEventLog.WriteEntry(ex.Message, 303);
				// Set here because StartApp assigns the mail address only after ReadConfig
				// succeeds, and this path sends a mail.
				MailManager.Email = configBase.Email;
				MailManager.Send(LocalizationStrings.Get("Mail.PathNotFound"), ex.Message);
				return false;
			}
			catch (ConfigFileException ex)
			{
				ConfigError(LocalizationStrings.Get("Config.NotValid") + Environment.NewLine + ex.Message);
				return false;
			}
			catch (XmlException)
			{
				ConfigError(LocalizationStrings.Get("Config.NotXml"));
				return false;
			}
			return true;
		}


		private static void ConfigError(string error)
		{
			string filename = AppDomain.CurrentDomain.FriendlyName;
			Console.WriteLine();
			Console.WriteLine("Jane Roe, Sample Software GmbH, Springfield, jane.roe@mail.example");
			Console.WriteLine();
			Console.WriteLine("USAGE: " + filename);
			Console.WriteLine();
			Console.WriteLine("A suitable config file \"" + filename.Replace(".exe", ".conf") + "\" must be in the same directory.");
			Console.WriteLine();
			Console.WriteLine("Error: " + error);
			BackupEventLog.WriteEntry(error, 302);
		}


		private static void WrongVersionMessage() 
		{
			string message = LocalizationStrings.Get("License.WrongVersion") + Environment.NewLine + LocalizationStrings.Get("License.Info");
			Console.WriteLine(message);
			BackupEventLog.WriteEntry(message, 306);
		}


		private static void LicenseInvalidMessage() 
		{
			string message = LocalizationStrings.Get("License.Invalid") + Environment.NewLine + LocalizationStrings.Get("License.Info");
			Console.WriteLine(message);
			BackupEventLog.WriteEntry(message, 307);
		}


		private static void WriteError(Exception exception, string header, int eventID)
		{
			// The header becomes both the mail subject and part of the formatted event text.
			string message = ExceptionFormatter.Convert(exception, header);
			BackupEventLog.WriteEntry(message, eventID);
			MailManager.Send(header, message);
		}
	}
}
