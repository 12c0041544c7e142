/*
 * Maps a DataAccessType to a new provider-specific DataAccessBase; any value other than the four
 * handled returns null, so callers must check.
 */
namespace GaldaVia.DalreNo.Backup.Data
{
	public sealed class DataAccessFactory
	{
		private DataAccessFactory()
		{
		}

		public static DataAccessBase GetDataAccess(DataAccessType type)
		{
			switch( type )
			{
				case DataAccessType.MSSql:
					return new SqlDataAccess();
				case DataAccessType.Odbc:
					return new OdbcDataAccess();
				case DataAccessType.OleDb:
					return new OleDbDataAccess();
				case DataAccessType.Jet:
					return new JetDataAccess();
			}
			// default
			return null;
		}
	}
}
