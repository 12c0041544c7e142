/*
 * Writes and deletes backup log rows in one database table, leaving connection, command, parameter
 * and execution details to provider subclasses. Assigning Config builds every SQL text once
 * through the virtual Build methods and GetInsertStringBuilder. OpenConnection must then run
 * before any write or delete. Each of those creates a command from the cached text, adds
 * parameters in placeholder order, and reopens the connection only if it is closed.
 * CloseConnection keeps the connection object for later reuse, and Dispose closes it.
 */
using System;
using System.Data;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Base class for writing and deleting log entries in a database.
	/// </summary>
	public abstract class DataAccessBase : IDisposable
	{
		/// <summary>
		/// Runs only when Dispose was never called and passes false, so the connection object is
		/// not touched during finalization.
		/// </summary>
		~DataAccessBase()
		{
			Dispose( false );
		}
		#region Properties
		private DataConfig _config;
		private IDbConnection _connection;
		/// <summary>
		/// Single-character LIKE wildcard that replaces the first character of a target folder in
		/// volume patterns, so whatever character starts the stored folder still matches.
		/// </summary>
		private string _likeSingleChar = "_";
		protected IDbConnection Connection
		{
			get { return _connection; }
			set { _connection = value; }
		}
		public DataConfig Config
		{
			get { return _config; }
			set 
			{
				// Assigning Config rebuilds all command texts at once; assigning null fails inside
				// InitCommandStrings when the table name is read.
				_config = value;
				InitCommandStrings();
			}
		}

		/// <summary>
		/// Texts are cached, so later edits to Table on the same DataConfig object take effect only
		/// when Config is assigned again; the virtual Build methods let a subclass substitute its
		/// own placeholder style.
		/// </summary>
		private void InitCommandStrings()
		{
			InsertStringBuilder nsb = GetInsertStringBuilder();
			_insertCommand = nsb.Build( _config.Table );


			_deleteEntryVolumeCommand = BuildDeleteEntryVolumeCommand();
			_deleteEntryPathCommand = BuildDeleteEntryPathCommand();
			
			_deleteLogsByVolumeCommand = BuildDeleteLogsByVolumeCommand();
			_deleteLogsByPathCommand = BuildDeleteLogsByPathCommand();

			_deleteLogsBySourceAndVolumeCommand = BuildDeleteLogsBySourceAndVolumeCommand();
			_deleteLogsBySourceAndPathCommand = BuildDeleteLogsBySourceAndPathCommand();
		}
		#endregion
		#region Methods
		public abstract void OpenConnection();
		/// <summary>
		/// Does nothing when no connection was opened; the connection object is kept, so
		/// OpenAndExecuteNonQuery can reopen it on the next call.
		/// </summary>
		public virtual void CloseConnection()
		{
			if( _connection != null )
				_connection.Close();
		}

		#region WriteEntry
		/// <summary>
		/// Inserts one log row built from the target/source, the file or directory and the run
		/// flags; targetSource, fileDirectory and backupType must not be null, while warning and
		/// lastName may be.
		/// </summary>
		public virtual void WriteEntry(TargetSourceEntity targetSource,
			FileDirectoryEntity fileDirectory,
			bool secondaryTarget,
			string backupType,
			string warning,
			string lastName)
		{
			// validation
			if( targetSource == null )
				throw new ArgumentNullException( "targetSource" );
			if( fileDirectory == null )
				throw new ArgumentNullException( "fileDirectory" );
			if( backupType == null )
				throw new ArgumentNullException( "backupType" );

			// correcting parameters
			backupType = DataString.Left( backupType, 1 );
			// Together with the one-character cut of backupType above (an input of "Full" becomes
			// "F"), warning is limited to 20 characters and lastName to 260; a null warning or
			// lastName passes through unchanged.
			warning =	DataString.Left( warning, 20 );
			lastName = DataString.Left( lastName, 260 );

			// Uses the insert text cached when Config was set, so Config must have been assigned
			// before this call.
			IDbCommand cmd = CreateCommand( _insertCommand );
			
			// Parameters go in the same order as the columns listed by InsertStringBuilder, which
			// positional ? placeholders require.
			cmd.Parameters.Add( CreateParameter( "@BackupType", backupType ) );
			cmd.Parameters.Add( CreateParameter( "@SecondaryTarget", secondaryTarget ) );
			cmd.Parameters.Add( CreateParameter( "@TargetFolder", targetSource.TargetFolder ) );
			cmd.Parameters.Add( CreateParameter( "@TargetVolumeName", targetSource.VolumeName ) );
			cmd.Parameters.Add( CreateParameter( "@DatePrefix", targetSource.DatePrefix ) );
			cmd.Parameters.Add( CreateParameter( "@Date", targetSource.Date ) );
			cmd.Parameters.Add( CreateParameter( "@SourceFolder", targetSource.SourceFolder ) );
			cmd.Parameters.Add( CreateParameter( "@SourceName", targetSource.SourceName ) );
			// Path and Name come through getters that truncate to 260 and 240 characters.
			cmd.Parameters.Add( CreateParameter( "@SourcePath", fileDirectory.Path ) );
			cmd.Parameters.Add( CreateParameter( "@Name", fileDirectory.Name ) );
			cmd.Parameters.Add( CreateParameter( "@Archive", fileDirectory.Archive ) );
			cmd.Parameters.Add( CreateParameter( "@Compressed", fileDirectory.Compressed ) );
			cmd.Parameters.Add( CreateParameter( "@Directory", fileDirectory.Directory ) );
			cmd.Parameters.Add( CreateParameter( "@Encrypted", fileDirectory.Encrypted ) );
			cmd.Parameters.Add( CreateParameter( "@Hidden", fileDirectory.Hidden ) );
			cmd.Parameters.Add( CreateParameter( "@ReadOnly", fileDirectory.ReadOnly ) );
			cmd.Parameters.Add( CreateParameter( "@System", fileDirectory.System ) );
			cmd.Parameters.Add( CreateParameter( "@CreationTime", fileDirectory.CreationTime ) );
			cmd.Parameters.Add( CreateParameter( "@LastAccessTime", fileDirectory.LastAccessTime ) );
			cmd.Parameters.Add( CreateParameter( "@LastWriteTime", fileDirectory.LastWriteTime ) );
			cmd.Parameters.Add( CreateParameter( "@Length", fileDirectory.Length ) );
			
			cmd.Parameters.Add( CreateParameter( "@Warning", warning ) );
			cmd.Parameters.Add( CreateParameter( "@LastName", lastName ) );

			OpenAndExecuteNonQuery( cmd );
		}
		#endregion
		#region Delete Entries
		/// <summary>
		/// Deletes the log row for one file or directory in one backup run, using the volume
		/// variant when the target is identified by volume.
		/// </summary>
		public void DeleteEntry(TargetSourceEntity targetSource, FileDirectoryEntity fileDirectory)
		{
			// validation
			if( targetSource == null )
				throw new ArgumentNullException( "targetSource" );
			if( fileDirectory == null )
				throw new ArgumentNullException( "fileDirectory" );

			string cmdText;
			string targetLike;

			if( targetSource.VolumeIdentification )
			{
				cmdText = _deleteEntryVolumeCommand;
				// Example: TargetFolder "E:\Backup\" gives the pattern "_:\Backup\", matching the
				// same folder under any first character; an empty TargetFolder makes Substring(1)
				// throw.
				targetLike = _likeSingleChar + targetSource.TargetFolder.Substring( 1 );
			}
			else
			{
				cmdText = _deleteEntryPathCommand;
				// The path variant compares TargetFolder exactly and never adds this pattern.
				targetLike = "";
			}

			IDbCommand cmd = CreateCommand( cmdText );
			cmd.Parameters.Add( CreateParameter( "@DatePrefix", targetSource.DatePrefix ) );
			cmd.Parameters.Add( CreateParameter( "@SourceFolder", targetSource.SourceFolder ) );
			cmd.Parameters.Add( CreateParameter( "@SourceName", targetSource.SourceName ) );
			cmd.Parameters.Add( CreateParameter( "@SourcePath", fileDirectory.Path ) );
			cmd.Parameters.Add( CreateParameter( "@Name", fileDirectory.Name ) );

			// These trailing parameters fill the last placeholders of whichever command text was
			// chosen.
			if( targetSource.VolumeIdentification )
			{
				cmd.Parameters.Add( CreateParameter( "@TargetVolumeName", targetSource.VolumeName ) );
				cmd.Parameters.Add( CreateParameter( "@TargetLike", targetLike ) );
			}
			else
			{
				cmd.Parameters.Add( CreateParameter( "@TargetFolder", targetSource.TargetFolder ) );
			}
			
			OpenAndExecuteNonQuery( cmd );
		}
		/// <summary>
		/// Base texts use named @ placeholders; the volume form matches the volume name plus the
		/// folder pattern instead of the exact folder.
		/// </summary>
		protected virtual string BuildDeleteEntryVolumeCommand()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append( "DELETE FROM [" );
			sb.Append( _config.Table );
			sb.Append( "] WHERE " );
			sb.Append( "DatePrefix=@DatePrefix AND " );
			sb.Append( "SourceFolder=@SourceFolder AND " );
			sb.Append( "SourceName=@SourceName AND " );
			sb.Append( "SourcePath=@SourcePath AND " );
			sb.Append( "Name=@Name AND " );

			sb.Append( "TargetVolumeName=@TargetVolumeName AND " );
			// RTRIM strips trailing spaces from the stored folder before LIKE compares it with the
			// pattern.
			sb.Append( "RTRIM(TargetFolder) LIKE @TargetLike" );
			
			return sb.ToString();
		}
		protected virtual string BuildDeleteEntryPathCommand()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append( "DELETE FROM [" );
			sb.Append( _config.Table );
			sb.Append( "] WHERE " );
			sb.Append( "DatePrefix=@DatePrefix AND " );
			sb.Append( "SourceFolder=@SourceFolder AND " );
			sb.Append( "SourceName=@SourceName AND " );
			sb.Append( "SourcePath=@SourcePath AND " );
			sb.Append( "Name=@Name AND " );

			sb.Append( "TargetFolder=@TargetFolder" );
			
			return sb.ToString();
		}
		#endregion
		#region Delete Log Entries
		#region By Volume
		/// <summary>
		/// Removes every row for one date prefix on one volume whose folder matches targetFolder,
		/// ignoring its first character; all three arguments must be non-null and targetFolder
		/// non-empty.
		/// </summary>
		public void DeleteLogsByVolume(string volumeName, string targetFolder, string datePrefix)
		{
			// validation
			if( volumeName == null )
				throw new ArgumentNullException( "volumeName" );
			if( targetFolder == null )
				throw new ArgumentNullException( "targetFolder" );
			if( datePrefix == null )
				throw new ArgumentNullException( "datePrefix" );

			string targetLike = _likeSingleChar + targetFolder.Substring( 1 );

			IDbCommand cmd = CreateCommand( _deleteLogsByVolumeCommand );
			cmd.Parameters.Add( CreateParameter( "@DatePrefix", datePrefix ) );
			cmd.Parameters.Add( CreateParameter( "@TargetVolumeName", volumeName ) );
			cmd.Parameters.Add( CreateParameter( "@TargetLike", targetLike ) );

			OpenAndExecuteNonQuery( cmd );
		}
		protected virtual string BuildDeleteLogsByVolumeCommand()
		{
			return 	"DELETE FROM [" + _config.Table + "] WHERE " +
				"DatePrefix=@DatePrefix AND " +
				"TargetVolumeName=@TargetVolumeName AND " +
				"RTRIM(TargetFolder) LIKE @TargetLike";
		}
		#endregion
		#region By Path
		/// <summary>
		/// Unlike the volume form, the arguments go to the command unchecked, and rows must match
		/// the date prefix and the folder exactly.
		/// </summary>
		public void DeleteLogsByPath(string targetFolder, string datePrefix)
		{
			IDbCommand cmd = CreateCommand( _deleteLogsByPathCommand );
			cmd.Parameters.Add( CreateParameter( "@DatePrefix", datePrefix ) );
			cmd.Parameters.Add( CreateParameter( "@TargetFolder", targetFolder ) );

			OpenAndExecuteNonQuery( cmd );
		}
		protected virtual string BuildDeleteLogsByPathCommand()
		{
			return 	"DELETE FROM [" + _config.Table + "] WHERE " +
				"DatePrefix=@DatePrefix AND " +
				"TargetFolder=@TargetFolder";
		}
		#endregion
		#region By Source and Volume
		/// <summary>
		/// Same as DeleteLogsByVolume but further restricted to rows of one source name.
		/// </summary>
		public void DeleteLogsBySourceAndVolume(string sourceName, 
			string volumeName, string targetFolder, string datePrefix)
		{
			// validation
			if( volumeName == null )
				throw new ArgumentNullException( "volumeName" );
			if( sourceName == null )
				throw new ArgumentNullException( "sourceName" );
			if( targetFolder == null )
				throw new ArgumentNullException( "targetFolder" );
			if( datePrefix == null )
				throw new ArgumentNullException( "datePrefix" );

			string targetLike = _likeSingleChar + targetFolder.Substring( 1 );

			IDbCommand cmd = CreateCommand( _deleteLogsBySourceAndVolumeCommand );
			cmd.Parameters.Add( CreateParameter( "@DatePrefix", datePrefix ) );
			cmd.Parameters.Add( CreateParameter( "@SourceName", sourceName ) );
			cmd.Parameters.Add( CreateParameter( "@TargetVolumeName", volumeName ) );
			cmd.Parameters.Add( CreateParameter( "@TargetLike", targetLike ) );

			OpenAndExecuteNonQuery( cmd );
		}
		protected virtual string BuildDeleteLogsBySourceAndVolumeCommand()
		{
			return 	"DELETE FROM [" + _config.Table + "] WHERE " +
				"DatePrefix=@DatePrefix AND " +
				"SourceName=@SourceName AND " +
				"TargetVolumeName=@TargetVolumeName AND " +
				"RTRIM(TargetFolder) LIKE @TargetLike";
		}
		#endregion
		#region By Source and Path
		/// <summary>
		/// Path form of the source-restricted delete: the folder must match exactly, and the
		/// arguments go to the command unchecked.
		/// </summary>
		public void DeleteLogsBySourceAndPath(string sourceName, 
			string targetFolder, string datePrefix)
		{
			IDbCommand cmd = CreateCommand( _deleteLogsBySourceAndPathCommand );
			cmd.Parameters.Add( CreateParameter( "@DatePrefix", datePrefix ) );
			cmd.Parameters.Add( CreateParameter( "@SourceName", sourceName ) );
			cmd.Parameters.Add( CreateParameter( "@TargetFolder", targetFolder ) );

			OpenAndExecuteNonQuery( cmd );
		}
		protected virtual string BuildDeleteLogsBySourceAndPathCommand()
		{
			return 	"DELETE FROM [" + _config.Table + "] WHERE " +
				"DatePrefix=@DatePrefix AND " +
				"SourceName=@SourceName AND " +
				"TargetFolder=@TargetFolder";
		}
		#endregion
		#endregion
		#region InsertStringBuilder
		/// <summary>
		/// Called from InitCommandStrings; JetDataAccess returns a builder with ? placeholders and
		/// bracketed columns.
		/// </summary>
		protected virtual InsertStringBuilder GetInsertStringBuilder()
		{
			return new InsertStringBuilder();
		}
		#endregion
		#region OpenAndExecuteNonQuery
		/// <summary>
		/// Reopens only a Closed connection; OpenConnection must have run first, because a null
		/// connection fails on the State check.
		/// </summary>
		private void OpenAndExecuteNonQuery(IDbCommand cmd)
		{
			if( _connection.State == ConnectionState.Closed )
				_connection.Open();
			ExecuteNonQuery( cmd );
		}
		#endregion
		#region IDbCommand and IDbDataParameter
		/// <summary>
		/// Provider contract: build a command on Connection, build a named parameter, and execute a
		/// command that returns no result set.
		/// </summary>
		protected abstract IDbCommand CreateCommand(string cmdText);
		protected abstract IDbDataParameter CreateParameter(string name, object value);
		protected abstract void ExecuteNonQuery( IDbCommand cmd );
		#endregion
		#region Dispose
		/// <summary>
		/// Closes the connection only when called from Dispose; the finalizer path passes false and
		/// leaves managed objects alone.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				CloseConnection();
			}
		}
		public void Dispose()
		{
			Dispose( true );
			// Suppressing finalization is valid because Dispose(true) has already closed the
			// connection.
			GC.SuppressFinalize( this );
		}
		#endregion
		#region Internal Fields and Properties
		#region LikeSingleChar
		/// <summary>
		/// Read each time a pattern is built, so a subclass change applies to the next volume
		/// delete.
		/// </summary>
		protected string LikeSingleChar
		{
			get { return _likeSingleChar; }
			set { _likeSingleChar = value;}
		}
		#endregion
		#region _insertCommand
		/// <summary>
		/// Cached command texts, null until Config is first assigned.
		/// </summary>
		private string _insertCommand;
		#endregion
		#region _deleteEntryVolumeCommand
		private string _deleteEntryVolumeCommand;
		#endregion
		#region _deleteEntryPathCommand
		private string _deleteEntryPathCommand;
		#endregion
		#region _deleteLogsByVolumeCommand
		private string _deleteLogsByVolumeCommand;
		#endregion
		#region _deleteLogByPathCommand
		private string _deleteLogsByPathCommand;
		#endregion
		#region _deleteLogsBySourceAndVolumeCommand
		private string _deleteLogsBySourceAndVolumeCommand;
		#endregion
		#region _deleteLogsBySourceAndPathCommand
		private string _deleteLogsBySourceAndPathCommand;
		#endregion
		#endregion
		#endregion
	}
}
