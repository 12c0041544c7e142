using System.Security;
using System.Runtime.InteropServices;

namespace GaldaVia.DalreNo.Backup
{
	/// <summary>
	/// Win32 DiskPolicies
	/// </summary>
	[SuppressUnmanagedCodeSecurityAttribute()]
	internal class SafeNativeMethods
	{
		/// <summary>
		/// Holds only the static GetDiskFreeSpaceEx import, and the private constructor prevents
		/// instances. That function returns nonzero on success, and its out values are meaningful
		/// only then.
		/// </summary>
		private SafeNativeMethods()
		{
		}

		/// <summary>
		/// Retrieves information about the amount of space available on a disk volume,
		/// which is the total amount of space, the total amount of free space, and the
		/// total amount of free space available to the user associated with the calling
		/// thread.
		/// </summary>
		/// <param name="lpDirectoryName">The directory must exist.</param>
		/// <param name="lpFreeBytesAvailable">The total number of free bytes on the disk that are available to the user associated with the calling thread</param>
		/// <param name="lpTotalNumberOfBytes">The total number of bytes on the disk</param>
		/// <param name="lpTotalNumberOfFreeBytes">The total number of free bytes on the disk</param>
		[DllImport("kernel32", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int GetDiskFreeSpaceEx(
			string lpDirectoryName, 
			out ulong lpFreeBytesAvailable, 
			out ulong lpTotalNumberOfBytes, 
			out ulong lpTotalNumberOfFreeBytes);
	}
}
