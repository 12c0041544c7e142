/*
 * Advances a FileIteratorBase by one step and maps its FileIterationResult onto
 * SafeFileIterationResult, so a caller can keep looping until it gets Last. Path-too-long,
 * attribute, not-found, access and security exceptions are caught and written to the warning log
 * with the iterator's LastFullName. Each of them also stores a short code in LastWarning and is
 * reported as Skip, while any other exception still propagates to the caller.
 */
using System;
using System.IO;
using System.Security;
using GaldaVia.DalreNo.Backup.Notification;

namespace GaldaVia.DalreNo.Backup.Iteration
{
	/// <summary>
	/// Helper for calling base class FileIteratorBase
	/// </summary>
	/// <remarks>
	/// Handling some known .NET (system) exceptions
	/// </remarks>
	public sealed class SafeFileIteration
	{
		/// <summary>
		/// Private constructor
		/// </summary>
        private SafeFileIteration()
		{
		}

		/// <summary>
		/// Get next file item transform SystemExceptions into SafeFileIterationResult
		/// </summary>
		/// <param name="iter">The <see cref="FileIteratorBase"/></param>
		/// <returns><see cref="SafeFileIterationResult"/></returns>
		public static SafeFileIterationResult NextItem (FileIteratorBase iter)
		{
			// Stays Last if res matches none of the three mapped cases.
			SafeFileIterationResult siRes = SafeFileIterationResult.Last;
			try
			{
				FileIterationResult res = iter.NextItem();
				switch (res)
				{
					case FileIterationResult.Last:
						siRes = SafeFileIterationResult.Last;
						break;
					case FileIterationResult.Directory:
						siRes = SafeFileIterationResult.Directory;
						break;
					case FileIterationResult.File:
						siRes = SafeFileIterationResult.File;
						break;
				}
			}
			catch (PathTooLongException)
			{
                // LastFullName holds the last name the iterator recorded, so it can be the item
                // before the one that actually failed.
                WarningLogWriter.WriteWarning(
                    LocalizationStrings.GetFormat("Exception.PathTooLong", iter.LastFullName));
                iter.LastWarning = "PathTooLong";
				siRes = SafeFileIterationResult.Skip;
			}
			catch (FileAttributesException)
			{
                WarningLogWriter.WriteWarning(
                    LocalizationStrings.GetFormat("Exception.PathTooLongOrAttribute", iter.LastFullName));
                iter.LastWarning = "PathTooLongOrAttribute";
				siRes = SafeFileIterationResult.Skip;
			}
			// The next is OK and is handled as warnings
			catch (DirectoryNotFoundException dex)
			{
				// These three handlers log the system message first, then a second line that names
				// the previously recorded file for context.
				WarningLogWriter.WriteWarning(dex.Message);
                WarningLogWriter.WriteWarning(
                    LocalizationStrings.GetFormat("Exception.AddPreviousFileName", iter.LastFullName));
                iter.LastWarning = "DirectoryNotFound";
				siRes = SafeFileIterationResult.Skip;
			}
			catch (FileNotFoundException fex)
			{
				WarningLogWriter.WriteWarning(fex.Message);
                WarningLogWriter.WriteWarning(
                    LocalizationStrings.GetFormat("Exception.AddPreviousFileName", iter.LastFullName));
                iter.LastWarning = "FileNotFound";
				siRes = SafeFileIterationResult.Skip;
			}
			catch (UnauthorizedAccessException uex)
			{
				WarningLogWriter.WriteWarning(uex.Message);
                WarningLogWriter.WriteWarning(
                    LocalizationStrings.GetFormat("Exception.AddPreviousFileName", iter.LastFullName));
                iter.LastWarning = "UnauthorizedAccess";
				siRes = SafeFileIterationResult.Skip;
			}
			catch (SecurityException sex)
			{
				WarningLogWriter.WriteWarning(sex.Message);
                WarningLogWriter.WriteWarning(
                    LocalizationStrings.GetFormat("Exception.AddPreviousFileName", iter.LastFullName));
                iter.LastWarning = "Security";
				siRes = SafeFileIterationResult.Skip;
			}
			// Skip means this step produced no item; calling again continues with whatever the
			// iterator's directory and file stacks still hold.
			return siRes;
		}
	}
}
