using System;
using System.Web.UI;
using AlleNex.DAL;
using AlleNex.Model;

namespace AlleNex.Pages
{
	/// <summary>
	/// The site's page base. Page_Load and Page_Unload are wired by their names (AutoEventWireup).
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
