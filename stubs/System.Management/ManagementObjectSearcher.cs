// Stand-in for the WMI classes of System.Management that IO/FindVolume calls,
// because Mono ships System.Management unimplemented. It answers the query
// "SELECT * From Win32_LogicalDisk WHERE DriveType=3" from the file systems
// mounted on this Linux machine (/proc/mounts): those backed by a device, and
// tmpfs. "Name" is the mount point, "VolumeName" the last folder name of the
// mount point (a labelled disk is mounted under its label; "/" has none).
using System.Collections;
using System.IO;

namespace System.Management
{
	/// <summary>
	/// Lists the local disks as WMI's Win32_LogicalDisk would.
	/// </summary>
	public class ManagementObjectSearcher : IDisposable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="query">The WMI query; the answer is always the Win32_LogicalDisk list</param>
		public ManagementObjectSearcher(string query)
		{
		}

		/// <summary>
		/// Run the query against the mounted file systems.
		/// </summary>
		public ManagementObjectCollection Get()
		{
			// Any query gives this list, unlike System.Management, which runs the query given to
			// the constructor.
			ArrayList disks = new ArrayList();
			foreach (string line in File.ReadAllLines("/proc/mounts"))
			{
				// device mountpoint type options dump pass
				string[] fields = line.Split(' ');
				if (fields.Length < 3)
					continue;
				if (fields[0].StartsWith("/dev/") == false && fields[2] != "tmpfs")
					continue;

				// blanks and other special characters are written as octal escapes
				string mountPoint = fields[1].Replace("\\040", " ");
				string volumeName = mountPoint == "/" ? "" : Path.GetFileName(mountPoint);
				disks.Add(new ManagementObject(mountPoint, volumeName));
			}
			return new ManagementObjectCollection(disks);
		}

		/// <summary>
		/// Nothing to release: Get reads /proc/mounts and closes it.
		/// </summary>
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The disks a query found.
	/// </summary>
	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private ArrayList _objects;

		internal ManagementObjectCollection(ArrayList objects)
		{
			_objects = objects;
		}

		/// <summary>
		/// Enumerates the <see cref="ManagementObject"/>s.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _objects.GetEnumerator();
		}

		/// <summary>
		/// Nothing to release: the list holds no handle.
		/// </summary>
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// One disk with its properties "Name" and "VolumeName".
	/// </summary>
	public class ManagementObject : IDisposable
	{
		private string _name;
		private string _volumeName;

		internal ManagementObject(string name, string volumeName)
		{
			_name = name;
			_volumeName = volumeName;
		}

		/// <summary>
		/// Property value by name, null for an unknown property.
		/// </summary>
		public object this[string propertyName]
		{
			get
			{
				if (propertyName == "Name")
					return _name;
				if (propertyName == "VolumeName")
					return _volumeName;
				// An unknown property gives null here; System.Management throws a
				// ManagementException.
				return null;
			}
		}

		/// <summary>
		/// Nothing to release: the disk holds no handle.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
