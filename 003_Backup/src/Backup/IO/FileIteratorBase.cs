using System;
using System.IO;
using System.Collections;
using GaldaVia.DalreNo.Backup.IO;

namespace GaldaVia.DalreNo.Backup.Iteration
{
	/// <summary>
	/// Base class file iterator.
	/// </summary>
    public class FileIteratorBase
	{
		/// <summary>
		/// This always ends with a separator. Relative paths are taken by cutting its length off
		/// full names. Example: start "C:\data" becomes "C:\data\" (8 characters), and a file in
		/// "C:\data\sub" gives "sub\".
		/// </summary>
		private string _startDirectory;
        private DirectoryInfo _startDirectoryInfo;
        private bool _includeDirectories;

        private Stack _directoryStack;
        private Stack _fileStack;

        private FileInfo _currentFileInfo;
        /// <summary>
        /// When this is non-null, a directory has just been returned and its contents are not yet
        /// listed. The next call lists them, which is why the loop condition also tests it.
        /// </summary>
        private DirectoryInfo _currentDirectoryInfo;
        private string _currentRelativePath = "";
        private string _lastFullName = "";
        private string _lastWarning = "";

		/// <summary>
		/// The current file found
		/// </summary>
		/// <value>
		/// Only valid when <see cref="FileIterationResult"/> = 
		/// FileIterationResult.File
		/// </value>
		public FileInfo CurrentFileInfo
		{
			get { 
                return this._currentFileInfo; 
            }
		}

		/// <summary>
		/// The current directory found
		/// </summary>
		/// <value>
		/// Only valid when <see cref="FileIterationResult"/> = 
		/// FileIterationResult.Directory
		/// </value>
        public DirectoryInfo CurrentDirectoryInfo
		{
			get { 
                return this._currentDirectoryInfo; 
            }
		}

		/// <summary>
		/// The current relative path ""\dir\dir\"
		/// </summary>
		/// <remarks>
		/// "... NOT valid if first item when directory elements = FileIterator.Directory"
		/// </remarks>
        public string CurrentRelativePath
		{
			get { 
                return this._currentRelativePath; 
            }
		}

		/// <summary>
		/// The current relative path and file ""\dir\dir\file.txt"
		/// </summary>
		/// <remarks>
		/// "... NOT valid if first item when directory elements = FileIterator.Directory"
		/// </remarks>
        public string CurrentRelativeFile
		{
			get { 
                return this._currentFileInfo.FullName.Substring(this._startDirectory.Length); 
            }
		}

		/// <summary>
		/// The last full file name
		/// </summary>
        public string LastFullName
		{
			get { 
                return this._lastFullName; 
            }
			set { 
                this._lastFullName = value; 
            }
		}

		/// <summary>
		/// The last warning
		/// </summary>
        public string LastWarning
		{
			get { 
                return this._lastWarning; 
            }
			set { 
                this._lastWarning = value; 
            }
		}

		/// <summary>
		/// Initializes the iterator.
		///  </summary>
		public void IteratorInit(string directory, bool includeDirectories)
		{
			_startDirectory = FileIO.AddBackslash(directory);
			_startDirectoryInfo = new DirectoryInfo(directory);
			_includeDirectories = includeDirectories;

            _directoryStack = new Stack();
            _directoryStack.Push(_startDirectoryInfo);
            _fileStack = new Stack();
		}
		
		/// <summary>
		/// Iterate to next file or directory,
		/// set CurrentFileInfo, CurrentDirectoryInfo, CurrentRelativeName  
		/// </summary>
		/// <exception cref="PathTooLongException">Full path longer than 260</exception>
		public FileIterationResult NextItem()
		{
			// Status is stored in currentDirectoryInfo and the stacks
			// loop until last directory and no files on stack
			while (_directoryStack.Count > 0 || _fileStack.Count > 0 || _currentDirectoryInfo != null)
			{
				// if files on stack
				if (_fileStack.Count > 0)
				{
					_currentFileInfo = (FileInfo) _fileStack.Pop();
					_currentRelativePath = FileIO.AddBackslash(_currentFileInfo.DirectoryName).Substring(_startDirectory.Length);
					this._lastFullName = _currentFileInfo.FullName;  // for error reporting
					return FileIterationResult.File;
				}

				// dir on stack
				DirectoryInfo currentDir = _currentDirectoryInfo;
				if (_includeDirectories)
				{
					if (currentDir == null)
					{
						currentDir = (DirectoryInfo) _directoryStack.Pop();
						// AllowDirectory is consulted only when directories are included. A
						// rejected directory is never listed, so its whole subtree is skipped.
						if (!AllowDirectory(currentDir))
						{
							continue;  // next loop in while
						}
						_currentDirectoryInfo = currentDir;
						_currentRelativePath = FileIO.AddBackslash(currentDir.FullName).Substring(_startDirectory.Length);
						
						return FileIterationResult.Directory;
					}
					// make spage in next iteration, current null
					_currentDirectoryInfo = null;
				}
				else
				{
					currentDir = (DirectoryInfo) _directoryStack.Pop();
				}
					

				// Add directories in path first
				PutDirectoriesOnStack(currentDir);

				// Then all files 
				PutFilesOnStack(currentDir);
			}
			// no more dirs or files, get out
			return FileIterationResult.Last;
		}

		/// <summary>
		/// Put all directories in path on stack
		/// </summary>
		/// <param name="dir"></param>
		private void PutDirectoriesOnStack(DirectoryInfo dir)
		{
			DirectoryInfo[] dirs = GetDirectories(dir);
			
			// Pushed in reverse so that pops come out in the order GetDirectories returned them.
			// All files of a directory are returned before any of its subdirectories.
			for (int i = dirs.Length - 1; i >= 0; i--)
			{
				_directoryStack.Push(dirs[i]);
			}
		}

		/// <summary>
		/// Put all files in path on stack
		/// </summary>
		/// <param name="dir"></param>
		private void PutFilesOnStack(DirectoryInfo dir)
		{
			FileInfo[] files = GetFiles(dir);
			
			for (int i = files.Length - 1; i >= 0; i--)
			{
				_fileStack.Push(files[i]);
			}
		}		

		/// <summary>
		/// Get a array of <see cref="FileInfo"/> for given dir
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryInfo"/></param>
		/// <returns>
		/// if error or no files array length == 0
		/// </returns>
		/// <remarks>
		/// Override to do file selections in a more selectic way.
		/// </remarks>
		protected virtual FileInfo [] GetFiles(DirectoryInfo dir)
		{
			// Listing exceptions propagate out of NextItem; SafeFileIteration turns the known ones
			// into Skip.
			return dir.GetFiles();
		}
		
		/// <summary>
		/// Get a array of <see cref="DirectoryInfo"/> for given dir
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryInfo"/></param>
		/// <returns>
		/// if error or no subdirs array length == 0
		/// </returns>
		protected virtual DirectoryInfo [] GetDirectories(DirectoryInfo dir)
		{
			return dir.GetDirectories();
		}
		
		/// <summary>
		/// To NOT include selected directories (like "System Volume Information")
		/// </summary>
		/// <returns>
		/// True if diretory is allowed to be iterated
		/// </returns>
		protected virtual bool AllowDirectory(DirectoryInfo dir)
		{
			// This rejects only a folder that is both Hidden and System and named exactly "System
			// Volume Information" (a case-sensitive match). It applies at any depth.
			return ((dir.Attributes & (FileAttributes.Hidden | FileAttributes.System))!=
				(FileAttributes.Hidden | FileAttributes.System) || 
				dir.Name != "System Volume Information");
		}
	}

	/// <summary>
	/// <see cref="FileIteratorBase"/> override that selects the ones that comply to the archive bit
	/// </summary>
	public class FileIteratorArchiveBit : FileIteratorBase
	{
        /// <summary>
        /// Holds the last file checked, possibly from an earlier directory's listing.
        /// </summary>
        private string _lastName = "";

		/// <summary>
		/// Overriden method returns array with those who match archive bits.
		/// </summary>
		/// <param name="dir">The <see cref="DirectoryInfo"/></param>
		/// <returns>
		/// if error or no files array length == 0
		/// </returns>
        protected override FileInfo[] GetFiles(DirectoryInfo dir)
		{
			if (dir == null)
			{
				throw new ArgumentNullException("dir");
			}
			FileInfo [] files = dir.GetFiles();
			// Set up array list with all matching files
			ArrayList newFileList = new ArrayList();
			foreach (FileInfo file in files)
			{
				FileAttributes fileAttributes = file.Attributes;
				// An attribute value of -1 abandons the listing of the whole directory.
				// LastFullName is set to the previously examined file, not this one.
				// Subdirectories were already pushed, so they are still visited.
				if ((int) fileAttributes == -1)
				{

					LastFullName = this._lastName;  // we report for this
					throw new FileAttributesException();
				}
				this._lastName = file.FullName;   // for future

				// Only files with the Archive bit set are kept; directories are not filtered here.
				if ((fileAttributes & FileAttributes.Archive) == FileAttributes.Archive)
				{
					newFileList.Add(file);
				}
			}
			return (FileInfo []) newFileList.ToArray(typeof(FileInfo));
		}
	}
}
