/*
 * Stand-in for the one kernel32 function the Backup library calls
 * (SafeNativeMethods.GetDiskFreeSpaceEx), written for Linux over statvfs.
 * Built by 003_Backup/src/Backup.csproj into libkernel32.so beside Backup.dll,
 * where Mono looks for "kernel32". Mono passes the path as UTF-8.
 */
#include <stdint.h>
#include <sys/statvfs.h>

/* Free bytes available to the caller, total bytes and total free bytes of the
 * file system that holds the directory. Non-zero on success, zero on failure. */
int GetDiskFreeSpaceEx(const char *directoryName, uint64_t *freeBytesAvailable,
	uint64_t *totalNumberOfBytes, uint64_t *totalNumberOfFreeBytes)
{
	struct statvfs info;

	if (statvfs(directoryName, &info) != 0)
		return 0;

	*freeBytesAvailable = (uint64_t) info.f_bavail * info.f_frsize;
	*totalNumberOfBytes = (uint64_t) info.f_blocks * info.f_frsize;
	*totalNumberOfFreeBytes = (uint64_t) info.f_bfree * info.f_frsize;
	return 1;
}
