/*
 * Insert flattens the 27 picture/CSS pairs of a StyleInfo into one tab-separated string. It then
 * inserts that string with the name, folder and default flag as OleDb parameters, through a
 * DbHelper whose connection the caller owns and closes.
 */
using System.Data;
using System.Data.OleDb;
using AlleNex.DAL;
using AlleNex.Model;

// In the pages' own namespace, so that Style names this class beside System.Web.UI.WebControls.Style.
namespace AlleNex
{
	/// <summary>
	/// The style table. The pictures and CSS classes of a style are kept tab-joined in picsAndCss.
	/// </summary>
	public class Style
	{
		/// <summary>
		/// Supplied by the caller. The insert reuses its open connection, or opens one if none is
		/// open yet.
		/// </summary>
		private DbHelper dbHelper;

		public Style(DbHelper dbHelper)
		{
			this.dbHelper = dbHelper;
		}

		public void Insert(StyleInfo style)
		{
			// Example: if only PicMember "a.gif" and CssMember "m" are set, the result is
			// "a.gif\tm" followed by 52 more tabs, so the string always has 54 slots.
			string picsAndCss = string.Join("\t", new string[] {
				style.PicMember, style.CssMember,
				style.PicDayHot, style.CssDayHot,
				style.PicWeekHot, style.CssWeekHot,
				style.PicHot, style.CssHot,
				style.PicSiteInfo, style.CssSiteInfo,
				style.PicSiteMap, style.CssSiteMap,
				style.PicPoll, style.CssPoll,
				style.PicLink, style.CssLink,
				style.PicHeadline, style.CssHeadline,
				style.PicImgNews, style.CssImgNews,
				style.PicSortNav, style.CssSortNav,
				style.PicHotNews, style.CssHotNews,
				style.PicTopic, style.CssTopic,
				style.PicLeftNav, style.CssLeftNav,
				style.PicSearch, style.CssSearch,
				style.PicModify, style.CssModify,
				style.PicActive, style.CssActive,
				style.PicReg, style.CssReg,
				style.PicFindPass, style.CssFindPass,
				style.PicLogin, style.CssLogin,
				style.PicProfile, style.CssProfile,
				style.PicMemberNews, style.CssMemberNews,
				style.PicMail, style.CssMail,
				style.PicRelate, style.CssRelate,
				style.PicRemarks, style.CssRemarks,
				style.PicRemark, style.CssRemark,
				style.PicReadNews, style.CssReadNews
			});
			// OleDb binds parameters by position, not by name, so this array must follow the order
			// of the markers in the SQL below.
			OleDbParameter[] parms = {
				new OleDbParameter("@name", style.Name),
				new OleDbParameter("@path", style.Path),
				new OleDbParameter("@isdefault", style.Default),
				new OleDbParameter("@picsAndCss", picsAndCss)
			};
			string sql = "insert into style (name, path, isdefault, picsAndCss) values (@name, @path, @isdefault, @picsAndCss)";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql, parms);
		}
	}
}
