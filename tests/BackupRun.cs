using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace GaldaVia.DalreNo.Backup.Tests
{
	/// <summary>
	/// One temporary folder in which the built programs are started as the
	/// README starts them, with their config file and their event log.
	/// </summary>
	internal class BackupRun : IDisposable
	{
		private string _folder;
		private string _programFolder = AppDomain.CurrentDomain.BaseDirectory;
		private string _output = "";

		public BackupRun()
		{
			// A new folder per run, so tests that run side by side never share config, logs or
			// targets.
			_folder = Path.Combine(Path.GetTempPath(), "backuptest_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(_folder, "logs"));
		}

		public string Folder
		{
			get { return _folder; }
		}

		public string ProgramFolder
		{
			get { return _programFolder; }
		}

		/// <summary>What the program wrote to the console</summary>
		public string Output
		{
			get { return _output; }
		}

		public static string DatePrefix
		{
			// Read anew at each call, so a test that runs across midnight compares against the
			// next day's folder.
			get { return DateTime.Now.ToString("yyMMdd"); }
		}

		/// <summary>Full path of a folder of the run, created if missing</summary>
		public string Dir(string name)
		{
			string path = Path.Combine(_folder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>Write a file of the run, its folder created if missing</summary>
		public string File(string name, string content)
		{
			string path = Path.Combine(_folder, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, content);
			return path;
		}

		/// <summary>A source folder under src/ and its config element</summary>
		public string Source(string name)
		{
			return "<Source Path=\"" + Dir("src/" + name) + "\" Name=\"" + name + "\"/>";
		}

		/// <summary>A target folder and its config element</summary>
		public string Target(string name, string attributes)
		{
			return "<Target Path=\"" + Dir(name) + "\" " + attributes + "/>";
		}

		/// <summary>
		/// A config with the given targets and sources. The sections in
		/// <paramref name="sections"/> come first, so they take the place of the
		/// default sections of the same name (the program reads the first one).
		/// </summary>
		public string Config(string targets, string sources, string sections)
		{
			return "<Configuration>" + sections +
				"<Targets>" + targets + "</Targets><Sources>" + sources + "</Sources>" +
				"<LogFiles Path=\"" + Dir("logs") + "\"/><DayOffset Hours=\"0\"/>" +
				"<Security Copy=\"no\"/><ArchiveBit Reset=\"no\" Ignore=\"yes\"/>" +
				"<ExistingDateFolder DeleteBySource=\"no\" ReuseSwitchTarget=\"no\"/></Configuration>";
		}

		/// <summary>
		/// Start FullBackup or IncrementalBackup in the folder of the run with
		/// the config; a null config leaves the folder without config file.
		/// </summary>
		public int Start(string program, string config)
		{
			return Start(program, config, "mono", "");
		}

		/// <summary>
		/// Start the program as <see cref="Start(string, string)"/> does, through
		/// the launcher, which is given its arguments and then the program.
		/// </summary>
		public int Start(string program, string config, string launcher, string launcherArguments)
		{
			string configFile = Path.Combine(_folder, program + ".conf");
			// The program looks for its config in the working directory, which is the run folder;
			// File.Delete does not throw when there is no file.
			if (config != null)
				System.IO.File.WriteAllText(configFile, config);
			else
				System.IO.File.Delete(configFile);

			Dictionary<string, string> environment = new Dictionary<string, string>();
			// Lets Mono accept backslashes and the letter case of Windows paths.
			environment["MONO_IOMAP"] = "all";
			// Mono's EventLog then writes each entry as a file under events/, which Events reads
			// back.
			environment["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(_folder, "events");
			int exitCode;
			// The launcher arguments must end with a blank, as the quoted program path follows
			// them directly.
			_output = Execute(launcher, launcherArguments + "\"" + Path.Combine(_programFolder, program + ".exe") + "\"", environment, out exitCode);
			return exitCode;
		}

		/// <summary>
		/// Copy the program folder into the run, so that its licence file and
		/// dates can be changed.
		/// </summary>
		public void CopyProgram()
		{
			string copy = Dir("program");
			foreach (string file in Directory.GetFiles(_programFolder))
				System.IO.File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
			// Later Starts run the copy, so changes to its files reach the program.
			_programFolder = copy;
		}

		/// <summary>A FreeGB above the free space of the disk of the run, below its size</summary>
		public long FreeGBAboveFreeSpace()
		{
			int exitCode;
			// df prints two headers, then avail and size in bytes: df[2] is the free space, df[3]
			// the disk size.
			string[] df = Execute("df", "-B1 --output=avail,size .", null, out exitCode).Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			long gigabyte = 1024L * 1024L * 1024L;
			// Whole GiB rounded down plus two is always more than one GiB above the free space:
			// 10.5 GiB free gives 12.
			long freeGB = long.Parse(df[2]) / gigabyte + 2;
			if (freeGB * gigabyte >= long.Parse(df[3]))
				throw new InvalidOperationException("The disk is too full for this test.");
			return freeGB;
		}

		/// <summary>The texts of the event log entries with the id</summary>
		public List<string> Events(int eventID)
		{
			List<string> texts = new List<string>();
			string folder = Path.Combine(_folder, "events/Application");
			if (Directory.Exists(folder) == false)
				return texts;
			foreach (string file in Directory.GetFiles(folder, "*.log"))
			{
				string entry = System.IO.File.ReadAllText(file);
				// Only the first line is matched, so the id 30 does not match an entry of id 300.
				if (entry.StartsWith("InstanceID: " + eventID + "\n"))
					texts.Add(entry);
			}
			return texts;
		}

		/// <summary>Run a program in the folder of the run, return its output</summary>
		public string Execute(string program, string arguments, Dictionary<string, string> environment, out int exitCode)
		{
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.WorkingDirectory = _folder;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			if (environment != null)
				foreach (KeyValuePair<string, string> variable in environment)
					info.EnvironmentVariables[variable.Key] = variable.Value;

			using (Process process = Process.Start(info))
			{
				string error = "";
				// stderr is drained on its own thread so that a full pipe never blocks the program
				// while stdout is read.
				Thread errorReader = new Thread(delegate() { error = process.StandardError.ReadToEnd(); });
				errorReader.Start();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				errorReader.Join();
				exitCode = process.ExitCode;
				// Errors follow the output rather than being interleaved with it.
				return output + error;
			}
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}
	}
}
