using System;
using System.IO;
using GaldaVia.DalreNo.Backup.IO;
using GaldaVia.DalreNo.Backup.SourceTarget;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Writes and deletes backup log entries.
	/// </summary>
	public class DataLogManager
	{
		public DataLogManager()
		{
		}

		/// <summary>
		/// Initializes the DataLogManager.
		/// </summary>
		/// <param name="config">Data source and target information
		/// </param>
		public void Init(DataConfig config)
		{
			// Config is stored before InitDataAccess, which reads its type and opens the
			// connection. Any failure throws from Init.
			_config = config;
			InitDataAccess();
			// The backup type is the first character of the application domain name, by default
			// the executable's file name. An empty name throws.
			_backupType = AppDomain.CurrentDomain.FriendlyName.Substring( 0, 1 );
		}

		#region Properties
		private DataConfig _config;
		private TargetSourceEntity _currentTargetSourceEntity;
		private FileDirectoryEntity _fileDirectoryEntity;
		private DataAccessBase _dataAccess;
		private bool _secondaryTarget;
		private string _backupType;

		/// <summary>
		/// Set it true if target is secondary target or destination
		/// Set it false if target is primary target or source
		/// Default value is false
		/// </summary>
		public bool SecondaryTarget
		{
			get { return _secondaryTarget; }
			set { _secondaryTarget = value; }
		}
		/// <summary>
		/// Closes the connection.
		/// </summary>
		public void Close()
		{
			if( _dataAccess != null )
				_dataAccess.CloseConnection();
		}

		private void InitDataAccess()
		{
			DataAccessBase da = DataAccessFactory.GetDataAccess( _config.Type );
			
			if( da == null )
				throw new DataLoggingException( LocalizationStrings.GetFormat("Exception.DataAccessType", _config.Type) );

			_dataAccess = da;

			_dataAccess.Config = _config;
			_dataAccess.OpenConnection();
		}

		/// <summary>
		/// Gets or sets current source target entity.
		/// </summary>
		public TargetSourceEntity CurrentTargetSourceEntity
		{
			get { return _currentTargetSourceEntity; }
			set 
			{
				// Null is rejected because every save and delete dereferences this entity.
				if( value == null )
					throw new InvalidOperationException();
				_currentTargetSourceEntity = value; 
			}
		}
		/// <summary>
		/// Sets file system info
		/// </summary>
		/// <param name="info">Container info, can be file info or directory info</param>
		public void SetFileSystemInfo( System.IO.FileSystemInfo info )
		{
			// CurrentTargetSourceEntity must be set first.
			FileDirectoryEntity entity = InfoToEntity.Convert( info );
			// truncates extra main path characters
			int rootLength = _currentTargetSourceEntity.SourceFolder.Length;
			if( entity.Path.Length >= rootLength )
				entity.Path = entity.Path.Substring( rootLength );
			else
				entity.Path = "";
			
			_fileDirectoryEntity = entity;
		}
		#endregion
		#region Save Entries
		/// <summary>
		/// Saves an entry using CurrentTargetSourceEntity and
		/// an empty FileDirectoryEntity
		/// </summary>
		public void SaveEntry(string warning, string lastName)
		{
			// Replaces the stored file entity with a blank one (today's dates, empty names). Later
			// SaveEntry() and DeleteEntry calls also use it until SetFileSystemInfo runs again.
			_fileDirectoryEntity = new FileDirectoryEntity( true );
			_dataAccess.WriteEntry( _currentTargetSourceEntity, _fileDirectoryEntity, _secondaryTarget, _backupType, warning, lastName );
		}
		/// <summary>
		/// Saves an entry using CurrentTargetSourceEntity and
		/// FileDirectoryEntity
		/// </summary>
		public void SaveEntry(string warning)
		{
			// Needs SetFileSystemInfo or the two-argument overload first; a null file entity makes
			// WriteEntry throw.
			_dataAccess.WriteEntry( _currentTargetSourceEntity, _fileDirectoryEntity, _secondaryTarget, _backupType, warning, "" );
		}
		/// <summary>
		/// Saves an entry using CurrentTargetSourceEntity and
		/// FileDirectoryEntity
		/// </summary>
		public void SaveEntry()
		{
			_dataAccess.WriteEntry( _currentTargetSourceEntity, _fileDirectoryEntity, _secondaryTarget, _backupType, "", "" );
		}
		#endregion
		#region Delete Entries and Logs
		/// <summary>
		/// Deletes the entry based on the CurrentTargetSourceEntity and
		/// FileDirectoryEntity
		/// </summary>
		public void DeleteEntry()
		{
			_dataAccess.DeleteEntry( _currentTargetSourceEntity, _fileDirectoryEntity );
		}
		/// <summary>
		/// Deletes Logs by Date
		/// </summary>
		/// <param name="datePrefix">Date prefix, like yyMMdd</param>
		public void DeleteLogs( Target target, string datePrefix )
		{
			// validation
			if( target == null )
				throw new ArgumentNullException( "target" );
			if( datePrefix == null )
				throw new ArgumentNullException( "datePrefix" );
			
			// Volume identification looks up the current volume name for the path and matches any
			// drive letter.
			if( target.VolumeIdentification )
			{
				string volumeName = FindVolume.FindVolumeByPath( target.Path );
				_dataAccess.DeleteLogsByVolume( volumeName, target.Path, datePrefix );
			}
			else
				_dataAccess.DeleteLogsByPath( target.Path, datePrefix );
		}
		/// <summary>
		/// Deletes Logs by Date and by the Source
		/// </summary>
		/// <param name="datePrefix">Date prefix, like yyMMdd</param>
		public void DeleteLogs( Target target, Source source, string datePrefix )
		{
			// validation
			if( target == null )
				throw new ArgumentNullException( "target" );
			if( source == null )
				throw new ArgumentNullException( "source" );
			if( datePrefix == null )
				throw new ArgumentNullException( "datePrefix" );

			if( target.VolumeIdentification )
			{
				string volumeName = FindVolume.FindVolumeByPath( target.Path );
				_dataAccess.DeleteLogsBySourceAndVolume( source.Name, volumeName, target.Path, datePrefix );
			}
			else
				_dataAccess.DeleteLogsBySourceAndPath( source.Name, target.Path, datePrefix );
		}
		#endregion
	}
}
