namespace GaldaVia.DalreNo.Backup.SourceTarget
{
	/// <summary>
	/// A target folder of the backup, which receives the date folders.
	/// </summary>
	public class Target
	{
		private const long bytesPerGB = 1024L * 1024L * 1024L;

		private string _path;
		private long _freeBytes;
		private bool _volumeIdentification;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="path">The target folder</param>
		/// <param name="freeGB">The space in GB to keep free on the target</param>
		/// <param name="volumeIdentification">True if the path is specified by the volume name</param>
		public Target(string path, int freeGB, bool volumeIdentification)
		{
			_path = path;
			_freeBytes = freeGB * bytesPerGB;
			_volumeIdentification = volumeIdentification;
		}

		/// <summary>The target folder</summary>
		public string Path
		{
			get { return _path; }
		}

		/// <summary>The space in bytes to keep free on the target</summary>
		public long FreeBytes
		{
			get { return _freeBytes; }
		}

		/// <summary>True if the path is specified by the volume name</summary>
		public bool VolumeIdentification
		{
			get { return _volumeIdentification; }
		}
	}
}
