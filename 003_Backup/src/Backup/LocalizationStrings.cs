using System.Globalization;
using System.Resources;

namespace GaldaVia.DalreNo.Backup
{
	/// <summary>
	/// Class for access to the resource file
	/// </summary>
	public sealed class LocalizationStrings: ResourceManager
	{
		private static readonly ResourceManager instance;
		
		static LocalizationStrings()
		{
			// The base name is the class's full name, so the resources must be embedded under that
			// name in this assembly.
			instance	= new ResourceManager(typeof(LocalizationStrings).FullName, typeof(LocalizationStrings).Assembly);
		}

		private LocalizationStrings()
		{
		}

		/// <summary>
		/// The resource ressource manager instance
		/// </summary>
		public static ResourceManager Instance
		{
			get {return instance;}
		}

		/// <summary>
		/// Get a ressource string by name
		/// </summary>
		/// <param name="name">The ressource name</param>
		public static string Get(string name)
		{
			// GetString returns null for a name missing in every fallback culture; this turns that
			// into an exception, so callers never get null.
			string str	= Instance.GetString(name, CultureInfo.CurrentCulture);
			if(str == null)
			{
				throw new LocalizationException("Localization string " + name + " not found in resource!");
			}

			return str;
		}

		/// <summary>
		/// Format the ressource string with one argument
		/// </summary>
		public static string GetFormat(string name, object arg0)
		{
			return string.Format(CultureInfo.CurrentCulture, Get(name), arg0);
		}

		/// <summary>
		/// Format the ressource string with two arguments
		/// </summary>
		public static string GetFormat(string name, object arg0, object arg1)
		{
			return string.Format(CultureInfo.CurrentCulture, Get(name), arg0, arg1);
		}
	}
}
