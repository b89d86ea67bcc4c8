/*
 * Gives each derived page its own calsalor DbHelper. Page_Unload is an empty virtual hook for
 * subclasses to override.
 */
using System;
using System.Web.UI;
using calsalor.DAL;

namespace calsalor.Pages
{
    /// <summary>
    /// 页面基类：数据库访问。Page_Load、Page_Unload 按名称绑定（AutoEventWireup）
    /// </summary>
    public class BasePage : Page
    {
        protected DbHelper dbHelper = new DbHelper();

        public virtual void Page_Unload(Object sender, EventArgs e)
        {
        }
    }
}
