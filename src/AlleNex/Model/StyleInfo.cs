/*
 * Holds one style's name, folder and default flag, plus a picture and a CSS class for each of 27
 * page blocks. Style.Insert writes the name, folder and flag to their own columns and packs the 54
 * block values into one tab-joined column.
 */
namespace AlleNex.Model
{
	/// <summary>
	/// A style of the site: its name, its folder, whether it is the default, and the picture and CSS
	/// class of each block.
	/// </summary>
	public class StyleInfo
	{
		/// <summary>
		/// Name goes to the name column, Path to path, and Default to isdefault.
		/// </summary>
		public string Name = "";
		public string Path = "";
		public bool Default;

		/// <summary>
		/// From here on, the fields come in picture/CSS pairs, one pair per block, in the same
		/// order Style.Insert joins them. Moving or adding a pair means changing that join in step.
		/// A value must not contain a tab, since a tab separates the slots.
		/// </summary>
		public string PicMember = "";
		public string CssMember = "";
		public string PicDayHot = "";
		public string CssDayHot = "";
		public string PicWeekHot = "";
		public string CssWeekHot = "";
		public string PicHot = "";
		public string CssHot = "";
		public string PicSiteInfo = "";
		public string CssSiteInfo = "";
		public string PicSiteMap = "";
		public string CssSiteMap = "";
		public string PicPoll = "";
		public string CssPoll = "";
		public string PicLink = "";
		public string CssLink = "";
		public string PicHeadline = "";
		public string CssHeadline = "";
		public string PicImgNews = "";
		public string CssImgNews = "";
		public string PicSortNav = "";
		public string CssSortNav = "";
		public string PicHotNews = "";
		public string CssHotNews = "";
		public string PicTopic = "";
		public string CssTopic = "";
		public string PicLeftNav = "";
		public string CssLeftNav = "";
		public string PicSearch = "";
		public string CssSearch = "";
		public string PicModify = "";
		public string CssModify = "";
		public string PicActive = "";
		public string CssActive = "";
		public string PicReg = "";
		public string CssReg = "";
		public string PicFindPass = "";
		public string CssFindPass = "";
		public string PicLogin = "";
		public string CssLogin = "";
		public string PicProfile = "";
		public string CssProfile = "";
		public string PicMemberNews = "";
		public string CssMemberNews = "";
		public string PicMail = "";
		public string CssMail = "";
		public string PicRelate = "";
		public string CssRelate = "";
		public string PicRemarks = "";
		public string CssRemarks = "";
		public string PicRemark = "";
		public string CssRemark = "";
		public string PicReadNews = "";
		public string CssReadNews = "";
	}
}
