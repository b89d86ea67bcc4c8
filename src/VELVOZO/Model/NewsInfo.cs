/*
 * Holds one article as plain public fields. Every string starts as "", PageTitle starts as an
 * empty list, and AddDate starts as DateTime.MinValue. A new object therefore holds no null in
 * these fields, and GetNewsNC only overwrites them.
 */
using System;
using System.Collections;

namespace VELVOZO.Model
{
	/// <summary>
	/// 一篇文章
	/// </summary>
	public class NewsInfo
	{
		public int ID;
		public int SortID;
		public string Title = "";
		public string Content = "";
		public string Key = "";
		/// <summary>
		/// DateTime.MinValue stands for "no date". GetNewsNC uses the same value for a NULL column.
		/// </summary>
		public DateTime AddDate = DateTime.MinValue;
		public string Author = "";
		public string Source = "";
		public bool ImgNews;
		public string TitleImg = "";
		public int TopicID;
		public int MemberID;
		public string Summary = "";
		public bool Highlight;
		public string PermitGroups = "";
		public int CheckUserID;
		public string Url = "";
		public string AuthorEmail = "";
		public string SourceUrl = "";
		public bool RemarkLink;
		public bool AllowRemark;
		public bool OuterImg;
		public int Price;
		public int MarkLimit;
		/// <summary>
		/// 各分页的标题
		/// </summary>
		public ArrayList PageTitle = new ArrayList();
		public string PollIds = "";
		public string Editor = "";
	}
}
