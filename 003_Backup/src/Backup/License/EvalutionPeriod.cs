using System;
using GaldaVia.DalreNo.Backup.IO;

namespace GaldaVia.DalreNo.Backup.License
{
	/// <summary>
	/// Methods for testing if date or dateprefix is in evalution period
	/// </summary>
	public sealed class EvalutionPeriod
	{
		/// <summary>
		/// Private constructor.
		/// </summary>
		private EvalutionPeriod()
		{
		}

        /// <summary>
        /// These are assigned elsewhere in the assembly and hold DateTime.MinValue until then.
        /// </summary>
        internal static DateTime evalutionStart;
        internal static DateTime evalutionStop;
        internal static DateTime evalutionStopTest;		

		/// <summary>
		/// Evalution start date
		/// </summary>
		/// <returns>DateTime</returns>
		public static DateTime EvalutionStart
		{
			get { 
                return evalutionStart; 
            }
		}

		/// <summary>
		/// Evalution stop date
		/// </summary>
		/// <returns>DateTime</returns>
		public static DateTime EvalutionStop
		{
			get { 
                return evalutionStop; 
            }
		}

		/// <summary>
		/// Is given date inside valid period
		/// </summary>
		/// <param name="testDate">
		/// The date to test
		/// </param>
		/// <returns>
		/// true or false
		/// </returns>
		public static bool IsInPeriod (DateTime testDate)
		{
			// Both bounds are exclusive. The upper bound is evalutionStopTest, not the
			// evalutionStop exposed by EvalutionStop.
			return evalutionStart.CompareTo(testDate) < 0 && 
                evalutionStopTest.CompareTo(testDate) > 0;
		} 

		/// <summary>
		/// Is given dateprefix inside valid period
		/// </summary>
		/// <param name="datePrefix">
		/// The dateprefix to test
		/// </param>
		/// <returns>
		/// true or false
		/// </returns>
		public static bool IsInPeriod(string datePrefix)
		{
			// An unparsable prefix yields DateTime.MinValue, which is never after the start, so
			// the result is false.
			return IsInPeriod(DirectoryDate.NameToDate(datePrefix));
		}
	}
}
