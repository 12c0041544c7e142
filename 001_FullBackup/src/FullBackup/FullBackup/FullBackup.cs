using System;
using System.IO;
using GaldaVia.DalreNo.Backup;
using GaldaVia.DalreNo.Backup.Notification;
using GaldaVia.DalreNo.Backup.SourceTarget;



namespace GaldaVia.FullBackup
{
	/// <summary>
	/// Performs a full backup of all sources to the configured targets.
	/// </summary>
	public class FullBackup : BackupBase
	{
		protected FullConfig Config { get { return (FullConfig) ConfigBase; } }

		/// <summary>
		/// A full backup copies every file whatever its archive bit, and keeps empty directories
		/// too.
		/// </summary>
		protected override void BeforeBackupHook()
		{
			IgnoreArchiveBit = true;
			CopyEmptyDirectories = true;
		}

		/// <summary>
		/// Called before performing a backup for a given target.
		/// </summary>
		/// <param name="target">The target that is being initialized.</param>
		protected override void BeforeBackupTargetHook(Target target)
		{
			if (target != null)
			{
				// Exactly one of this hook and the source hook clears the date folder, as
				// DeleteBySource chooses; here the whole date folder of the target goes at once.
				if (Config.DeleteExistingDateFolderBySource == false)
					ExistingDateFolder(target, null);
			}
		}

		/// <summary>
		/// Called before performing a backup for a given source within the target.
		/// </summary>
		/// <param name="source">The source that is being initialized or will be processed.</param>
		protected override void BeforeBackupSourceHook(Source source, Target target)
		{
			if (target != null && source != null)
			{
				if (Config.DeleteExistingDateFolderBySource)
					ExistingDateFolder(target, source);
			}
		}

		protected override void FindSwitchTarget(SwitchTarget switchTarget)
		{
			switchTarget.DetermineTarget(Date, Config.ReuseSwitchTarget);
		}

		/// <summary>
		/// Deletes an existing date folder of the target, or of the source within
		/// the target, together with its logged entries.
		/// </summary>
		private void ExistingDateFolder(Target target, Source source)
		{
			string folder = target.Path + DatePrefix;
			if (source != null)
				folder += "\\" + source.Name;

			// A missing folder means nothing to clear, and its log entries are then left
			// untouched.
			if (!Directory.Exists(folder))
				return;

			// A folder that cannot be deleted aborts the whole backup, while stale log entries
			// below only earn warnings.
			try
			{
				DeleteAll(folder);
			}
			catch (CannotDeleteException ex)
			{
				throw new BackupAbortedException(LocalizationStrings.GetFormat("Exception.CannotDeleteDir", folder), ex);
			}

			try
			{
				if (DataLog != null)
				{
					if (source != null)
						DataLog.DeleteLogs(target, source, DatePrefix);
					else
						DataLog.DeleteLogs(target, DatePrefix);
				}
			}
			catch (DataLoggingException ex)
			{
				WarningLogWriter.WriteWarning(LocalizationStrings.GetFormat("Exception.CannotDeleteDBEntries", folder));
				WarningLogWriter.WriteWarning(ex.Message);
			}
		}
	}
}
