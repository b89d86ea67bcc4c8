/*
 * Each derived page gets its own DbHelper and ConfigInfo, created together with the page instance,
 * so the settings are read from AppSettings per page. Page_Unload is an empty hook that subclasses
 * override.
 */
using System;
using System.Web.UI;
using VELVOZO.DAL;
using VELVOZO.Model;

namespace VELVOZO.Pages
{
	/// <summary>
	/// 页面基类：数据库访问与站点设置。Page_Load、Page_Unload 按名称绑定（AutoEventWireup）
	/// </summary>
	public class BasePage : Page
	{
		protected DbHelper dbHelper = new DbHelper();
		protected ConfigInfo config = new ConfigInfo();

		public virtual void Page_Unload(object sender, EventArgs e)
		{
		}
	}
}
