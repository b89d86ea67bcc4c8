/*
 * Reads one pending article from velvozo_news_nc by its articleid and copies each column onto a
 * new NewsInfo. Text, Number and Flag turn a NULL column into "", 0 or false. A NULL date becomes
 * DateTime.MinValue. The reader is closed in the finally block whether a row is found, no row
 * exists, or a conversion throws.
 */
using System;
using System.Collections;
using System.Data;
using VELVOZO.Model;

namespace VELVOZO.DAL
{
	/// <summary>
	/// 文章表
	/// </summary>
	public class News
	{
		private DbHelper dbHelper;
		private string path;	// 站点的物理路径

		public News(DbHelper dbHelper, string path)
		{
			this.dbHelper = dbHelper;
			this.path = path;
		}

		/// <summary>
		/// 读取一篇待审文章（velvozo_news_nc）；没有该文章时返回 null
		/// </summary>
		public NewsInfo GetNewsNC(int id)
		{
			// The id goes in as a parameter, so the SQL text stays the same for every id.
			IDataParameter[] parms = { dbHelper.CreateParameter("@id", id) };
			IDataReader reader = dbHelper.ExecuteReader(CommandType.Text, "select * from velvozo_news_nc where articleid=@id", parms);
			try
			{
				// No matching row gives null. The finally block still closes the reader.
				if(!reader.Read())
					return null;
				NewsInfo news = new NewsInfo();
				news.ID = Number(reader["articleid"]);
				news.SortID = Number(reader["classid"]);
				news.Title = Text(reader["title"]);
				news.Content = Text(reader["content"]);
				news.Key = Text(reader["nKey"]);
				// NULL gives DateTime.MinValue, the same value NewsInfo starts with, so callers
				// can test one value for "no date".
				news.AddDate = reader["dateandtime"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(reader["dateandtime"]);
				news.Author = Text(reader["author"]);
				news.Source = Text(reader["source"]);
				news.ImgNews = Flag(reader["imgNews"]);
				news.TitleImg = Text(reader["titleImg"]);
				news.TopicID = Number(reader["topicId"]);
				news.MemberID = Number(reader["memberId"]);
				news.Summary = Text(reader["summary"]);
				news.Highlight = Flag(reader["highlight"]);
				news.PermitGroups = Text(reader["permitGroups"]);
				news.CheckUserID = Number(reader["checkUserId"]);
				news.Url = Text(reader["aUrl"]);
				news.AuthorEmail = Text(reader["authorEmail"]);
				news.SourceUrl = Text(reader["sourceUrl"]);
				news.RemarkLink = Flag(reader["remarkLink"]);
				news.AllowRemark = Flag(reader["allowRemark"]);
				news.OuterImg = Flag(reader["outerImg"]);
				news.Price = Number(reader["price"]);
				news.MarkLimit = Number(reader["markLimit"]);
				// The page titles are kept in one column as tab-separated text, e.g. "Intro\tPart
				// 2" gives two list entries.
				string pageTitle = Text(reader["pageTitle"]);
				// "".Split('\t') would give one empty entry, so an empty column keeps NewsInfo's
				// empty list instead.
				if(pageTitle.Length > 0)
					news.PageTitle = new ArrayList(pageTitle.Split('\t'));
				news.PollIds = Text(reader["pollIds"]);
				news.Editor = Text(reader["editor"]);
				return news;
			}
			finally
			{
				reader.Close();
			}
		}

		private static string Text(object value)
		{
			return value == DBNull.Value ? "" : value.ToString();
		}

		/// <summary>
		/// Any non-NULL value goes through Convert.ToInt32, so a number outside the Int32 range
		/// throws OverflowException.
		/// </summary>
		private static int Number(object value)
		{
			return value == DBNull.Value ? 0 : Convert.ToInt32(value);
		}

		private static bool Flag(object value)
		{
			// The && stops before Convert.ToBoolean when the value is DBNull, because that call
			// would throw InvalidCastException on DBNull.
			return value != DBNull.Value && Convert.ToBoolean(value);
		}
	}
}
