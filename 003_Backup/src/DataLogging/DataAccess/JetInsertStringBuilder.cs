namespace GaldaVia.DalreNo.Backup.Data
{
	/// <summary>
	/// Constructs a string for insert command for Jet
	/// uses [] around field names and ? for values
	/// </summary>
	public class JetInsertStringBuilder : InsertStringBuilder
	{
		/// <summary>
		/// Brackets allow column names that are SQL keywords, such as Date. Values bind by position
		/// through "?".
		/// </summary>
		protected override void AddFieldValue(string name)
		{
			if( Fields.Length > 0 )
			{
				Fields.Append( "," );
				Values.Append( "," );
			}
			Fields.Append( "[" + name + "]" );
			Values.Append( "?" );
		}
	}
}
