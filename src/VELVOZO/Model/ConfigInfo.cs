using System.Configuration;

namespace VELVOZO.Model
{
	/// <summary>
	/// 站点设置，取自 web.config
	/// </summary>
	public class ConfigInfo
	{
		/// <summary>
		/// 已安装的站点版本
		/// </summary>
		public static string Ver = ConfigurationManager.AppSettings["Ver"];

		/// <summary>
		/// 为 true 时站点暂停（升级期间）
		/// </summary>
		public static bool VelvozoPause;

		/// <summary>
		/// 生成静态页面
		/// </summary>
		public bool MakeStatic = ConfigurationManager.AppSettings["MakeStatic"] == "true";

		/// <summary>
		/// 静态页面的目录
		/// </summary>
		public string SDir = ConfigurationManager.AppSettings["SDir"];

		/// <summary>
		/// 使用 URL 重写，重写后的扩展名为 UrlRewriteExt
		/// </summary>
		public bool UrlRewrite = ConfigurationManager.AppSettings["UrlRewrite"] == "true";

		public string UrlRewriteExt = ConfigurationManager.AppSettings["UrlRewriteExt"];

		/// <summary>
		/// 站点文件的字符集
		/// </summary>
		public string Charset = ConfigurationManager.AppSettings["Charset"];
	}
}
