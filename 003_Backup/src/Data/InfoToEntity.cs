/*
 * Builds a FileDirectoryEntity from a FileInfo or DirectoryInfo snapshot. Convert copies the three
 * timestamps and substitutes DateTime.MaxValue for any that throws when read. It then maps seven
 * attribute flags through ConvertAttributes and fills name, path and length according to the
 * concrete type.
 */
using System;
using System.IO;
using GaldaVia.DalreNo.Backup.IO;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Converts file system info objects to FileDirectoryEntity
	/// </summary>
	public sealed class InfoToEntity
	{
		private InfoToEntity()
		{
		}

		/// <summary>
		/// Converts a FileSystemInfo to FileDirectoryEntity
		/// </summary>
		/// <param name="info">FileSystemInfo to convert</param>
		/// <returns>Converted FileDirectoryEntity</returns>
		public static FileDirectoryEntity Convert(FileSystemInfo info)
		{
			if( info == null )
				throw new ArgumentNullException( "info" );
			
			// Created without defaults because every property is assigned below.
			FileDirectoryEntity entity = new FileDirectoryEntity(false);
			
			try
			{
				entity.CreationTime = info.CreationTime;
			}
			catch
			{
				// DateTime.MaxValue marks a timestamp that could not be read, so one failing time
				// does not abort the conversion.
				entity.CreationTime = DateTime.MaxValue;
			}
			
			try
			{
				entity.LastWriteTime = info.LastWriteTime;
			}
			catch
			{
				entity.LastWriteTime = DateTime.MaxValue;
			}
			
			try
			{
				entity.LastAccessTime = info.LastAccessTime;
			}
			catch
			{
				entity.LastAccessTime = DateTime.MaxValue;
			}
			
			// Attributes is read outside any try, so a failure here propagates to the caller.
			ConvertAttributes( entity, info.Attributes );

			if( info is System.IO.FileInfo )
			{
				FileInfo finfo = info as FileInfo;
				// For a file, Name is the bare file name and Path is the containing directory
				// passed through FileIO.AddBackslash.
				entity.Name = info.Name;
				entity.Path = FileIO.AddBackslash( finfo.DirectoryName );
				entity.Length = finfo.Length;
			}
			else // DirectoryInfo
			{
				// Any info that is not a FileInfo is handled as a directory: the full path goes in
				// Path, Name stays empty and Length is zero.
				DirectoryInfo dinfo = info as DirectoryInfo;
				entity.Name = "";
				entity.Path = dinfo.FullName;
				entity.Length = 0;
			}
			return entity;
		}

		private static void ConvertAttributes(FileDirectoryEntity entity, 
			FileAttributes attr)
		{
			try
			{
				entity.Archive= (attr & FileAttributes.Archive) == FileAttributes.Archive;
				entity.Compressed = (attr & FileAttributes.Compressed) == FileAttributes.Compressed;
				entity.Directory = (attr & FileAttributes.Directory) == FileAttributes.Directory;
				entity.Encrypted = (attr & FileAttributes.Encrypted) == FileAttributes.Encrypted;
				entity.Hidden = (attr & FileAttributes.Hidden) == FileAttributes.Hidden;
				entity.ReadOnly = (attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
				entity.System = (attr & FileAttributes.System) == FileAttributes.System;
			}
			catch 
			{
				// nothing
			}
		}
	}
}
