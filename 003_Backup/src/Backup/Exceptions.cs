using System;

namespace GaldaVia.DalreNo.Backup
{
	
	/// <summary>
	/// Summary description for the backup exception.
	/// </summary>
	[global::System.Serializable()]
	public class BackupException : Exception
	{

		/// <summary>
		/// Constructor.
		/// </summary>
		public BackupException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public BackupException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected BackupException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public BackupException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
	
	/// <summary>
	/// Summary description for the backup aborted exception.
	/// </summary>
	[global::System.Serializable()]
	public class BackupAbortedException : BackupException
	{
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public BackupAbortedException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public BackupAbortedException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected BackupAbortedException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public BackupAbortedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Summary description for the cannot delete exception.
	/// </summary>
	[global::System.Serializable()]
	public class CannotDeleteException : BackupException
	{

		/// <summary>
		/// Constructor.
		/// </summary>
		public CannotDeleteException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public CannotDeleteException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected CannotDeleteException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public CannotDeleteException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
	
	/// <summary>
	/// Summary description for the configuration file exception.
	/// </summary>
	[global::System.Serializable()]
	public class ConfigFileException : BackupException
	{

		/// <summary>
		/// Constructor.
		/// </summary>
		public ConfigFileException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public ConfigFileException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected ConfigFileException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public ConfigFileException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
	
	/// <summary>
	/// Summary description for the data logging exception object.
	/// </summary>
	[global::System.Serializable()]
	public class DataLoggingException : BackupException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DataLoggingException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public DataLoggingException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected DataLoggingException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public DataLoggingException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Summary description for the file attributes exception object.
	/// </summary>
	[global::System.Serializable()]
	public class FileAttributesException : BackupException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FileAttributesException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public FileAttributesException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected FileAttributesException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public FileAttributesException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Summary description for the localization exception object.
	/// </summary>
	[global::System.Serializable()]
	public class LocalizationException : BackupException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public LocalizationException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public LocalizationException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected LocalizationException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public LocalizationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}


	/// <summary>
	/// Summary description for the path error exception object.
	/// </summary>
	[global::System.Serializable()]
	public class PathErrorException : BackupException
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public PathErrorException()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		public PathErrorException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">StreamingContext</param>
		protected PathErrorException(
			global::System.Runtime.Serialization.SerializationInfo info, 
			global::System.Runtime.Serialization.StreamingContext context) : base (info, context)
		{			
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="message">Exception message</param>
		/// <param name="innerException">Inner exception.</param>
		public PathErrorException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
