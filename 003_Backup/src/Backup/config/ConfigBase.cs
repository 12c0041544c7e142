using System;
using System.Globalization;
using System.IO;
using System.Xml;
using GaldaVia.DalreNo.Backup.Notification;
using GaldaVia.DalreNo.Backup.SourceTarget;
using GaldaVia.DalreNo.Backup.Data;
using GaldaVia.DalreNo.Backup.IO;

namespace GaldaVia.DalreNo.Backup
{
	/// <summary>Base class for the configuration parse</summary>
	public class ConfigBase
	{
		/// <summary>The Space which must be freed for a target is not defined</summary>
		private const int freeGBDefault = 1;

		/// <summary>
		/// Defaults are kept when an optional setting is absent: ArchiveBit Ignore, Priority and
		/// Sleep.
		/// </summary>
		private bool _resetArchiveBit      = false;
		private bool _ignoreArchiveBit     = false;
		private bool _copySecurity         = true;
		private BackupPriority _priority   = BackupPriority.Normal;
		private int _sleep                 = 0;
		
		private string _logFilesPath;
		private EmailSettings _email;
		private SwitchTarget _primarySwitchTarget;
		private SwitchTarget[] _secondarySwitchTargets;
		private Source[] _sources;

		private int _hoursOffset;
		private DataConfig _dataConfig;

		/// <summary>Should the archive bit be unset on backup?</summary>
		public bool ResetArchiveBit
		{
			get { return _resetArchiveBit; }
		}

		/// <summary>Perform a full backup, ignoring archive bit</summary>
		public bool IgnoreArchiveBit
		{
			get { return _ignoreArchiveBit; }
		}

		/// <summary>A SwitchTarget with the mainly used target devices</summary>
		public SwitchTarget PrimarySwitchTarget
		{
			get { return _primarySwitchTarget; }
		}

		/// <summary>Email configuration</summary>
		public EmailSettings Email
		{
			get { return _email; }
		}

		/// <summary>Directory for file logging</summary>
		public string LogFilesPath
		{
			get { return _logFilesPath; }
		}

		/// <summary>
		/// Used to determine the backup date
		/// </summary>
		/// <remarks>
		/// If this value is not zero, the time of the backup operation is
		/// this hours in the past.
		/// 
		/// With this you can closely determine at which time the new day starts.
		/// </remarks>
		public int HoursOffset
		{
			get { return _hoursOffset; }
		}

		/// <summary>
		/// Should directory security copied
		/// </summary>
		public bool CopySecurity
		{
			get { return _copySecurity; }
		}

		/// <summary>
		/// Database configuration
		/// </summary>
		public DataConfig DataConfig
		{
			get { return _dataConfig; }
		}

		/// <summary>
		/// Priority
		/// </summary>
		public BackupPriority Priority
		{
			get { return _priority; }
		}

		/// <summary>
		/// Miliseconds to sleep after copy
		/// </summary>
		public int Sleep
		{
			get { return _sleep; }
		}

		/// <summary>Current source directories for the backup operation</summary>
		public Source[] GetSources()
		{
			return _sources;
		}

		/// <summary>
		/// Any alternative target devices
		/// </summary>
		public SwitchTarget[] GetSecondarySwitchTargets()
		{
			return _secondarySwitchTargets;
		}

		/// <summary>
		/// Reads XML configuration file
		/// </summary>
		/// <param name="configFile">File Path</param>
		public void ReadConfig(string configFile)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(configFile);

			XmlNode node     = xml.SelectSingleNode("/Configuration");
			
			this.Parse(node);
		}

		/// <summary>Parse the configuration</summary>
		protected virtual void Parse(XmlNode configNode)
		{
			// Sections are read in this order, and the first failure stops parsing, so only that
			// section's error is reported. SmtpMail, DatabaseLogging, Priority and Sleep are
			// optional. The other sections are required, and a missing one surfaces as
			// SectionNotValid.
			this.ParseEmail(configNode);
			this.ParseTargets(configNode);
			this.ParseSources(configNode);
			this.ParseLogFiles(configNode);
			this.ParseHourOffset(configNode);
			this.ParseSecurity(configNode);
			this.ParseDatabaseLogging(configNode);
			this.ParseArchiveBit(configNode);
			this.ParsePriority(configNode);
			this.ParseSleep(configNode);
		}

		#region Parse

		/// <summary>
		/// Configures the destination email settings
		/// </summary>
		private void ParseEmail(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("SmtpMail");
				if(node != null)
				{
					this._email           = new EmailSettings();
					this._email.Server = node.SelectSingleNode("Server").Attributes["Name"].Value;
					this._email.To     = node.SelectSingleNode("To").Attributes["Name"].Value;
					this._email.From   = node.SelectSingleNode("From").Attributes["Name"].Value;
				}
			}
			catch
			{
				// Any missing child element or Name attribute ends here, so the whole section is
				// reported rather than the missing item.
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "SmtpMail"));
			}
		}

		/// <summary>
		/// Configures Log Files
		/// </summary>
		private void ParseLogFiles(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("LogFiles");
				string path = GetPath(node);

				if(Directory.Exists(path) == false)
				{
					throw new ConfigFileException(LocalizationStrings.GetFormat("Config.LogFilePathNotFound", path));
				}

				this._logFilesPath = path;
			}
			catch(ConfigFileException)
			{
				throw;
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "LogFiles"));
			}
		}

		/// <summary>
		/// Configures Targets
		/// </summary>
		private void ParseTargets(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("Targets");
				XmlNodeList nodes = node.SelectNodes("Target");

				if(nodes.Count < 1)
				{
					throw new ConfigFileException(LocalizationStrings.GetFormat("Config.NodeNeeded", "Target"));
				}

				// The first Target is primary, and the rest become secondary in document order.
				// With three Target nodes the secondary array has two entries; with one it is
				// empty.
				XmlNode primaryTarget = nodes[0];
				this._primarySwitchTarget = GetSwitchTarget(primaryTarget);

				this._secondarySwitchTargets = new SwitchTarget[nodes.Count-1];
				for(int i=1; i<nodes.Count; i++)
				{
					this._secondarySwitchTargets[i-1] = GetSwitchTarget(nodes[i]);
				}
			}
			catch(PathErrorException)
			{
				throw;
			}
			catch(ConfigFileException)
			{
				throw;
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "Targets"));
			}
		}

		/// <summary>
		/// Build a swtchtarget from target nodes
		/// </summary>
		private static SwitchTarget GetSwitchTarget(XmlNode targetNode)
		{
			SwitchTarget swt = new SwitchTarget();

			// A Path attribute makes the node a single target, and any Switch children are
			// ignored. Otherwise each Switch child adds one target.
			if(targetNode.Attributes["Path"] == null)
			{
				XmlNodeList switchNodes = targetNode.SelectNodes("Switch");

				foreach(XmlNode target in switchNodes)
				{
					swt.AddTarget(GetTarget(target));
				}
			}
			else
			{
				swt.AddTarget(GetTarget(targetNode));
			}

			// A Target with neither a Path attribute nor Switch children is rejected.
			if(swt.Count == 0)
			{
				throw new ConfigFileException(LocalizationStrings.Get("Config.TargetSwitchError"));
			}

			return swt;
		}

		/// <summary>
		/// Get a target from a target node
		/// </summary>
		private static Target GetTarget(XmlNode targetNode)
		{
			bool volumeIdentification;
			string path = GetPath(targetNode, out volumeIdentification);
			int freeGB = GetFreeGB(targetNode);

			return new Target(path, freeGB, volumeIdentification);
		}

		/// <summary>Get free GB from a node</summary>
		private static int GetFreeGB(XmlNode node)
		{
			XmlAttribute attrGB = node.Attributes["FreeGB"];

			if(attrGB == null)
			{
				return freeGBDefault;
			}

			// Parsed with invariant culture. A non-integer such as 1.5 throws, and ParseTargets
			// reports it as an invalid Targets section.
			return int.Parse(attrGB.Value, CultureInfo.InvariantCulture);
		}

		/// <summary>Extract a path from a node</summary>
		/// <param name="pathNode">XML node</param>
		/// <returns>Path</returns>
		private static string GetPath(XmlNode pathNode)
		{
			bool volumeIdentification;
			return GetPath(pathNode, out volumeIdentification);
		}

		/// <summary>
		/// Extract a path from a node
		/// </summary>
		/// <param name="pathNode">XML node</param>
		/// <param name="volumeIdentification">True if the path is spedified by the volume name</param>
		/// <returns>Path</returns>
		private static string GetPath(XmlNode pathNode, out bool volumeIdentification)
		{
			// The accepted form is VolumePrefix[name]rest. For VolumePrefix[BACKUP]\Daily the
			// volume name is BACKUP and the rest is \Daily, which is appended to the value
			// returned for that volume name.
			string volumePrefix = "VolumePrefix[";
			XmlAttribute attrPath     = pathNode.Attributes["Path"];

			// A missing Path attribute leaves an empty string rather than null, so the prefix test
			// below does not fail on it.
			string path = "";
			if(attrPath != null)
			{
				path = attrPath.Value;
			}

			if(path.StartsWith(volumePrefix))
			{
				string volumeName = "";

				try
				{
					path = path.Substring(volumePrefix.Length);
					// Without a closing bracket IndexOf gives -1 and Substring throws, which
					// becomes VolumePrefixParseError.
					int endPos = path.IndexOf("]");

					volumeName = path.Substring(0, endPos);
					
					path = path.Substring(endPos + 1);

				}
				catch
				{
					throw new ConfigFileException(LocalizationStrings.Get("Config.VolumePrefixParseError"));
				}

				path = FindVolume.FindDriveByVolumePrefix(volumeName) + path;
				volumeIdentification = true;
			}
			else
			{
				volumeIdentification = false;
			}

			path = FileIO.AddBackslash(path);

			// Reported as PathErrorException, which ParseTargets and ParseSources rethrow
			// unchanged so the missing path stays in the message.
			if(Directory.Exists(path) == false)
			{
				throw new PathErrorException(LocalizationStrings.GetFormat("Exception.PathNotFound", path));
			}

			return path;
		}

		/// <summary>
		/// Configures Sources
		/// </summary>
		private void ParseSources(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("Sources");
				XmlNodeList nodes = node.SelectNodes("Source");
				
				if(nodes.Count < 1)
				{
					throw new ConfigFileException(LocalizationStrings.GetFormat("Config.NodeNeeded", "Source"));
				}

				this._sources = new Source[nodes.Count];

				for(int i=0; i<nodes.Count; i++)
				{
					XmlNode source = nodes[i];
					string path    = GetPath(source);
					// A missing Name attribute throws here and is reported as an invalid Sources
					// section; an empty one gets its own message.
					string name    = source.Attributes["Name"].Value;

					if(name.Length      == 0)
					{
						throw new ConfigFileException(LocalizationStrings.GetFormat("Config.AttributeNotEmpty", "Source", "Name"));
					}

					this._sources[i] = new Source(path, name);
				}
			}
			catch(PathErrorException)
			{
				throw;
			}
			catch(ConfigFileException)
			{
				throw;
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "Sources"));
			}
		}

		/// <summary>
		/// Configures hour offset
		/// </summary>
		private void ParseHourOffset(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("DayOffset");

				string hours = node.Attributes["Hours"].Value;
				// DayOffset and its Hours attribute are required, and the value is an
				// invariant-culture integer.
				this._hoursOffset = int.Parse(hours, CultureInfo.InvariantCulture);
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "DayOffset"));
			}
		}

		/// <summary>
		/// Configures archive bit
		/// </summary>
		private void ParseArchiveBit(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("ArchiveBit");

				string reset   = node.Attributes["Reset"].Value;
				// Only the exact lowercase "yes" turns this on; "Yes" or "true" count as false.
				this._resetArchiveBit = (reset == "yes");

				XmlAttribute attr  = node.Attributes["Ignore"];
				if(attr != null)
				{
					string ignore = attr.Value;
					// Ignore is optional; when it is absent the default false is kept.
					this._ignoreArchiveBit = (ignore == "yes");
				}
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "ArchiveBit"));
			}
		}

		/// <summary>
		/// Configures security copy
		/// </summary>
		private void ParseSecurity(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("Security");

				string copy   = node.Attributes["Copy"].Value;
				this._copySecurity = (copy == "yes");
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "Security"));
			}
		}

		/// <summary>
		/// Configures database logging
		/// </summary>
		private void ParseDatabaseLogging(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("DatabaseLogging");
				if(node != null)
				{
					DataConfig dataConfig = new DataConfig();

					XmlNode type       = node.SelectSingleNode("Type");
					// Enum.Parse is case-sensitive here, so the name must match a DataAccessType
					// member exactly. A numeric string is also accepted.
					dataConfig.Type = (DataAccessType) Enum.Parse(typeof(DataAccessType), type.Attributes["Name"].Value);

					type       = node.SelectSingleNode("Connection");
					dataConfig.Connection = type.Attributes["Name"].Value;

					type       = node.SelectSingleNode("Table");
					dataConfig.Table = type.Attributes["Name"].Value;

					// Assigned only after Type, Connection and Table are all read, so a failure
					// never leaves a partly filled DataConfig.
					this._dataConfig = dataConfig;
				}
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "DatabaseLogging"));
			}
		}

		/// <summary>
		/// Configures priority
		/// </summary>
		private void ParsePriority(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("Priority");
				if(node != null)
				{
					string value = node.Attributes["Value"].Value;
					// The value must match a BackupPriority name exactly (Normal, Low, Lowest),
					// and case matters.
					this._priority = (BackupPriority) Enum.Parse(typeof(BackupPriority), value);
				}
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "Priority"));
			}
		}

		/// <summary>
		/// Configures sleep
		/// </summary>
		private void ParseSleep(XmlNode configNode)
		{
			try
			{
				XmlNode node = configNode.SelectSingleNode("Sleep");
				if(node != null)
				{
					string value = node.Attributes["Milliseconds"].Value;
					this._sleep = int.Parse(value, CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "Sleep"));
			}
		}

		#endregion
	}

	/// <summary>
	/// Type of thread priority
	/// </summary>
	public enum BackupPriority
	{
		/// <summary>
		/// Backup has the normal priority
		/// </summary>
		Normal,

		/// <summary>
		/// Backup has low priority
		/// </summary>
		Low,

		/// <summary>
		/// Backup has lowest priority
		/// </summary>
		Lowest
	}
}
