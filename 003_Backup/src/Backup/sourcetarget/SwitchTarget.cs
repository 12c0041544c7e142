using System;
using System.Collections;
using System.IO;
using GaldaVia.DalreNo.Backup.IO;

namespace GaldaVia.DalreNo.Backup.SourceTarget
{
	/// <summary>
	/// A set of target folders used in turn.
	/// </summary>
	public class SwitchTarget
	{
		private ArrayList _targets = new ArrayList();
		private Target _currentTarget;

		/// <summary>Number of targets</summary>
		public int Count
		{
			get { return _targets.Count; }
		}

		/// <summary>The target chosen by <see cref="DetermineTarget"/></summary>
		public Target CurrentTarget
		{
			get { return _currentTarget; }
		}

		/// <summary>
		/// Add a target to the set.
		/// </summary>
		public void AddTarget(Target target)
		{
			_targets.Add(target);
		}

		/// <summary>
		/// Choose the target for the backup of the given date: the target whose
		/// newest date folder is the oldest (a target without date folder first).
		/// </summary>
		/// <param name="date">The backup date</param>
		/// <param name="reuse">True if a target that holds the date folder already is used again</param>
		public void DetermineTarget(DateTime date, bool reuse)
		{
			_currentTarget = (Target) _targets[0];
			if (_targets.Count == 1)
				return;

			string datePrefix = DirectoryDate.DateToName(date);
			DateTime oldest = DateTime.MaxValue;
			foreach (Target target in _targets)
			{
				if (reuse && Directory.Exists(target.Path + datePrefix))
				{
					_currentTarget = target;
					return;
				}

				DateTime newest = GetNewestDate(target);
				if (newest < oldest)
				{
					oldest = newest;
					_currentTarget = target;
				}
			}
		}

		private static DateTime GetNewestDate(Target target)
		{
			DateTime newest = DateTime.MinValue;
			foreach (DirectoryInfo info in new DirectoryInfo(target.Path).GetDirectories())
			{
				DateTime date = DirectoryDate.NameToDate(info.Name);
				if (date > newest)
					newest = date;
			}
			return newest;
		}
	}
}
