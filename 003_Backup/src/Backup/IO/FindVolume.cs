using System;
using System.Globalization;
using System.Management;

namespace GaldaVia.DalreNo.Backup.IO
{
	/// <summary>
	/// Class for disk search for volumes.
	/// </summary>
	/// <remarks>
	/// This class serves as a wrapper for the find methods.
	/// </remarks>
	public sealed class FindVolume
	{
		/// <summary>
		/// Private contructor.
		/// </summary>
		private FindVolume()
		{
		}

		/// <summary>
		/// Find drive letter for given volume prefix
		/// </summary>
		/// <param name="prefix">
		/// Volume prefix to find
		/// </param>
		/// <returns>
		/// Drive letter.
		/// </returns>
		/// <exception cref="PathErrorException">
		/// If no match or if more than one disk match prefix.
		/// </exception>
		/// <exception cref="ArgumentNullException">if <c>prefix</c> is null</exception>
		public static string FindDriveByVolumePrefix (string prefix)
		{
			if (prefix == null)
			{
				throw new ArgumentNullException("prefix");
			}
			int count = 0;
			string drive = "";
			string vol;
			// Setup for WMI
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "SELECT * From Win32_LogicalDisk WHERE DriveType=3"))
            using (ManagementObjectCollection objects = searcher.Get())
            foreach (ManagementObject objDisk in objects)
			using (objDisk)
			{
				vol = (string) objDisk["VolumeName"];
				// Disks without a label are skipped. StartsWith is case-sensitive.
				if (vol != null && vol.StartsWith(prefix))
				{
					count++;
					// This keeps only the last match; it is returned only when the count is
					// exactly one.
					drive = (string) objDisk["Name"];
				}
			}

			if (count == 0)
			{
				throw new PathErrorException(LocalizationStrings.GetFormat("Exception.VolumeNameNotFound", prefix));
			}
			// The prefix must identify exactly one disk: a prefix of "Backup" with disks labelled
			// "Backup1" and "Backup2" fails here.
			if (count > 1)
			{
				throw new PathErrorException(LocalizationStrings.GetFormat("Exception.PrefixDuplicate", prefix));
			}
			return drive;
		}
		
		/// <summary>
		/// Find volume name for given path
		/// </summary>
		/// <param name="path">
		/// Path to find
		/// </param>
		/// <returns>
		/// Volume name.
		/// </returns>
		/// <exception cref="ArgumentNullException">if <c>path</c> is null</exception>
		public static string FindVolumeByPath(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
            // Setup for the search for root path in path
			string vol = "";
			string root = System.IO.Directory.GetDirectoryRoot(path);
			// This turns a root such as "c:\" into "C:" to match the WMI Name property.
			root = root.Replace("\\", "").ToUpper(CultureInfo.InvariantCulture);

			// Setup for WMI
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "SELECT * From Win32_LogicalDisk WHERE DriveType=3"))
			// Find the volume name for the root 
            using (ManagementObjectCollection objects = searcher.Get())
			foreach (ManagementObject objDisk in objects)
			using (objDisk)
			{
				if (string.Compare(root, (string) objDisk["Name"], true, CultureInfo.InvariantCulture) == 0)
				{
					vol = (string) objDisk["VolumeName"];
					break;
				}
			}
			// This is "" when no local fixed disk has the path's root, for example for a network
			// path.
			return vol;
		}

	}//class
}
