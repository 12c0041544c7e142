/*
 * Carries one file or directory row for the backup log: location, seven attribute flags, three
 * timestamps and a length. Path and Name are stored in full but cut to 260 and 240 characters on
 * every read, so the database receives bounded strings.
 */
using System;

namespace GaldaVia.DalreNo.Backup.Data
{
	public class FileDirectoryEntity
	{
		/// <summary>
		/// With initialize false, the strings stay null and the times stay DateTime.MinValue until
		/// set; true gives today's date for all times, zero length and empty strings.
		/// </summary>
		public FileDirectoryEntity(bool initialize)
		{
			if( initialize )
				Initialize();
		}

		private void Initialize()
		{
			_creationTime = DateTime.Today;
			_lastAccessTime = DateTime.Today;
			_lastWriteTime = DateTime.Today;
			_length = 0;
			_name = "";
			_path = "";
		}
		
		private string _path;
		private string _name;
		private bool	_archive;
		private bool	_compressed;
		private bool	_directory;
		private bool	_encrypted;
		private bool	_hidden;
		private bool	_readOnly;
		private bool	_system;
		private DateTime _creationTime;
		private DateTime _lastAccessTime;
		private DateTime _lastWriteTime;
		private long   _length;

		public string Path
		{
			// Truncation happens in the getter, so reading back a 300-character path yields its
			// first 260 characters while the field keeps all 300.
			get { return DataString.Left( _path, 260 ); }
			set { _path = value; }
		}
		public string Name
		{
			get { return DataString.Left( _name, 240 ); }
			set { _name = value; }
		}
		public bool Archive
		{
			get { return _archive; }
			set { _archive = value; }
		}
		public bool Compressed
		{
			get { return _compressed; }
			set { _compressed = value; }
		}
		public bool Directory
		{
			get { return _directory; }
			set { _directory = value; }
		}
		public bool Encrypted
		{
			get { return _encrypted; }
			set { _encrypted = value; }
		}
		public bool Hidden
		{
			get { return _hidden; }
			set { _hidden = value; }
		}
		public bool ReadOnly
		{
			get { return _readOnly; }
			set { _readOnly = value; }
		}
		public bool System
		{
			get { return _system; }
			set { _system = value; }
		}
		public DateTime CreationTime
		{
			get { return _creationTime; }
			set { _creationTime = value; }
		}
		public DateTime LastAccessTime
		{
			get { return _lastAccessTime; }
			set { _lastAccessTime = value; }
		}
		public DateTime LastWriteTime
		{
			get { return _lastWriteTime; }
			set { _lastWriteTime = value; }
		}
		public long Length
		{
			get { return _length; }
			set { _length = value; }
		}
	}
}
