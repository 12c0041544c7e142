/*
 * Adapts the OLE DB access to a Jet database by using ? placeholders and passing DateTime values
 * as OLE Automation dates. Because ? binds by position, the order in which DataAccessBase adds
 * parameters must match the placeholder order in each command text here. Connection handling,
 * timeouts and error wrapping are inherited from OleDbDataAccess.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace GaldaVia.DalreNo.Backup.Data
{
	public class JetDataAccess : OleDbDataAccess
	{
		protected override InsertStringBuilder GetInsertStringBuilder()
		{
			return new JetInsertStringBuilder();
		}
		protected override IDbDataParameter CreateParameter(string name, object value)
		{
			if( value is DateTime )
			{
				DateTime oadate = (DateTime)value;
				// ToOADate turns the DateTime into a double counting days from the OLE Automation
				// epoch, with the time of day as the fraction, so noon adds 0.5.
				return new OleDbParameter( name, oadate.ToOADate() );
			}
			else
				return new OleDbParameter( name, value );
		}

		protected override string BuildDeleteLogsByPathCommand()
		{
			// Columns are matched exactly here; the volume variants below instead match the folder
			// through RTRIM and LIKE, using a pattern built by the base class.
			return 	"DELETE FROM [" + Config.Table + "] WHERE " +
				"DatePrefix=? AND " +
				"TargetFolder=?";
		}
		protected override string BuildDeleteLogsBySourceAndPathCommand()
		{
			return 	"DELETE FROM [" + Config.Table + "] WHERE " +
				"DatePrefix=? AND " +
				"SourceName=? AND " +
				"TargetFolder=?";
		}
		protected override string BuildDeleteLogsByVolumeCommand()
		{
			return 	"DELETE FROM [" + Config.Table + "] WHERE " +
				"DatePrefix=@DatePrefix AND " +
				"TargetVolumeName=? AND " +
				"RTRIM(TargetFolder) LIKE ?";
		}
		protected override string BuildDeleteLogsBySourceAndVolumeCommand()
		{
			return 	"DELETE FROM [" + Config.Table + "] WHERE " +
				"DatePrefix=@DatePrefix AND " +
				"SourceName=? AND " +
				"TargetVolumeName=? AND " +
				"RTRIM(TargetFolder) LIKE ?";
		}

		/// <summary>
		/// Placeholder order is DatePrefix, SourceFolder, SourceName, SourcePath, Name,
		/// TargetVolumeName, then the pattern, matching the order in which DeleteEntry adds them.
		/// </summary>
		protected override string BuildDeleteEntryVolumeCommand()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append( "DELETE FROM [" );
			sb.Append( Config.Table );
			sb.Append( "] WHERE " );
			sb.Append( "DatePrefix=? AND " );
			sb.Append( "SourceFolder=? AND " );
			sb.Append( "SourceName=? AND " );
			sb.Append( "SourcePath=? AND " );
			sb.Append( "Name=? AND " );

			sb.Append( "TargetVolumeName=? AND " );
			sb.Append( "RTRIM(TargetFolder) LIKE ?" );
			
			return sb.ToString();
		}
		protected override string BuildDeleteEntryPathCommand()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append( "DELETE FROM [" );
			sb.Append( Config.Table );
			sb.Append( "] WHERE " );
			sb.Append( "DatePrefix=? AND " );
			sb.Append( "SourceFolder=? AND " );
			sb.Append( "SourceName=? AND " );
			sb.Append( "SourcePath=? AND " );
			sb.Append( "Name=? AND " );

			sb.Append( "TargetFolder=?" );
			
			return sb.ToString();
		}
	}
}
