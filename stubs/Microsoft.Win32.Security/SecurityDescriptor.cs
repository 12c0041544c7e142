// Stand-in for the third-party library Microsoft.Win32.Security, which no
// package registry serves: only the members that IO/FileIO.TransferFileSecurity
// calls. On Linux a file's access list is its Unix permission bits, read and
// set through Mono.Posix (from the Mono install).
using System;
using System.Security;
using Mono.Unix;

namespace Microsoft.Win32.Security
{
	/// <summary>
	/// Parts of a security descriptor to read or write.
	/// </summary>
	public enum SECURITY_INFORMATION
	{
		/// <summary>The access list</summary>
		DACL_SECURITY_INFORMATION = 4
	}

	/// <summary>
	/// The access list of a file or folder: its Unix permission bits.
	/// </summary>
	public class Dacl
	{
		private FileAccessPermissions _permissions;

		internal Dacl(FileAccessPermissions permissions)
		{
			_permissions = permissions;
		}

		internal FileAccessPermissions Permissions
		{
			get { return _permissions; }
		}
	}

	/// <summary>
	/// The security descriptor of a file or folder.
	/// </summary>
	public class SecurityDescriptor
	{
		private Dacl _dacl;

		private SecurityDescriptor(Dacl dacl)
		{
			_dacl = dacl;
		}

		/// <summary>
		/// The access list.
		/// </summary>
		public Dacl Dacl
		{
			get { return _dacl; }
		}

		/// <summary>
		/// Read the security descriptor of a file or folder.
		/// </summary>
		public static SecurityDescriptor GetFileSecurity(string path, SECURITY_INFORMATION info)
		{
			return new SecurityDescriptor(new Dacl(GetEntry(path).FileAccessPermissions));
		}

		/// <summary>
		/// Replace the access list of this descriptor.
		/// </summary>
		public void SetDacl(Dacl dacl)
		{
			_dacl = dacl;
		}

		/// <summary>
		/// Write this descriptor's access list to a file or folder; a
		/// SecurityException when the file system refuses it.
		/// </summary>
		public void SetFileSecurity(string path, SECURITY_INFORMATION info)
		{
			try
			{
				GetEntry(path).FileAccessPermissions = _dacl.Permissions;
			}
			catch (InvalidOperationException ex)
			{
				// Mono.Posix's answer to EPERM, as from a file system without permission bits
				throw new SecurityException(ex.Message, ex);
			}
		}

		private static UnixFileSystemInfo GetEntry(string path)
		{
			// the backup joins its paths with "\", which Mono.Posix does not map
			return UnixFileSystemInfo.GetFileSystemEntry(path.Replace('\\', '/'));
		}
	}
}
