namespace GaldaVia.DalreNo.Backup.License
{
	/// <summary>Licence check result</summary>
	public enum LicenseResult
	{
		/// <summary>Licence ok</summary>
		Ok,

		/// <summary>Licence invalid</summary>
		Invalid,

		/// <summary>Licence is a evaluation licence</summary>
		Evalution,

		/// <summary>Wrong program version (error)</summary>
		WrongVersion
	}
}
