using System;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Data class that holds target source information.
	/// </summary>
	public class TargetSourceEntity 
	{
	
		/// <summary>
		/// Only TargetFolder, SourceFolder, SourceName and VolumeName are limited, and only on
		/// read; DatePrefix, Date and VolumeIdentification are passed through unchanged.
		/// </summary>
		private string _targetFolder;
		private string _datePrefix;
		private DateTime _date;
		private string _sourceFolder;
		private string _sourceName;
		private string _volumeName;
		private bool _volumeIdentification;

		/// <summary>
		/// The target folder for this source.
		/// </summary>
		/// <value>String max 100</value>
        public string TargetFolder
		{
			get { 
                // The setter keeps the full value; DataString.Left applies the 100-character limit
                // each time the value is read.
                return DataString.Left(_targetFolder, 100); 
            }
			set { 
                _targetFolder = value; 
            }
		}

		/// <summary>
		/// The date prefix used when reference a date directory
		/// </summary>
		/// <value>DatePrefix</value>
		public string DatePrefix
		{
			get { 
                return _datePrefix; 
            }
			set { 
                _datePrefix = value; 
            }
		}

		/// <summary>
		/// The date for filled in for this object.
		/// </summary>
		/// <value>DateTime</value>
		public DateTime Date
		{
			get { 
                return _date; 
            }
			set { 
                _date = value; 
            }
		}

		/// <summary>
		/// The source folder for the volume root.
		/// </summary>
		/// <value>The source folder including volume letter</value>
		public string SourceFolder
		{
			get { 
                // The limit here is 200 characters, which the summary above does not state.
                return DataString.Left(_sourceFolder, 200); 
            }
			set { 
                _sourceFolder = value; 
            }
		}

		/// <summary>
		/// The name for the source (documents, guests, etc.)
		/// </summary>
		/// <value>String max 50</value>
        public string SourceName
		{
			get { 
                return DataString.Left(_sourceName, 50); 
            }
			set { 
                _sourceName = value; 
            }
		}

		/// <summary>
		/// The prefix of the volumne name for the backup harddisk.
		/// </summary>
		/// <value>String max 50</value>
        public string VolumeName
		{
			get { 
                // Same read-time limit of 50 characters as SourceName.
                return DataString.Left(_volumeName, 50); 
            }
			set { 
                _volumeName = value; 
            }
		}

		/// <summary>
		/// If true the entire disk is backup
		/// </summary>
		/// <value>bool</value>
		public bool VolumeIdentification
		{
			get { 
                return _volumeIdentification; 
            }
			set { 
                _volumeIdentification = value; 
            }
		}

	}
}
