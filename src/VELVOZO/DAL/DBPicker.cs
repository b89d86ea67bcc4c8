using System.Configuration;

namespace VELVOZO.DAL
{
	/// <summary>
	/// 数据库设置，取自 web.config
	/// </summary>
	public class DBPicker
	{
		public static string DbString = ConfigurationManager.ConnectionStrings["VELVOZO"].ConnectionString;

		/// <summary>
		/// true：SQL Server；false：Access
		/// </summary>
		public static bool SqlVersion = ConfigurationManager.AppSettings["SqlVersion"] == "true";

		/// <summary>
		/// 该数据库中“真”的 SQL 写法
		/// </summary>
		public static string SqlTrue = SqlVersion ? "1" : "true";
	}
}
