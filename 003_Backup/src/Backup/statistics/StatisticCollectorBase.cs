using System;
using System.Collections;

namespace GaldaVia.DalreNo.Backup.Statistics
{
	/// <summary>
	/// Collects the number of copied files and bytes, together with those of
	/// its sub-statistics.
	/// </summary>
	public abstract class StatisticCollectorBase : IStatisticOutput
	{
		private DateTime _start = DateTime.Now;
		private DateTime _stop = DateTime.MinValue;
		private int _level = 0;
		private long _bytes = 0;
		private int _files = 0;
		private ArrayList _subStatistics = new ArrayList();

		/// <summary>Start of collection, when created</summary>
		public DateTime Start
		{
			get { return _start; }
		}

		/// <summary>End of collection, now while it is not finished</summary>
		public DateTime Stop
		{
			get
			{
				if (_stop == DateTime.MinValue)
					return DateTime.Now;
				return _stop;
			}
		}

		/// <summary>Nesting level, 0 for the whole backup</summary>
		public int Level
		{
			get { return _level; }
		}

		/// <summary>Output</summary>
		public abstract string Header
		{
			get;
		}

		/// <summary>Number of bytes, including the sub-statistics</summary>
		public long Bytes
		{
			get
			{
				long bytes = _bytes;
				foreach (StatisticCollectorBase sub in _subStatistics)
					bytes += sub.Bytes;
				return bytes;
			}
		}

		/// <summary>Number of files, including the sub-statistics</summary>
		public int Files
		{
			get
			{
				int files = _files;
				foreach (StatisticCollectorBase sub in _subStatistics)
					files += sub.Files;
				return files;
			}
		}

		/// <summary>
		/// Add a statistic one level below this one.
		/// </summary>
		public void AddSubStatistic(StatisticCollectorBase statistic)
		{
			statistic._level = _level + 1;
			_subStatistics.Add(statistic);
		}

		/// <summary>
		/// One file more was copied.
		/// </summary>
		/// <param name="bytes">The size of the file</param>
		public void FileCopied(long bytes)
		{
			_files++;
			_bytes += bytes;
		}

		/// <summary>
		/// The collection is finished.
		/// </summary>
		public void Finished()
		{
			_stop = DateTime.Now;
		}
	}

	/// <summary>
	/// Statistic of the whole backup.
	/// </summary>
	public class StatisticAll : StatisticCollectorBase
	{
		/// <summary>Output</summary>
		public override string Header
		{
			get { return "Backup"; }
		}
	}

	/// <summary>
	/// Statistic of one target.
	/// </summary>
	public class StatisticTarget : StatisticCollectorBase
	{
		private string _targetPath;

		/// <summary>
		/// Constructor.
		/// </summary>
		public StatisticTarget(string targetPath)
		{
			_targetPath = targetPath;
		}

		/// <summary>Output</summary>
		public override string Header
		{
			get { return "Target " + _targetPath; }
		}
	}

	/// <summary>
	/// Statistic of one source.
	/// </summary>
	public class StatisticSource : StatisticCollectorBase
	{
		private string _sourceName;

		/// <summary>
		/// Constructor.
		/// </summary>
		public StatisticSource(string sourceName)
		{
			_sourceName = sourceName;
		}

		/// <summary>Output</summary>
		public override string Header
		{
			get { return "Source " + _sourceName; }
		}
	}
}
