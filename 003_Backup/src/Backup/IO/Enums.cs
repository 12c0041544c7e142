using System.IO;
using System.Management;

namespace GaldaVia.DalreNo.Backup.Iteration
{
	/// <summary>Determin next iteration</summary>
	public enum FileIterationResult
	{
		/// <summary>Call this function for a directory</summary>
		Directory,

		/// <summary>Call this function for a file</summary>
		File,

		/// <summary>Finished</summary>
		Last
	}

	/// <summary>Determin next iteration</summary>
	public enum SafeFileIterationResult
	{
		/// <summary>The path is a directory</summary>
		Directory,

		/// <summary>The path is a file</summary>
		File,

		/// <summary>Last iteration</summary>
		Last,

		/// <summary>Skip</summary>
		Skip
	}
}
