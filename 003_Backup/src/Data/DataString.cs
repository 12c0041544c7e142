/*
 * Cuts a string to at most a given length, returning null and shorter strings unchanged.
 */
namespace GaldaVia.DalreNo.Backup.Data
{
	public sealed class DataString
	{
		private DataString()
		{
		}

		public static string Left(string input, int length)
		{
			if( input != null && input.Length > length )
			{
				return input.Substring( 0, length );
			}
			else
				return input;
		}
	}
}
