namespace GaldaVia.DalreNo.Backup.IO
{
	/// <summary>
	/// DiskFreeSpace consist of two calls to extern library functions for 
	/// accessing disk free space informaction.
	/// </summary>
	public sealed class DiskFreeSpace
	{
		/// <summary>
		/// Private constructor.
		/// </summary>
		private DiskFreeSpace()
		{
		}
		
		/// <summary>
		/// Get free an total bytes for given volume
		/// </summary>
		/// <param name="path">
		/// Path on Microsoft Windows NT file system
		/// </param>
		public static FreeTotalBytes GetFreeTotalBytes(string path)
		{
			// Only two bytes parameters are being used
            ulong freeBytesAvailableToCaller;
            ulong totalNumberOfBytes;
            ulong totalNumberOfFreeBytes;
			
			// The free figure is the space available to the caller, which can be less than the
			// disk's total free space when quotas apply. The total free count is fetched and then
			// discarded.
			SafeNativeMethods.GetDiskFreeSpaceEx(
				path, 
				out freeBytesAvailableToCaller, 
				out totalNumberOfBytes, 
				out totalNumberOfFreeBytes);
			
			// The ulong to long casts are unchecked by default, so a count above long.MaxValue
			// would come out negative.
			return new FreeTotalBytes(
				(long) freeBytesAvailableToCaller,
				(long) totalNumberOfBytes);
		}		
		
		/// <summary>
		/// Get bytes that caller logged on has access to.
		/// </summary>
		/// <param name="path">
		/// Path on Microsoft Windows NT file system
		/// </param>
		public static long GetFreeBytes(string path)
		{
			// Only one bytes parameters are being used
            ulong freeBytesAvailableToCaller;
            ulong totalNumberOfBytes;
            ulong totalNumberOfFreeBytes;
			
			SafeNativeMethods.GetDiskFreeSpaceEx(
				path, 
				out freeBytesAvailableToCaller, 
				out totalNumberOfBytes, 
				out totalNumberOfFreeBytes);
			
			// Only the caller-available figure is returned; both totals are discarded.
			return (long) freeBytesAvailableToCaller;
		}
	}//class

    /// <summary>
    /// Data class holding disk free and total bytes
    /// </summary>
    public class FreeTotalBytes
	{
		/// <summary>
		/// The values are fixed in the constructor and have no setters.
		/// </summary>
		private long _free;

		/// <summary>
		/// Free bytes on disk for user (caller) account, can be different from Total since disk quota can be in effect.
		/// </summary>
		/// <value>Bytes</value>
        public long Free
		{
			get { 
                return this._free; 
            }
		}

		private long _total;

		/// <summary>
		/// Bytes available on total disk.
		/// </summary>
		/// <value>Bytes</value>
        public long Total
		{
			get { 
                return this._total; 
            }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="free">Total number of free bytes on a disk that are available to the user associated with the calling thread, in bytes.</param>
		/// <param name="total">Total number of bytes on a disk that are available to the user associated with the calling thread, in bytes.</param>
		public FreeTotalBytes(long free, long total)
		{
			this._free = free;
			this._total = total;
		}
	}
}
