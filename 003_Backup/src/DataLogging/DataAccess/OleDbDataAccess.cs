/*
 * Implements the log data access over OLE DB, building the connection from Config.Connection. OLE
 * DB errors on open or execute are rewrapped as DataLoggingException with a localized message, and
 * JetDataAccess inherits all of this.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Data access through OLE DB.
	/// </summary>
	public class OleDbDataAccess : DataAccessBase
	{
		public override void OpenConnection()
		{
			try
			{
				Connection = new OleDbConnection( Config.Connection );
				Connection.Open();
			}
			catch(OleDbException ex)
			{
				throw new DataLoggingException( LocalizationStrings.Get("Exception.DataConnectionOpen"), ex );
			}
		}

		protected override void ExecuteNonQuery(IDbCommand cmd)
		{
			if( cmd == null )
				throw new ArgumentNullException( "cmd" );
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(OleDbException ex)
			{
				throw new DataLoggingException( LocalizationStrings.Get("Exception.DataExecQuery"), ex );
			}
		}

		protected override IDbCommand CreateCommand(string cmdText)
		{
			IDbCommand cmd = new OleDbCommand( cmdText, (OleDbConnection)Connection );
			// A timeout of zero lets a long delete or insert wait without limit instead of
			// failing.
			cmd.CommandTimeout = 0;
			return cmd;
		}

		protected override IDbDataParameter CreateParameter(string name, object value)
		{
			return new OleDbParameter( name, value );
		}
	}
}
