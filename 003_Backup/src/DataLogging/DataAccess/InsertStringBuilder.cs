/*
 * Produces a parameterized INSERT statement for the backup log table with a fixed list of 23
 * columns. Build resets both builders, so one instance can be reused. AddParameters then feeds
 * each column name to the overridable AddFieldValue, and BuildString joins the results around the
 * table name.
 */
using System.Text;

namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Constructs a string for insert command
	/// </summary>
	public class InsertStringBuilder
	{
		public string Build(string tableName)
		{
			_fields = new StringBuilder();
			_values = new StringBuilder();
			_tableName = tableName;
			AddParameters();
			return BuildString();
		}
		
		private void AddParameters()
		{
			// This column order must match the order in which DataAccessBase.WriteEntry adds
			// parameters, because positional placeholders bind by position.
			AddFieldValue( "BackupType" );
			AddFieldValue( "SecondaryTarget" );
			AddFieldValue( "TargetFolder" );
			AddFieldValue( "TargetVolumeName" );
			AddFieldValue( "DatePrefix" );
			AddFieldValue( "Date" );
			AddFieldValue( "SourceFolder" );
			AddFieldValue( "SourceName" );
			AddFieldValue( "SourcePath" );
			AddFieldValue( "Name" );
			AddFieldValue( "Archive" );
			AddFieldValue( "Compressed" );
			AddFieldValue( "Directory" );
			AddFieldValue( "Encrypted" );
			AddFieldValue( "Hidden" );
			AddFieldValue( "ReadOnly" );
			AddFieldValue( "System" );
			AddFieldValue( "CreationTime" );
			AddFieldValue( "LastAccessTime" );
			AddFieldValue( "LastWriteTime" );
			AddFieldValue( "Length" );

			AddFieldValue( "Warning" );
			AddFieldValue( "LastName" );
		}

		protected virtual string BuildString()
		{
			return "INSERT INTO [" + _tableName + "] (" + 
				_fields.ToString() + 
				") VALUES (" +
				_values.ToString() +
				")";
		}

		protected virtual void AddFieldValue(string name)
		{
			// A comma goes before every entry but the first, and both builders grow together so
			// the field and placeholder lists stay aligned; two calls give
			// "BackupType,SecondaryTarget" and "@BackupType,@SecondaryTarget".
			if( _fields.Length > 0 )
			{
				_fields.Append( "," );
				_values.Append( "," );
			}
			_fields.Append( name );
			_values.Append( "@" + name );
		}

		#region Properties
		/// <summary>
		/// Fields StringBuilder
		/// </summary>
		protected StringBuilder Fields
		{
			get { return _fields; }
			set { _fields = value; }
		}
		/// <summary>
		/// Values StringBuilder
		/// </summary>
		protected StringBuilder Values
		{
			get { return _values; }
			set { _values = value; }
		}
		/// <summary>
		/// Name of the Table
		/// </summary>
		protected string TableName
		{
			get { return _tableName; }
		}
		#endregion
		#region Fields
		private StringBuilder _fields;
		private StringBuilder _values;
		private string _tableName;
		#endregion
	}
}
