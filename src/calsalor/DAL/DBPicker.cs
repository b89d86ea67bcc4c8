using System.Configuration;

namespace calsalor.DAL
{
    /// <summary>
    /// 数据库设置，取自 web.config
    /// </summary>
    public class DBPicker
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public static string DbString = ConfigurationManager.ConnectionStrings["calsalor"].ConnectionString;

        /// <summary>
        /// true：SQL Server；false：Access
        /// </summary>
        public static bool SqlVersion = ConfigurationManager.AppSettings["SqlVersion"] == "true";
    }
}
