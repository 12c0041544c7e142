using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Security.AccessControl;

using GaldaVia.DalreNo.Backup;
using GaldaVia.DalreNo.Backup.Data;
using GaldaVia.DalreNo.Backup.IO;
using GaldaVia.DalreNo.Backup.Iteration;
using GaldaVia.DalreNo.Backup.License;
using GaldaVia.DalreNo.Backup.Notification;
using GaldaVia.DalreNo.Backup.SourceTarget;
using GaldaVia.DalreNo.Backup.Statistics;


namespace GaldaVia.DalreNo.Backup
{
	/// <summary>
	/// Runs one backup: first to the primary switch target from the configured sources, then from
	/// that target's new date folder to each secondary target. Derived classes plug in through the
	/// virtual hooks and GetIterator.
	/// </summary>
	public class BackupBase : IDisposable
	{
		private ConfigBase _configBase;
		
		private string _progressLogFile;
		private string _warningLogFile;
		private string _datePrefix;
		private DateTime _date;

		private ArrayList _cannotDeleteDirectories;

		private bool _ignoreArchiveBit = false;
		private bool _copyEmptyDirectories = false;
		private bool _resetArchiveBit = false;

		private DataLogManager _dataLog = null;

		private string _currentTargetFolder;


		protected ConfigBase ConfigBase
		{
			get{return _configBase;}
		}

		protected DataLogManager DataLog
		{
			get{return _dataLog;}
		}

		protected DateTime Date
		{
			get{return _date;}
		}

		protected string DatePrefix
		{
			get{return _datePrefix;}
		}

		
		/// <summary>
		/// Indicator, if the archive bit is to be ignored (only used in the
		/// derived classes with an Timestamp based file detection).
		/// Prepared to set by constructor.
		/// </summary>
		protected bool IgnoreArchiveBit
		{
			set{_ignoreArchiveBit = value;}
			get{return _ignoreArchiveBit;}
		}


		/// <summary>
		/// Indicator, if the empty directories are to be copied.
		/// Prepared to set by constructor.
		/// </summary>
		protected bool CopyEmptyDirectories
		{
			set{_copyEmptyDirectories = value;}
			get{return _copyEmptyDirectories;}
		}


		public void SetConfig(ConfigBase configBase)
		{
			this._configBase = configBase;
		}


		/// <summary>
		/// Startpoint of the backup.
		/// </summary>
		public void Start()
		{
			// do it first, because it could take a while
			SetPriority();
			// Must run before InitLogs and MailManager use it, because the log file names and the
			// mail both depend on _datePrefix.
			CreateDatePrefix();
			MailManager.DatePrefix = _datePrefix;
			// New list per run, so directories that failed to delete or were rejected are skipped
			// by every later EnsureFreeSpace call in this run, but retried next run.
			_cannotDeleteDirectories = new ArrayList();

			// InitLogs sends a mail in case of an exception
			InitLogs();
			StatisticAll mainStatistic = new StatisticAll();
			Backup(mainStatistic);
			StatisticWriter writer = new StatisticWriter();
			string statistic = writer.Write(mainStatistic);
			// The progress log is closed here, so CreateSummary only passes its file name along.
			FinishProgressLog(statistic);
			CreateSummary(statistic);
		}


		private void InitLogs()
		{
			BackupEventLog.WriteEntry(LocalizationStrings.Get("Event.BackupStarted"), 100);

			// progress log
			_progressLogFile = _configBase.LogFilesPath + _datePrefix + "_progress.log";
			ProgressLogWriter.Init(_progressLogFile);
			_warningLogFile = _configBase.LogFilesPath + _datePrefix + "_warning.log";
			WarningLogWriter.Init(_warningLogFile);

			// data log
			if (_configBase.DataConfig != null)
			{
				_dataLog = new DataLogManager();
				_dataLog.Init(_configBase.DataConfig);
			}
		}


		private void CreateDatePrefix()
		{
			// The run is dated HoursOffset hours earlier, so a run that starts just after midnight
			// can still count as the previous day; with HoursOffset 3, a start at 02:00 gets the
			// previous day at 23:00.
			_date = DateTime.Now.AddHours(-ConfigBase.HoursOffset);
			_datePrefix = DirectoryDate.DateToName(_date);
		}


		private void SetPriority()
		{
			if (_configBase.Priority != BackupPriority.Normal)
			{
				Process process = Process.GetCurrentProcess();

				if (_configBase.Priority == BackupPriority.Low)
					process.PriorityClass = ProcessPriorityClass.BelowNormal;
				else
					process.PriorityClass = ProcessPriorityClass.Idle;
			}
		}


		private void FinishProgressLog(string statisticMessage)
		{
			ProgressLogWriter.WriteLine();
			ProgressLogWriter.WriteLine();
			ProgressLogWriter.WriteLine(statisticMessage);
			ProgressLogWriter.Flush();
			ProgressLogWriter.Close();
		}


		private void CreateSummary(string statisticMessage)
		{
			string evalutionMessage = GetEvalutionMessage();

			string mailSubject;
			StringBuilder eventMessage;

			if (WarningLogWriter.HasWarnings)
			{
				mailSubject = LocalizationStrings.Get("Event.FinishedWarnings");
				eventMessage = new StringBuilder();
				eventMessage.Append(evalutionMessage);
				eventMessage.Append(mailSubject);
				eventMessage.Append(Environment.NewLine);
				eventMessage.Append(LocalizationStrings.GetFormat("Event.ProgressLog", _progressLogFile));
				eventMessage.Append(Environment.NewLine);
				eventMessage.Append(LocalizationStrings.GetFormat("Event.WarningLog", _warningLogFile));
				BackupEventLog.WriteEntry(eventMessage.ToString(), 201);
				MailManager.Send(mailSubject, evalutionMessage + WarningLogWriter.WarningText + Environment.NewLine + statisticMessage);
			}
			else
			{
				mailSubject = LocalizationStrings.Get("Event.FinishedNoWarnings");
				StringBuilder sb = new StringBuilder();
				sb.Append(evalutionMessage);
				sb.Append(mailSubject);
				sb.Append(Environment.NewLine);
				sb.Append(LocalizationStrings.GetFormat("Event.ProgressLog", _progressLogFile));
				BackupEventLog.WriteEntry(sb.ToString(), 101);
				MailManager.Send(mailSubject, evalutionMessage + statisticMessage);
			}
		}


		private string GetEvalutionMessage()
		{
			StringBuilder message = new StringBuilder();
			if (LicenseTest.Evaluation)
			{
				message.Append(LocalizationStrings.GetFormat("License.Expires", EvalutionPeriod.EvalutionStop.ToLongDateString()));
				message.Append(Environment.NewLine);
				message.Append(LocalizationStrings.Get("License.Info"));
				message.Append(Environment.NewLine);
				message.Append(Environment.NewLine);
			}
			return message.ToString();
		}


		/// <summary>
		/// Copy all files.
		/// </summary>
		private void Backup(StatisticCollectorBase statistic)
		{
			_ignoreArchiveBit = _configBase.IgnoreArchiveBit;
			_resetArchiveBit = _configBase.ResetArchiveBit;
			BeforeBackupHook();

			// Backup to the primary target first
			BackupPrimaryTarget(statistic);
			// From here on we don't need it anymore - set to false
			_resetArchiveBit = false;
			// The secondary pass reads the primary target's date folder, which holds only files
			// that were just copied. So every file there is taken (plain iterator), and archive
			// bits are left alone because those files are backup copies, not sources.
			_ignoreArchiveBit = true;
			// Second backup of the changed sources to secondary targets
			BackupSecondaryTargets(statistic);
			
			AfterBackupHook();
		}


		/// <summary>
		/// Backup the switch target. Together with the backup base.
		/// </summary>
		/// <param name="statistic"></param>
		private void BackupPrimaryTarget(StatisticCollectorBase statistic)
		{
			if (_dataLog != null)
				_dataLog.SecondaryTarget = false;
			BackupTargetBase(statistic, _configBase.PrimarySwitchTarget, true);
		}


		/// <summary>
		/// Backup to all "other" switch targets. This must done base per base.
		/// </summary>
		/// <param name="statistic"></param>
		private void BackupSecondaryTargets(StatisticCollectorBase statistic)
		{
			if (_dataLog != null)
				_dataLog.SecondaryTarget = true;

			foreach (SwitchTarget target in _configBase.GetSecondarySwitchTargets())
			{
				BackupTargetBase(statistic, target, false);
			}
		}


		private void BackupTargetBase(StatisticCollectorBase statistic, SwitchTarget switchTarget, bool primaryTarget)
		{
			FindSwitchTarget(switchTarget);
			Target target = switchTarget.CurrentTarget;
			StatisticTarget statisticTarget = new StatisticTarget(target.Path);
			statistic.AddSubStatistic(statisticTarget);

			if (primaryTarget)
				WriteProgressMileStone(LocalizationStrings.GetFormat("Progress.PrimaryTarget", target.Path));
			else
				WriteProgressMileStone(LocalizationStrings.GetFormat("Progress.SecondaryTarget", target.Path));
			BeforeBackupTargetHook(target);

			Source[] currentSources = _configBase.GetSources();
			for (int i = 0; i < currentSources.Length; i++)
			{
				Source source;
				if (primaryTarget)
				{
					// This is the primary target, the sources from the config file have to be used
					source = currentSources[i];
				}
				else
				{
					// This is a secondary target, changed files from the primary have to be copied to these targets
					// The name is based on the name of the sources not of the path
					Source configSource = currentSources[i];
					// Source path is primary target path + date prefix + "\" + source name + "\".
					// The target path must therefore end with a backslash, and the primary pass
					// must already have created this folder.
					source = new Source(_configBase.PrimarySwitchTarget.CurrentTarget.Path + DatePrefix + "\\" + configSource.Name + "\\", configSource.Name);
				}

				bool appendStatistic = true;
				// The last source's statistic is not written on its own, because the whole target
				// statistic is written right after the loop.
				if (i == currentSources.Length - 1)
				{
					// the last loop
					appendStatistic = false;
				}
				BackupSource(source, target, statisticTarget, appendStatistic);
			}
			ProgressLogWriter.WriteLine();
			StatisticWriter writer = new StatisticWriter();
			ProgressLogWriter.WriteLine(writer.Write(statisticTarget));
			CopyLogFiles(target);
		}


		private void BackupSource(Source source, Target target, StatisticCollectorBase statistic, bool appendStatistic)
		{
			WriteProgressMileStone(LocalizationStrings.GetFormat("Progress.ReadSource", source.Name, source.Path));
			BeforeBackupSourceHook(source, target);
			StatisticSource statisticSource = new StatisticSource(source.Name);
			statistic.AddSubStatistic(statisticSource);

			// target date folder "\" + name of source folder "\"
			_currentTargetFolder = target.Path + _datePrefix + "\\" + source.Name + "\\";
			SetTargetSourceEntity(source, target);

			long targetBackupByteCount = 0;
			// limit is the free space measured at the last check, and targetBackupByteCount counts
			// bytes written since then. With limit 10 GB, reserve 2 GB, 7.5 GB written and a 1 GB
			// file, 2 + 7.5 + 1 > 10, so free space is checked again and old folders are pruned.
			long limit = EnsureFreeSpace(target);
			// iteration
			CreateDirectory(new DirectoryInfo(source.Path), _currentTargetFolder);
			FileIteratorBase iterator = GetIterator();
			iterator.IteratorInit(source.Path, _copyEmptyDirectories);
			while (true)
			{
				SafeFileIterationResult loopNext = SafeFileIteration.NextItem(iterator);
				if (loopNext == SafeFileIterationResult.Last)
				{
					// stop looping and continue with the following code
					break;
				}
				else if (loopNext == SafeFileIterationResult.Skip)
				{
					// stop looping and continue with the next loop iteration
					if (_dataLog != null)
						_dataLog.SaveEntry(iterator.LastWarning, iterator.LastFullName);
					continue;
				}
				else if (loopNext == SafeFileIterationResult.Directory)
				{
					// A directory adds no bytes. It only triggers a recheck once the bytes already
					// written eat into the reserve.
					if (limit < target.FreeBytes + targetBackupByteCount)
					{
						limit = EnsureFreeSpace(target);
						// The new limit is the current free space, so the bytes counted so far are
						// already included in it.
						targetBackupByteCount = 0;
					}
					string destFolder = _currentTargetFolder + iterator.CurrentRelativePath;
					CreateDirectory(iterator.CurrentDirectoryInfo, destFolder);
					continue;
				}
				
				// This part only for files
				// destination path = start dir + date + iterator directory
				string destFolderDirectory = _currentTargetFolder + iterator.CurrentRelativePath;
				FileInfo file = iterator.CurrentFileInfo;
				// destination file name = destination path + source file name
				string destFile = destFolderDirectory + file.Name;

				if (limit < target.FreeBytes + targetBackupByteCount + file.Length)
				{
					limit = EnsureFreeSpace(target);
					targetBackupByteCount = 0;
				}

				// Circumvention for a blocked folder (file system access rights)
				// If the folder is there but a file has to be transfer into it, the
				// folder must be created.
				if (_copyEmptyDirectories == false)
					CreateDirectory(iterator.CurrentFileInfo.Directory, destFolderDirectory);

				// copy
				long copiedBytes = SaveFileCopy(file, destFile);

				// Save some statistics information
				if (copiedBytes >= 0)
				{
					targetBackupByteCount += copiedBytes;
					statisticSource.FileCopied(copiedBytes);
				}
			}
			statisticSource.Finished();

			if (appendStatistic)
			{
				StatisticWriter writer = new StatisticWriter();
				ProgressLogWriter.WriteLine();
				ProgressLogWriter.WriteLine(writer.Write(statisticSource));
			}
		}


		private long EnsureFreeSpace(Target target)
		{
			FreeTotalBytes bytes = DiskFreeSpace.GetFreeTotalBytes(target.Path);

			long free = bytes.Free;
			long total = bytes.Total;
			// The whole volume is smaller than the reserve, so deleting folders can never help.
			if (total < target.FreeBytes)
				throw new BackupAbortedException(LocalizationStrings.GetFormat("Exception.NotEnoughTotalSpace", target.Path));

			if (free < target.FreeBytes)
			{
				// Else comes a little more complicated part. Find the last process date folder
				// and delete that content step by step, until the intended value of free space is
				// reached.
                
				DirectoryInfo targetPathInfo = new DirectoryInfo(target.Path);
				DirectoryInfo[] directories = targetPathInfo.GetDirectories();
				ArrayList names = new ArrayList();
				// Problem: We need to sort direktory names in ascending order,
				// but 10.02.2004 is all more higher than 26.01.2004. We need
				// year - month - day order.
				foreach (DirectoryInfo info in directories)
					names.Add(info.Name);
				// Names are sorted with the default string comparison, and deletion goes from the
				// first name on. Any subfolder of the target path is a candidate, not only date
				// folders.
				names.Sort();

				// iterate all (sorted) directories
				for (int i = 0; i < names.Count; i++)
				{
					if (free >= target.FreeBytes)
						break;

					// The folder is looked up again by name, because only the names were sorted.
					DirectoryInfo part = targetPathInfo.GetDirectories((string)names[i])[0];
					// this prefix folder is belonging to the current building backup
					if (part.Name == _datePrefix)
						continue;

					// ignore cannot-delete directories
					if (_cannotDeleteDirectories.Contains(part.FullName))
						continue;

					// check license limitation
					if (LicenseTest.DisallowDirectory(part.Name))
					{
						// don't try a second time
						string message = LocalizationStrings.GetFormat("License.DirectoryRejected", part.FullName);
						BackupEventLog.WriteEntry(message, 204);
						WarningLogWriter.WriteWarning(message);
						// Remembered so that later checks in this run skip it without logging it
						// again.
						_cannotDeleteDirectories.Add(part.FullName);
						continue;
					}

					try 
					{
						// free directory reserved for the target
						DeleteAll(part.FullName);

					}
					catch (CannotDeleteException ex)
					{
						// A partly deleted folder is excluded from now on, but the free space is
						// still measured again below because some content may be gone.
						_cannotDeleteDirectories.Add(part.FullName);
						WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.CannotDeleteDir", part.FullName));
						WarningLogWriter.WriteWarning(ex.Message);
					}
					try 
					{
						// Even when some files or directories could not be deleted, delete the
						// appropriate logs. It's very likly that afterwards the complete directory
						// will be removed, by ie. the repair tool.
						if (_dataLog != null)
							_dataLog.DeleteLogs(target, part.Name);
					}
					catch (DataLoggingException ex)
					{
						// treat it as a warning - not necessarily a backup abortion
						WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.CannotDeleteLogEntries", part.FullName));
						WarningLogWriter.WriteWarning(ex.Message);							
					}

					// Set the remaining free space after the delete
					free = DiskFreeSpace.GetFreeBytes(target.Path);
				}
				if (free < target.FreeBytes)
					throw new BackupAbortedException(LocalizationStrings.GetFormat("Exception.NotEnoughFreeSpace", target.Path));
			}
			// The caller uses this as its new limit.
			return free;
		}


		/// <summary>
		/// Copy the source to the destination. If copy is not possible, write a warning
		/// </summary>
		/// <param name="sourceFile"></param>
		/// <param name="destinationFileName"></param>
		private long SaveFileCopy(FileInfo sourceFile, string destinationFileName)
		{
			// -1 tells the caller that nothing was copied.
			long copiedBytes = -1;
			string exceptionType = "UnhandledError";
			if (_dataLog != null)
				_dataLog.SetFileSystemInfo(sourceFile);
			try
			{
				BeforeFileCopyHook(sourceFile, destinationFileName);
				// Overwrites, so a second run with the same date prefix replaces earlier copies in
				// that folder.
				sourceFile.CopyTo(destinationFileName, true);
				if (_configBase.CopySecurity == true)
					FileIO.TransferFileSecurity(sourceFile.FullName, destinationFileName);
				// The archive bit is only cleared after the copy and the security transfer
				// succeed, so a failed file is still marked for the next run.
				HandleArchiveBit(sourceFile);
				AfterFileCopyHook(sourceFile, destinationFileName);
				copiedBytes = sourceFile.Length;
				ProgressLogWriter.WriteLine(sourceFile.FullName);
				// An empty type marks success in the data log.
				exceptionType = "";
			}
			catch (IOException ex)
			{
				// Usually this happens when a file is locked. A warning should be enough.
				WarningLogWriter.WriteWarning(ex.Message);
				WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.AddFileName", sourceFile.FullName));
				exceptionType = "IO";
			}
			catch (UnauthorizedAccessException ex)
			{
				// Usually this happens when a file is locked. A warning should be enough.
				WarningLogWriter.WriteWarning(ex.Message);
				WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.AddFileName", sourceFile.FullName));
				exceptionType = "UnauthorizedAccess";
			}
			catch (System.Security.SecurityException)
			{
				// Happens when the file security could not be copied
				WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.CopySecurity", sourceFile.FullName));
				exceptionType = "Security";
			}

			// always save the result
			if (_dataLog != null)
				_dataLog.SaveEntry(exceptionType);

			// Pauses after every file, whether or not it was copied. The value is in milliseconds.
			if (_configBase.Sleep > 0)
				Thread.Sleep(_configBase.Sleep);
			return copiedBytes;
		}


		protected void DeleteAll(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			WriteProgressMileStone(LocalizationStrings.GetFormat("Progress.DeleteAll", path));
			DeleteAll deleteAll = new DeleteAll();
			deleteAll.Delete(path, true);
		}


		/// <summary>
		/// Write some progress information to the progress log file.
		/// </summary>
		/// <param name="log"></param>
		private void WriteProgressMileStone(string log)
		{
			ProgressLogWriter.WriteLine(LocalizationStrings.GetFormat("Progress.Header", DateTime.Now.ToString("s", CultureInfo.CurrentCulture), log));
		}


		/// <summary>
		/// Return another iterator instance for the next loop
		/// </summary>
		/// <returns></returns>
		protected virtual FileIteratorBase GetIterator()
		{
			// A true value makes the base iterator return every file. Otherwise only files whose
			// archive bit is set are returned.
			if (IgnoreArchiveBit)
				return new FileIteratorBase();
			else
				return new FileIteratorArchiveBit();
		}


		/// <summary>
		/// Copy state doesn't contain the archive bit - we use that bit for the first and second
		/// incremental backup. But we need it to being able to restore a partial backup. So we set
		/// it back to the initial state after copying.
		/// </summary>
		/// <param name="sourceInfo"></param>
		private void HandleArchiveBit(FileSystemInfo sourceInfo)
		{
			if (_resetArchiveBit == true)
			{
				try
				{
					// Attributes are only written when the bit is actually set.
					if ((sourceInfo.Attributes & FileAttributes.Archive) == FileAttributes.Archive) 
						sourceInfo.Attributes = sourceInfo.Attributes & ~FileAttributes.Archive;
				}
				catch (ArgumentException)
				{
					// This happens when we copy from a sample folder in our implementation project
					// and try to remove the archive bit. Although the backup source is the right
					// folder...
					WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.CannotResetArchiveAttribute", sourceInfo.FullName));
				}
			}
		}


		// http://support.microsoft.com/default.aspx?scid=kb;[LN];122026 (Q122026) 
		// INFO: Supported, Non-Supported, and Unavailable File Attributes. 
		private static void CopyAttributes(FileSystemInfo source, FileSystemInfo target)
		{
			// Only adds Hidden, System, SparseFile and ReadOnly to what the target already has,
			// and never clears a flag. The archive bit is not transferred.
			FileAttributes newAttributes = target.Attributes;
			FileAttributes oldAttributes = source.Attributes;
			newAttributes |= (oldAttributes & FileAttributes.Hidden);
			newAttributes |= (oldAttributes & FileAttributes.System);
			newAttributes |= (oldAttributes & FileAttributes.SparseFile);
			newAttributes |= (oldAttributes & FileAttributes.ReadOnly);
			target.Attributes = newAttributes;
		}


		private void CreateDirectory(DirectoryInfo sourceDir, string destFolder)
		{
			DirectoryInfo newFolder = new DirectoryInfo(destFolder);
			// For an existing folder nothing is done: no attributes, no security, no hook and no
			// data-log entry.
			if (newFolder.Exists == false)
			{
				if (_dataLog != null)
					_dataLog.SetFileSystemInfo(sourceDir);
				try 
				{
					newFolder.Create(); 
					// shouldn't be needed - under certain circumstances it is
					newFolder.Refresh(); 
				}
				catch (UnauthorizedAccessException)
				{
					// On some memory card devices ie. Cf-flash this happens for example.
					WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.UnauthorizedDirectoryCreation", destFolder));
					if (_dataLog != null)
						_dataLog.SaveEntry("UnauthDirCreation");
					// On failure the hook and the generic SaveEntry are skipped; file copies into
					// this folder then fail and are logged as warnings.
					return;
				}
				catch (PathTooLongException)
				{
					WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.TargetPathTooLong", destFolder));
					if (_dataLog != null)
						_dataLog.SaveEntry("TargetPathTooLong");
					return;
				}

				// The source's root folder is created under the date folder without the source's
				// archive handling, attributes or security.
				if (_currentTargetFolder != destFolder)
				{
					// Directories also have their archive bit cleared when ResetArchiveBit is on.
					HandleArchiveBit(sourceDir);
					CopyAttributes(sourceDir, newFolder);
					if (_configBase.CopySecurity == true)
					{
						try
						{
							FileIO.TransferFileSecurity(sourceDir.FullName, destFolder);
						}
						catch (System.Security.SecurityException)
						{
							// Happens when the directory security could not be copied
							WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.CopySecurity", sourceDir.FullName));
						}
					}
				}
				AfterDirectoryCreationHook(sourceDir, newFolder);
				if (_dataLog != null)
					_dataLog.SaveEntry();
			}
		}


		/// <summary>
		/// Copy some protocol files (primarily the progress log file) of the performed
		/// backup source to the target.
		/// </summary>
		/// <param name="target"></param>
		private void CopyLogFiles(Target target)
		{
			// target date folder "\"
			string currentTargetFolder = target.Path + DatePrefix + "\\";
					
			// Progress log file - copy
			ProgressLogWriter.Flush();
			// Flushed first so the copy holds everything logged so far. Every target gets the log
			// as it stood when that target finished.
			FileInfo progressInfo = new FileInfo(_progressLogFile);
			// Overwrite, because a rerun with the same date prefix writes the same file names
			// again.
			progressInfo.CopyTo(currentTargetFolder + progressInfo.Name, true);

			// As the warning log is only created when warnings are written
			// we need to check for its existence
			FileInfo warningInfo = new FileInfo(_warningLogFile);
			if (warningInfo.Exists == true)
				warningInfo.CopyTo(currentTargetFolder + warningInfo.Name, true);
		}


		private void SetTargetSourceEntity(Source source, Target target)
		{
			// record the data log entry
			if (_dataLog != null)
			{
				TargetSourceEntity tsEntity = new TargetSourceEntity();
				tsEntity.Date = _date;
				tsEntity.DatePrefix = _datePrefix;
				tsEntity.SourceFolder = source.Path;
				// source names can differ from source folder
				tsEntity.SourceName = source.Name;
				tsEntity.TargetFolder = target.Path;
				tsEntity.VolumeName = FindVolume.FindVolumeByPath(target.Path);
				tsEntity.VolumeIdentification = target.VolumeIdentification;
				_dataLog.CurrentTargetSourceEntity = tsEntity;
			}
		}

		#region Hooks

		/// <summary>
		/// Hook what will happen before the current switch target is chosen.
		/// </summary>
		/// <param name="switchTarget"></param>
		protected virtual void FindSwitchTarget(SwitchTarget switchTarget)
		{
			switchTarget.DetermineTarget(_date, false);
		}


		/// <summary>
		/// Hook what should happen before the backup starts
		/// </summary>
		protected virtual void BeforeBackupHook()
		{
		}


		/// <summary>
		/// Hook what should happen after the backup is finished
		/// </summary>
		protected virtual void AfterBackupHook()
		{
		}


		/// <summary>
		/// Hook what should happen when starting a backup to a target
		/// </summary>
		/// <param name="target"></param>
		protected virtual void BeforeBackupTargetHook(Target target)
		{
		}


		/// <summary>
		/// Hook what should happen when starting a backup of a source
		/// </summary>
		/// <param name="source"></param>
		/// <param name="target"></param>
		protected virtual void BeforeBackupSourceHook(Source source, Target target)
		{
		}


		/// <summary>
		/// Executes shortly before creating a new file copy.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destinationFileName"></param>
		protected virtual void BeforeFileCopyHook(FileInfo source, string destinationFileName)
		{
		}


		/// <summary>
		/// Executes shortly after a file copy has been done.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="destinationFileName"></param>
		protected virtual void AfterFileCopyHook(FileInfo source, string destinationFileName)
		{
		}


		/// <summary>
		/// Executes shortly after a directory creation.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="target"></param>
		protected virtual void AfterDirectoryCreationHook(DirectoryInfo source, DirectoryInfo target)
		{
		}
		#endregion // Hooks


		#region Disposable
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Closes the shared progress log only on explicit disposal; the finalizer path
				// does not touch other objects.
				ProgressLogWriter.Close();
		
			}
		}


		~BackupBase()
		{
			// false, because other objects may already be finalized at this point.
			Dispose(false);
		}
    
    
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion	
	}
}
