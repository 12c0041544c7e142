namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>Typ of database provider</summary>
	public enum DataAccessType
	{
		/// <summary>MSSql connection</summary>
		MSSql,

		/// <summary>Odbc connection</summary>
		Odbc,
		
		/// <summary>OleDb connection</summary>
		OleDb,

		/// <summary>Jedt connection (MDB)</summary>
		Jet
	}
}
