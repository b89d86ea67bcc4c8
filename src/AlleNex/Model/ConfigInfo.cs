using System.Configuration;

namespace AlleNex.Model
{
	/// <summary>
	/// The site's settings from web.config.
	/// </summary>
	public class ConfigInfo
	{
		/// <summary>
		/// True on SQL Server, false on Access.
		/// </summary>
		public bool SqlVersion = ConfigurationManager.AppSettings["SqlVersion"] == "true";
	}
}
