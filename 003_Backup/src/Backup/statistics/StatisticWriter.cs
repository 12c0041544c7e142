using System;
using System.Globalization;
using System.Text;

namespace GaldaVia.DalreNo.Backup.Statistics
{
	/// <summary>
	/// Writes a statistic as a text block for the progress log and the mail.
	/// </summary>
	public class StatisticWriter
	{
		/// <summary>
		/// The statistic as text, indented by its level.
		/// </summary>
		public string Write(IStatisticOutput statistic)
		{
			string indent = new string('\t', statistic.Level);
			StringBuilder sb = new StringBuilder();
			sb.Append(indent + statistic.Header + Environment.NewLine);
			sb.Append(indent + "Files:    " + statistic.Files.ToString(CultureInfo.CurrentCulture) + Environment.NewLine);
			sb.Append(indent + "Bytes:    " + statistic.Bytes.ToString(CultureInfo.CurrentCulture) + Environment.NewLine);
			sb.Append(indent + "Start:    " + statistic.Start.ToString("s", CultureInfo.CurrentCulture) + Environment.NewLine);
			sb.Append(indent + "Stop:     " + statistic.Stop.ToString("s", CultureInfo.CurrentCulture) + Environment.NewLine);
			sb.Append(indent + "Duration: " + (statistic.Stop - statistic.Start).ToString());
			return sb.ToString();
		}
	}
}
