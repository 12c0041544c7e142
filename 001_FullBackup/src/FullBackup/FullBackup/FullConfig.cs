/*
 * Reads the FullBackup options from the configuration XML: after the base parse, the
 * ExistingDateFolder element's DeleteBySource and ReuseSwitchTarget attributes become read-only
 * flags.
 */
using System.Xml;
using GaldaVia.DalreNo.Backup;

namespace GaldaVia.FullBackup
{
	/// <summary>
	/// Represents configuration for FullBackup.
	/// </summary>
	public class FullConfig : ConfigBase
	{
		private bool _deleteExistingDateFolderBySource;
		private bool _reuseSwitchTarget;

		public bool DeleteExistingDateFolderBySource
		{
			get { return _deleteExistingDateFolderBySource; }
		}

		public bool ReuseSwitchTarget
		{
			get { return _reuseSwitchTarget; }
		}

		protected override void Parse(XmlNode configNode)
		{
			base.Parse(configNode);
			ParseExistingDateFolder(configNode);
		}

		private void ParseExistingDateFolder(XmlNode configNode)
		{
			// A missing element or attribute makes a null dereference here, which the catch
			// reports as an invalid ExistingDateFolder section.
			try
			{
				XmlNode edfNode = configNode.SelectSingleNode("ExistingDateFolder");
				string yesNo = edfNode.Attributes["DeleteBySource"].Value;
				// Only the exact, case-sensitive value "yes" gives true; "Yes" or "true" give
				// false.
				_deleteExistingDateFolderBySource = yesNo == "yes";
				yesNo = edfNode.Attributes["ReuseSwitchTarget"].Value;
				_reuseSwitchTarget = yesNo == "yes";
			}
			catch
			{
				throw new ConfigFileException(LocalizationStrings.GetFormat("Config.SectionNotValid", "ExistingDateFolder"));
			}
		}
	}
}
