using System;
using System.IO;
using System.Security;

namespace GaldaVia.DalreNo.Backup.IO
{
	/// <summary>
	/// Recurse given directory and delete all files and subdirs.
	/// Ignore "System Volume Information" on root.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Files and directories with readonly attribute is set to normal.
	/// </para>
	/// <para>
	/// Normal use is:
	/// <list type="bullet">
	///		<item>DeleteAll deleter = new DeleteAll();</item>
	///		<item>deleter.Delete("C:\\test", true);</item>
	/// </list>
	/// </para>
	/// </remarks>
	public class DeleteAll
	{
		/// <summary>
		/// True only until the first Recurse call reads it, so only the top directory gets the
		/// special handling. Because this is instance state, one instance should run one Delete at
		/// a time.
		/// </summary>
		private bool _start = false;               
		private string _errorFullPath;
		private bool _includeTopDir;

		/// <summary>
		/// The full path for the file or directory where the error occurred
		/// </summary>
        public string ErrorFullPath
		{
			get { 
                return _errorFullPath; 
            }
		}

		/// <summary>
		/// Recurse given directory and delete all files and subdirs, but only within
		/// given directory.
		/// </summary>
		/// <param name="path">The path of the directory to delete</param>
		/// <param name="includeTopDir">True is top directory is to be deleted also,
		/// false if all files and any sudirectory should be deleted but not topdir</param>
		/// <see cref="Delete(DirectoryInfo, bool)"/>
        public void Delete(string path, bool includeTopDir)
		{
			Delete(new System.IO.DirectoryInfo(path), includeTopDir);
		}
		
		/// <summary>
		/// Recurse given directory and delete all files and subdirs, but only within
		/// given directory.
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryInfo"/> to delete</param>
		/// <param name="includeTopDir">True is top directory is to be deleted also,
		/// false if all files and any sudirectory should be deleted but not topdir</param>
		/// <exception cref="ArgumentNullException">if <c>dir</c> is null</exception>
		/// <exception cref="ArgumentException">if <c>dir</c> does not exist</exception>
		/// <exception cref="CannotDeleteException">on any file or path related error</exception>
		public void Delete(DirectoryInfo dir, bool includeTopDir)
		{
			if (dir == null)
			{
				throw new ArgumentNullException("dir");
			}
			if (! dir.Exists)
			{
                throw new ArgumentException(
                    LocalizationStrings.GetFormat(
                        "Exception.PathNotFound", 
                        dir.FullName), "dir");
			}

            // Must be set before Recurse, which copies it and clears it on entry so that nested
            // calls see false.
            this._start = true;
            this._includeTopDir = includeTopDir;
			
			try
			{
				// Go recurse in the directory
				Recurse(dir);
			}
			catch (IOException ioe)
			{
				// Only IO, security and access errors are wrapped with the recorded path; any
				// other exception passes through unwrapped.
				ThrowCannotDeleteException(ioe);
			}
			catch (SecurityException se)
			{
				ThrowCannotDeleteException(se);
			}
			catch (UnauthorizedAccessException uae)
			{
				ThrowCannotDeleteException(uae);
			}
		}

		/// <summary>
		/// Throw a CannotDeleteException error with e
		/// </summary>
		/// <param name="ex">The <see cref="Exception"/> object</param>
		/// <exception cref="CannotDeleteException">Always thrown</exception>
		private void ThrowCannotDeleteException(Exception ex)
		{
			string msg = 
                ex.Message + 
                Environment.NewLine + 
                LocalizationStrings.GetFormat(
                    "Exception.PathInfo", 
                    this._errorFullPath);
			
			throw new CannotDeleteException(msg, ex);
		}
        
		/// <summary>
		/// Collect all subdirectories and remove all files in this directory,
		/// call all subdirectories recursly after all files are removed.
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryInfo"/> to delete</param>
		private void Recurse(DirectoryInfo dir)
		{
			bool start = this._start;
            this._start = false;  // actual start is done
			// Set before listing so that a failing GetDirectories or GetFiles reports this
			// directory. DeleteFile and DeleteDirectory overwrite it with the path of the item
			// that failed.
			this._errorFullPath = dir.FullName;  // the error path, should listing it fail

			// Ok, collect all directories and delete all files in path before
			DirectoryInfo[] dirs = dir.GetDirectories();

			// And delete all files in path first before Recurse
			DeleteAllFiles(dir);

			// Ignore "System Volume Information" in root dir
			foreach (DirectoryInfo d in dirs)
			{
				// The skip applies only to subfolders of the top directory, and only when the
				// folder is named exactly "System Volume Information" and has both Hidden and
				// System set. Deeper down, a folder with that name is deleted like any other.
				if (!start || 
					((d.Attributes & (FileAttributes.Hidden | FileAttributes.System))!=
					(FileAttributes.Hidden | FileAttributes.System) || 
					d.Name != "System Volume Information") )
				{
					Recurse(d);
				}
			}
			
			// and finally delete the directory itself (top directory only if requested)
			if (!start || this._includeTopDir)
			{
				DeleteDirectory(dir);
			}
		}

		/// <summary>
		/// Delete all files in given directory
		/// </summary>
		/// <param name="dir"><see cref="DirectoryInfo"/> to use</param>
		private void DeleteAllFiles(DirectoryInfo dir)
		{
			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				DeleteFile(file);
			}
		}

		/// <summary>
		/// Delete given file, set file attributes if needed
		/// </summary>
		/// <param name="file"><see cref="FileInfo"/> to delete</param>
        private void DeleteFile(FileInfo file)
        {
            try
            {
                if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Subtracting the flag is correct only because the check above proves the bit
                    // is set. A read-only file cannot be deleted until the flag is cleared.
                    file.Attributes -= FileAttributes.ReadOnly;
                }
                file.Delete();
            }
            catch (Exception)
            {
                // Records which item failed for the error message, then rethrows the original
                // exception unchanged.
                this._errorFullPath = file.FullName;
                throw;
            }
            catch
            {
                this._errorFullPath = file.FullName;
                throw;
            }
        }

		/// <summary>
		/// Delete given directory, set file attributes if needed
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryInfo"/> to delete</param>
		private void DeleteDirectory(DirectoryInfo dir)
		{
			try
			{
				if ((dir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					dir.Attributes -= FileAttributes.ReadOnly;
				}
				// A non-recursive delete, which succeeds only because Recurse has already removed
				// every file and subdirectory.
				dir.Delete();
			}
			catch (Exception)
			{
                this._errorFullPath = dir.FullName;
				throw;
			}
			catch
			{
                this._errorFullPath = dir.FullName;
				throw;
			}
		}
	}
}
