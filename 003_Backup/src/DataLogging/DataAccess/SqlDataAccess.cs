/*
 * Implements the log data access over the SQL Server client, where the base class's @name
 * placeholders match the names given to each SqlParameter, so binding is by name. A SqlException
 * during open or execute becomes a DataLoggingException with a localized message.
 */
using System;
using System.Data;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Data access through SQL Server.
	/// </summary>
	public class SqlDataAccess : DataAccessBase
	{
		public override void OpenConnection()
		{
			try
			{
				Connection = new System.Data.SqlClient.SqlConnection( Config.Connection );
				Connection.Open();
			}
			catch(System.Data.SqlClient.SqlException ex)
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
			catch(System.Data.SqlClient.SqlException ex)
			{
				throw new DataLoggingException( LocalizationStrings.Get("Exception.DataExecQuery"), ex );
			}
		}

		protected override IDbCommand CreateCommand(string cmdText)
		{
			IDbCommand cmd= new System.Data.SqlClient.SqlCommand( 
				cmdText, (System.Data.SqlClient.SqlConnection)Connection );
			// Zero disables the command timeout, so large deletes are not cut off.
			cmd.CommandTimeout = 0;
			return cmd;
		}

		protected override IDbDataParameter CreateParameter(string name, object value)
		{
			return new System.Data.SqlClient.SqlParameter( name, value );
		}
	}
}
