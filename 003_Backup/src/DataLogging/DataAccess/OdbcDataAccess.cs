/*
 * Implements the log data access over ODBC, building the connection from Config.Connection. ODBC
 * errors on open or execute are rewrapped as DataLoggingException with a localized message, while
 * other exceptions pass through unchanged.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Data access through ODBC.
	/// </summary>
	public class OdbcDataAccess : DataAccessBase
	{
		public override void OpenConnection()
		{
			try
			{
				Connection = new OdbcConnection( Config.Connection );
				Connection.Open();
			}
			catch(OdbcException ex)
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
			catch(OdbcException ex)
			{
				throw new DataLoggingException( LocalizationStrings.Get("Exception.DataExecQuery"), ex );
			}
		}

		protected override IDbCommand CreateCommand(string cmdText)
		{
			// The cast needs OpenConnection to have set an ODBC connection first; no
			// CommandTimeout is set, so the provider default applies.
			return new OdbcCommand( cmdText, (OdbcConnection)Connection );
		}

		protected override IDbDataParameter CreateParameter(string name, object value)
		{
			return new OdbcParameter( name, value );
		}
	}
}
