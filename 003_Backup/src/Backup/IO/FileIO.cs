using System;
using System.IO;

namespace GaldaVia.DalreNo.Backup.IO
{
	/// <summary>
	/// FileIO consist of static method for accessing file functions.
	/// </summary>
	public sealed class FileIO
	{
		/// <summary>
		/// Private constructor.
		/// </summary>		
		private FileIO()
		{
		}

		/// <summary>
		/// Transfer the file security (acl) to the other file.
		/// </summary>
		public static void TransferFileSecurity(string sourceFile, string destinationFile)
		{
			// Copying the owner as well does not work with our mix of administrator user and local system,
			// because the backup tool have the rights as local system.
			// So only the dacl is copied.
            Microsoft.Win32.Security.SecurityDescriptor sourceDescriptor = Microsoft.Win32.Security.SecurityDescriptor.GetFileSecurity(
                sourceFile,
                Microsoft.Win32.Security.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);

            Microsoft.Win32.Security.Dacl dacl = sourceDescriptor.Dacl;

            // The destination descriptor is read first so that only its DACL is replaced. The DACL
            // flag passed to SetFileSecurity limits the write to that part, leaving owner and
            // group as they were.
            Microsoft.Win32.Security.SecurityDescriptor destinationDescriptor = Microsoft.Win32.Security.SecurityDescriptor.GetFileSecurity(
                destinationFile,
                Microsoft.Win32.Security.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);

			destinationDescriptor.SetDacl(dacl);
			destinationDescriptor.SetFileSecurity(
                destinationFile,
				Microsoft.Win32.Security.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
		}

		/// <summary>
		/// Add backslash to directory if no backslash found.
		/// </summary>
		/// <param name="directory">The directory</param>
		/// <returns>The directory with path delimiter in end</returns>
		public static string AddBackslash(string directory)
		{
			if (directory == null)
			{
				throw new ArgumentNullException("directory");
			}
			
            // Uses the platform separator, so both "C:\data" and "C:\data\" give "C:\data\".
            // Callers cut relative paths by the length of this result, so the trailing separator
            // must be there.
            if (! directory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                directory = directory + System.IO.Path.DirectorySeparatorChar.ToString();
            }           

			return directory;
		}
	}//class
}
