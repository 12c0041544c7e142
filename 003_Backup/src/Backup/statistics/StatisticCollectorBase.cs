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
		private string _header;
		private DateTime _start = DateTime.Now;
		private DateTime _stop = DateTime.MinValue;
		private int _level = 0;
		private long _bytes = 0;
		private int _files = 0;
		private ArrayList _subStatistics = new ArrayList();

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="header">The header of the output</param>
		protected StatisticCollectorBase(string header)
		{
			_header = header;
		}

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
		public string Header
		{
			get { return _header; }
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
		/// <summary>
		/// Constructor.
		/// </summary>
		public StatisticAll() : base("Backup")
		{
		}
	}

	/// <summary>
	/// Statistic of one target.
	/// </summary>
	public class StatisticTarget : StatisticCollectorBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public StatisticTarget(string targetPath) : base("Target " + targetPath)
		{
		}
	}

	/// <summary>
	/// Statistic of one source.
	/// </summary>
	public class StatisticSource : StatisticCollectorBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public StatisticSource(string sourceName) : base("Source " + sourceName)
		{
		}
	}
}
