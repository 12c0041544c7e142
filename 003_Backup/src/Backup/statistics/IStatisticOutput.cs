using System;

namespace GaldaVia.DalreNo.Backup.Statistics
{
	/// <summary>
	/// Interface for AbstractOutput
	/// </summary>
	public interface IStatisticOutput
	{
		/// <summary>Start of collection</summary>
		DateTime Start{get;}

		/// <summary>End of collection</summary>
		DateTime Stop{get;}

		/// <summary>Folder depth level</summary>
		int Level{get;}

		/// <summary>Output</summary>
		string Header{get;}

		/// <summary>Number of bytes</summary>
		long Bytes{get;}

		/// <summary>Number of files</summary>
		int Files{get;}
	}
}
