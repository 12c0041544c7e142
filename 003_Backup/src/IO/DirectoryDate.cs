using System;
using System.Globalization;

namespace GaldaVia.DalreNo.Backup.IO
{
	/// <summary>
	/// DirectoryDate converts directory names to dates and back.
	/// </summary>
	public sealed class DirectoryDate
	{
		/// <summary>
		/// Private constructor
		/// </summary>
        private DirectoryDate()
		{
		}
		
		/// <summary>
		/// Convert directory name to a DateTime
		/// </summary>
		/// <param name="dir">
		/// The name of the directory (only name) yymmdd
		/// </param>
		/// <returns>DateTime - DateTime.MinValue if not parsable</returns>
		/// <exception cref="ArgumentNullException">if <c>dir</c> is null</exception>
		public static DateTime NameToDate(string dir)
		{
            if (dir == null)
            {
                throw new ArgumentNullException("dir");
            }

			DateTime dt = DateTime.MinValue;
			// Only exactly six characters are parsed, and the year always falls in 2000 to 2099:
			// "991231" gives year 2099, month 12, day 31.
			if (dir.Length == 6)
			{
				try
				{
					int y2000 = 2000 + int.Parse(dir.Substring(0, 2), CultureInfo.InvariantCulture);
					int m = int.Parse(dir.Substring(2, 2), CultureInfo.InvariantCulture);
					int d = int.Parse(dir.Substring(4, 2), CultureInfo.InvariantCulture);
					// An invalid month or day, as in "991340", throws ArgumentOutOfRangeException,
					// which is caught so that MinValue is returned.
					dt = new DateTime(y2000, m, d);
				}
				catch (System.FormatException)
				{
				}
				catch (OverflowException)
				{
				}
				catch (ArgumentOutOfRangeException)
				{
				}
			}
			return dt;
		}

		/// <summary>
		/// Convert date to directory format
		/// </summary>
		public static string DateToName(DateTime date)
		{
			// This takes the last two digits of a four-digit year. Only years 2000 to 2099
			// round-trip: a 1999 date gives "99", which NameToDate reads back as 2099.
			return date.Year.ToString(CultureInfo.InvariantCulture).Substring(2) + 
				date.Month.ToString(CultureInfo.InvariantCulture).PadLeft(2, Zero) + 
				date.Day.ToString(CultureInfo.InvariantCulture).PadLeft(2, Zero);
		}
		
		private static char Zero = char.Parse("0");
	}
}
