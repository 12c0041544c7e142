namespace GaldaVia.DalreNo.Backup.SourceTarget
{
	/// <summary>
	/// A source folder of the backup.
	/// </summary>
	public class Source
	{
		private string _path;
		private string _name;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="path">The folder to back up, stored as full path</param>
		/// <param name="name">The name of its folder in the date folder of the target</param>
		public Source(string path, string name)
		{
			// the full path as the file system writes it, which the iterator
			// compares with the full names of the files
			_path = System.IO.Path.GetFullPath(path);
			_name = name;
		}

		/// <summary>The folder to back up</summary>
		public string Path
		{
			get { return _path; }
		}

		/// <summary>The name of the source's folder in the date folder of the target</summary>
		public string Name
		{
			get { return _name; }
		}
	}
}
