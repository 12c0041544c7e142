/*
 * Holds the provider type, connection string and table name that DataAccessBase uses; the table
 * name is spliced into SQL inside square brackets.
 */
using System;

namespace GaldaVia.DalreNo.Backup.Data
{
	public class DataConfig
	{
		public DataConfig()
		{
		}

		private DataAccessType _type;
		private string _connection;
		private string _table;

		#region Properties

		public DataAccessType Type
		{
			get { return _type; }
			set { _type = value; }
		}
		public string Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}
		public string Table
		{
			get { return _table; }
			set { _table = value; }
		}
		#endregion
	}
}
