/*
 * Moves a site's database and generated script files to the new layout in one pass when an
 * administrator submits the page, and the page only offers this when the configured version is
 * "5.0". Submit_OnClick first pauses the site and copies pending articles out of velvozo_news_nc.
 * It then adds columns, creates the message and friends tables, rebuilds style strings, the
 * post-sort and menu script files and link order, and rewrites the serialized configuration. Every
 * statement goes through the shared dbHelper, which Page_Unload closes. Each schema step branches
 * on DBPicker.SqlVersion between SQL Server syntax and the OLE DB database's syntax.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VELVOZO.Utility;
using VELVOZO.Pages;
using VELVOZO.DAL;
using VELVOZO.Model;

namespace VELVOZO
{
	/// <summary>
	/// 从版本5.0直接升级到5.1
	/// </summary>
	public class Upgrade : BasePage
	{
		/// <summary>
		/// readme holds the instructions and over the finished message; Submit_OnClick swaps them
		/// at the end, while upgraded is only ever hidden here.
		/// </summary>
		public PlaceHolder readme, over;
		public PlaceHolder upgraded;
		/// <summary>
		/// Name for the post category that post2newSort creates; an empty box falls back to a
		/// default name.
		/// </summary>
		public TextBox pSort;
		public Button submit;

		/// <summary>
		/// Runs on every request, postbacks included, so the completion panels start hidden each
		/// time. Any version string other than exactly "5.0" disables the button, so Submit_OnClick
		/// cannot be reached from it.
		/// </summary>
		public void Page_Load(object sender, EventArgs e)
		{
			over.Visible = false;
			upgraded.Visible = false;
			if(ConfigInfo.Ver != "5.0")
			{
				submit.Text = "非5.0版不能升5.1版";
				submit.Enabled = false;
			}
		}

		public override void Page_Unload(object sender, EventArgs e)
		{
			dbHelper.CloseConnection();		// 退出时关闭与数据库的连接
		}

		/// <summary>
		/// Runs the whole migration in a single request, and the order matters. ConvertUncheck
		/// needs the *_nc columns and velvozo_upload.articleid before they are dropped.
		/// post2newSort must fill velvozo_postSort before MakeMenuJs reads it. The configuration is
		/// rewritten last.
		/// </summary>
		public void Submit_OnClick(object sender, EventArgs e)
		{
			ConfigInfo.VelvozoPause = true;	// 暂停站点
			Server.ScriptTimeout = 360000;	// 设置执行的超时时间
			// Pending articles are moved first. It relies on velvozo_upload.articleid, and the
			// code below copies that column into rId and then drops it.
			ConvertUncheck();

			// 0、修改iwms_upload表
			string sql = "alter table velvozo_upload add rId int default 0, rType bit default 0";
			// The defaults cover rows inserted later; the updates that follow set the new columns
			// on existing rows explicitly.
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// Each existing upload keeps its article link, now as rId with rType 0.
			sql = "update velvozo_upload set rId=articleid, rType=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// On SQL Server the column's default constraint has to be removed before the column
			// can be dropped, and the two databases spell a dropped index differently (table.index
			// versus index on table).
			if(DBPicker.SqlVersion)
			{
				DropDefaultValue("velvozo_upload", "articleid");
				sql = "drop index velvozo_upload.articleid";
			}
			else
				sql = "drop index articleid on velvozo_upload";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// Dropped only after its index is gone and its values are copied into rId.
			sql = "alter table velvozo_upload drop column articleid";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);

			// 1、修改iwms_gatherRule表
			sql = "alter table velvozo_gatherRule add makeSummary bit default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// Same pattern as above: add with a default, then set every existing row.
			sql = "update velvozo_gatherRule set makeSummary=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);

			// 3、修改iwms_const表
			sql = "alter table velvozo_const add ncPostNum int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "update velvozo_const set ncPostNum=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);

			// Creates the default post category and writes inc/postSort.js before the menu script
			// is built from the same table.
			post2newSort();
			UpdateCssStyle();
			MakeMenuJs();
			// Runs after the upload and config table changes and is independent of them.
			ResetLinkOrder();

			// 修改iwms_member表
			sql = "alter table velvozo_member add gotMessage bit default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "update velvozo_member set gotMessage=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);

			// 创建新表iwms_msg
			sql = "create table velvozo_msg (";
			sql += "id int identity(1,1) not null constraint PK_velvozo_msg primary key, ";
			sql += "senderId int default 0, ";
			sql += "receiverId int default 0, ";
			sql += "body ntext null, ";
			sql += "sendDate datetime default "+(DBPicker.SqlVersion? "getdate()," : "now(),");
			sql += "unread bit default 0) ";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// Both indexes pair the user column with unread, matching lookups by sender or
			// receiver and read state.
			sql = "create index senderId on velvozo_msg (senderId asc, unread asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "create index receiverId on velvozo_msg (receiverId asc, unread asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);

			// 创建新表iwms_friends
			sql = "create table velvozo_friends (";
			sql += "id int identity(1,1) not null constraint PK_velvozo_friends primary key, ";
			sql += "userId int default 0, ";
			sql += "friendId int default 0 )";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "create index userId on velvozo_friends (userId asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "create index friendId on velvozo_friends (friendId asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);



			// Only the first row is read, but the update further down has no where clause, so
			// every row receives the rewritten configuration.
			sql = "select config from velvozo_config ";
			IDataReader reader = dbHelper.ExecuteReader(CommandType.Text, sql);
			if(reader.Read())
			{
				// name为{langBase, anyoneCanAdd, ...}诸项配置
				Hashtable hasTable = (Hashtable)Serialize.BinDeserializeObject((byte[])reader["config"]);
				reader.Close();

				// langBase must exist and contain alt_added_hours, or the Replace call throws; its
				// [num] placeholder becomes [n], the same token the new pager_title uses.
				NameValueCollection langBase = (NameValueCollection)hasTable["langBase"];
				langBase["alt_added_hours"] = langBase["alt_added_hours"].Replace("[num]", "[n]");
				langBase["pager_title"] = " 第[n]页";
				hasTable["langBase"] = langBase;
				hasTable.Remove("anyoneCanAdd");
				hasTable["googleAjax"] = false;	// 使用Google AjaxApi
				hasTable["postCheck"] = false;	// 单贴审核
				hasTable["staticInSortDir"] = true;	// 生成静态页面在栏目的目录中
				// 敏感词贬字符转换为带分隔符形式
				string[] words = hasTable["remarkHide"].ToString().Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				string postWords = "";
				foreach(string word in words)
				{
					if(postWords.Length > 0)
						postWords += ",";
					postWords += word + "|" + new string('*', word.Length);
				}
				hasTable["postInvalidWords"] = postWords;
				hasTable.Remove("remarkHide");
				// RSS内容
				hasTable["rssFullContent"] = false;
				// 成员最大好友数量&站内短信参数
				hasTable["memberMaxFriends"] = 50;
				hasTable["msgMaxLength"] = 150;
				hasTable["msgKeepNum"] = 5;

				// The parameter class must match the provider that dbHelper uses, so the binary
				// parameter is built per database.
				IDataParameter[] parms;
				if(DBPicker.SqlVersion)
					parms = new SqlParameter[]{new SqlParameter("@config", SqlDbType.Binary)};
				else
					parms = new OleDbParameter[]{new OleDbParameter("@config", OleDbType.Binary)};
				// The whole modified Hashtable is serialized back into one binary value.
				parms[0].Value = Serialize.BinSerializeObject(hasTable);
				sql = "update velvozo_config set config=@config";
				dbHelper.ExecuteNonQuery(CommandType.Text, sql, parms);
			}
			else reader.Close();
			reader = null;

			// Only reached when every statement above succeeded, since none of them are caught.
			readme.Visible = false;
			over.Visible = true;
		}

		// 解如default其默认值
		private void DropDefaultValue(string tableName, string colName)
		{
			if(!DBPicker.SqlVersion)
				return;
			string sql = "declare @name varchar(50) \nselect @name=b.name from syscolumns a,sysobjects b where a.id=object_id('"+tableName+"') and b.id=a.cdefault and a.name='"+colName+"' and b.name like 'DF%' \nexec('alter table "+tableName+" drop constraint '+@name) \n";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
		}

		/// <summary>
		/// 修改CSS样式S配置项，添加新参数
		/// </summary>
		private void UpdateCssStyle()
		{
			// Every style row is loaded, rewritten in memory and saved with AdapterUpdate using
			// the same select, so id is selected alongside picsAndCss.
			string sql = "select id, picsAndCss from velvozo_style";
			DataSet ds = new DataSet();
			dbHelper.AdapterFill(ds, CommandType.Text, sql);
			foreach(DataRow row in ds.Tables[0].Rows)
				row["picsAndCss"] = ConvertCssStyle(row["picsAndCss"].ToString());
			dbHelper.AdapterUpdate(ds, CommandType.Text, sql);
		}

		/// <summary>
		/// Rebuilds a tab-separated style string; strings with fewer than 52 fields are returned
		/// unchanged. Tracing the loops gives fields 2–37, then 40 and 41, then 44–47, then 50 and
		/// 51. That makes 44 fields, without a trailing tab. Fields 0, 1, 38, 39, 42, 43, 48, 49
		/// and any past 51 are left out.
		/// </summary>
		private string ConvertCssStyle(string pac)
		{
			string oldst = pac;
			string[] styles = oldst.Split('\t');
			string newst = "";
			if(styles.Length < 52)
				return pac;
			int i;
			for(i=2;i<38;i++)
				newst += styles[i] + "\t";
			newst += styles[i+2] + "\t" + styles[i+3] + "\t";
			for(i=i+6;i<48;i++)
				newst += styles[i] + "\t";
			newst += styles[i+2] + "\t" + styles[i+3];
			return newst;
		}

		/// <summary>
		/// Writes inc/menuJson.js in UTF-8 as an object keyed by top-level class id. Each value is
		/// a list of [name, url, 0 or 1 for new window] for that class's subclasses. For example:
		/// {"3":[["Sub","list.aspx?cid=7",0]]}. Only classes with cInBar true are loaded, ordered
		/// by orderid, so subclasses hidden from the bar are also left out.
		/// </summary>
		protected void MakeMenuJs()
		{
			int postClassId = 0;
			bool postClassOpenNewWin = false;

			string sql = "select classid, class, parentid, cInBar, curl, newwin, sdir from velvozo_class where cInBar="+DBPicker.SqlTrue+" order by orderid";
			DataTable classTable = new DataTable();
			dbHelper.AdapterFill(classTable, CommandType.Text, sql);
			DataView topClassView = classTable.DefaultView;
			StringBuilder jsContent = new StringBuilder();
			jsContent.Append("{");
			topClassView.AllowDelete = true;
			// The default view is filtered to top-level rows; each subclass view is a separate
			// view on the same table, so its filter does not disturb the outer loop.
			topClassView.RowFilter = "parentid=0";
			for(int i=0; i<topClassView.Count; i++)
			{
				DataRowView aTopClassRow = topClassView[i];
				int topClassId = (int)aTopClassRow["classid"];
				// The top-level class linking to posts.aspx receives the post-sort list below; if
				// several do, the last one wins, and if none do, postClassId stays 0.
				if(aTopClassRow["curl"].ToString() == "posts.aspx")
				{
					postClassId = topClassId;
					postClassOpenNewWin = (bool)aTopClassRow["newwin"];
				}
				DataView subClassView = new DataView(topClassView.Table);
				subClassView.AllowDelete = true;
				subClassView.RowFilter = "parentid="+topClassId;
				// Top-level classes without visible subclasses get no key at all.
				if(subClassView.Count > 0)
				{
					// The first entry follows '{' directly; every later one follows a closing ']'
					// and so needs a comma.
					if(jsContent[jsContent.Length - 1] == ']')
						jsContent.Append(",");
					jsContent.Append("\"");
					jsContent.Append(topClassId);
					jsContent.Append("\":[");
					for(int j=0; j<subClassView.Count; j++)
					{
						string className, classCUrl, classSDir;
						int classId;
						bool classNewWin;
						classCUrl = subClassView[j]["cUrl"].ToString();
						classId = (int)subClassView[j]["classid"];
						className = subClassView[j]["class"].ToString();
						classNewWin = (bool)subClassView[j]["newWin"];
						classSDir = subClassView[j]["sdir"].ToString();
						if(j>0)
							jsContent.Append(",");
						jsContent.Append("[\"");
						jsContent.Append(className);
						jsContent.Append("\",\"");
						// An explicit cUrl wins. Otherwise the link is the static directory
						// (falling back to config.SDir + "/c" + id), then the rewritten form "c7."
						// plus the extension, then "list.aspx?cid=7".
						if(classCUrl.Length > 0)
							jsContent.Append(classCUrl);
						else
						{
							string destination;
							if(config.MakeStatic)
							{
								if(classSDir.Length == 0)
									classSDir = config.SDir + "/c" + classId;
								destination = classSDir;
							}
							else if(config.UrlRewrite)
							{
								destination = "c";
								destination += classId;
								destination += ".";
								destination += config.UrlRewriteExt;
							}
							else
							{
								destination = "list.aspx?cid=";
								destination += classId;
							}
							jsContent.Append(destination);
						}
						jsContent.Append("\",");
						jsContent.Append(classNewWin? "1" : "0");
						jsContent.Append("]");
					}
					jsContent.Append("]");
				}
			}

			// 取新闻参考例栏目为总贴列表例
			if(postClassId > 0)
			{
				if(jsContent[jsContent.Length - 1] == ']')
					jsContent.Append(",");
				jsContent.Append("\"");
				jsContent.Append(postClassId);
				jsContent.Append("\":[");
				sql = "select id, name from velvozo_postSort order by orderid";
				classTable = new DataTable();
				dbHelper.AdapterFill(classTable, CommandType.Text, sql);
				for(int i=0; i<classTable.Rows.Count; i++)
				{
					int postClassId2 = (int)classTable.Rows[i]["id"];
					string postClassName = classTable.Rows[i]["name"].ToString();
					if(i > 0) jsContent.Append(",");
					jsContent.Append("[\"");
					jsContent.Append(postClassName);
					jsContent.Append("\",\"");
					string destination;
					if(config.UrlRewrite)
					{
						destination = "ps";
						destination += postClassId2;
						destination += ".";
						destination += config.UrlRewriteExt;
					}
					else
					{
						destination = "posts.aspx?sid=";
						destination += postClassId2;
					}
					jsContent.Append(destination);
					jsContent.Append("\",");
					jsContent.Append(postClassOpenNewWin? "1":"0");
					jsContent.Append("]");
				}
				jsContent.Append("]");
			}

			jsContent.Append("}");
			WbIO.WriteFile( Server.MapPath("inc/menuJson.js"), jsContent.ToString(), "utf-8");
		}
        
		// 将隐藏内容转存为待审核子系统
		private void ConvertUncheck()
		{
			// 1、取所有未审新闻入临时数组
			string sql = "select articleid from velvozo_news_nc order by articleid asc";
			DataSet myds = new DataSet();
			dbHelper.AdapterFill(myds, CommandType.Text, sql);

			// 2、复制入新闻表
			News news = new News(dbHelper, Server.MapPath(""));
			// Each pending article is copied one by one in ascending id order. The *_nc columns
			// and velvozo_news_nc are dropped only after every copy is done, because InsertUncheck
			// still reads them.
			for(int i=0; i<myds.Tables[0].Rows.Count; i++)
			{
				// Each pending article is loaded from the old pending table by its id before being
				// copied.
				int id = (int)myds.Tables[0].Rows[i]["articleid"];
				NewsInfo newsInfo = news.GetNewsNC(id);
				InsertUncheck(newsInfo);
			}
			// Clears the id list, which is no longer needed once every article is copied.
			myds.Reset();

			// 3、插入待审新闻子表和记录
			// 3.1、修改iwms_upload表
			if(DBPicker.SqlVersion)
			{
				// The *_nc columns can go now, because InsertUncheck has already repointed their
				// rows to the new article ids.
				DropDefaultValue("velvozo_upload", "articleid_nc");
				sql = "drop index velvozo_upload.articleid_nc";
			}
			else
				sql = "drop index articleid_nc on velvozo_upload";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "alter table velvozo_upload drop column articleid_nc";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// 3.2、修改iwms_fixNews表
			if(DBPicker.SqlVersion)
			{
				DropDefaultValue("velvozo_fixnews", "fnewsid_nc");
				sql = "drop index velvozo_fixnews.fnewsid_nc";
			}
			else
				sql = "drop index fnewsid_nc on velvozo_fixnews";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "alter table velvozo_fixnews drop column fnewsid_nc";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// 3.3、修改iwms_pages表
			if(DBPicker.SqlVersion)
			{
				DropDefaultValue("velvozo_pages", "newsid_nc");
				sql = "drop index velvozo_pages.newsid_nc";
			}
			else
				sql = "drop index newsid_nc on velvozo_pages";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "alter table velvozo_pages drop column newsid_nc";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// 3.4、修改iwms_soft表
			DropDefaultValue("velvozo_soft", "passed");
			sql = "alter table velvozo_soft drop column passed";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// 3.5、修改iwms_signIn表
			DropDefaultValue("velvozo_signIn", "passed");
			sql = "alter table velvozo_signIn drop column passed";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);

			// 删除无用表iwms_news_nc
			sql = "drop table velvozo_news_nc";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
		}

		// 变成未审前的插入，审核前news是别条记录的隐藏的备份
		private void InsertUncheck(NewsInfo news)
		{
			int oldNewsId = news.ID;
			// 1、如果栏目号不存在，则跳过本条新闻
			string sql = "select count(*) from velvozo_class where classid="+news.SortID;
			// Articles whose class no longer exists are skipped; their child rows keep pointing at
			// the old pending id.
			if((int)dbHelper.ExecuteScalar(CommandType.Text, sql) < 1)
			{	
				news.ID = 0;	// 使id之倒退
				return;
			}
			// The new row is stored with the negated class id, so class 5 becomes -5.
			news.SortID = -1 * news.SortID;
			// 2、插入到iwms_news表中
			IDataParameter[] parms = GetParameters();
			SetParameters(parms, news);
			// On SQL Server the batch ends with select @id=@@identity, filling the output
			// parameter that SetParameters marked InputOutput.
			sql="insert into velvozo_news (title, content, classid, nKey, dateandtime, author, source, imgNews, titleImg, topicId, memberId, summary, highlight, permitGroups, checkUserId, aUrl, authorEmail, sourceUrl, remarkLink, allowRemark, outerImg, price, markLimit, pageTitle, pollIds, editor) values(@title, @content, @sortid, @key, @addDate, @author, @source, @imgNews, @titleImg, @topicId, @memberId, @summary, @highlight, @permitGroups, @checkUserId, @url, @authorEmail, @sourceUrl, @remarkLink, @allowRemark, @outerImg, @price, @markLimit, @pageTitle, @pollIds, @editor) "+
				(DBPicker.SqlVersion? "select @id=@@identity":"");
			dbHelper.ExecuteNonQuery(CommandType.Text, sql, parms);
			if(DBPicker.SqlVersion)
				news.ID = (int)parms[parms.Length-1].Value;	// 获取新文章的id值
			else
			{
				// Without an identity output, the new row is taken to be the one with the largest
				// articleid. This holds only while nothing else inserts into velvozo_news during
				// the upgrade, which is why the site is paused first.
				sql = "select max(articleid) from velvozo_news";
				news.ID = (int)dbHelper.ExecuteScalar(CommandType.Text, sql);
			}
			// 3、更新相关的从表
			sql = "update velvozo_pages set newsId="+news.ID+" where newsId_nc="+oldNewsId;
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			// Soft rows are matched by newsId with passed=0 and marked passed, unlike the other
			// child tables, which use a separate *_nc column.
			sql = "update velvozo_soft set newsId="+news.ID+", passed="+DBPicker.SqlTrue+" where newsId="+oldNewsId+" and passed=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "update velvozo_fixNews set fNewsId="+news.ID+" where fNewsId_nc="+oldNewsId;
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "update velvozo_upload set articleid="+news.ID+" where articleid_nc="+oldNewsId;
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
		}	

		/// <summary>
		/// Creates one category named from pSort and moves every post with sortId 0 into it. The
		/// new id is taken as max(id) of the table. Both counts are read before the move, because
		/// afterwards no post has sortId 0. For example, 40 root posts out of 120 give postNum 120
		/// and postRootNum 40.
		/// </summary>
		private void post2newSort()
		{
			if(pSort.Text.Length == 0)
				pSort.Text = "其它";

			string sql;
			int newSortId = 0;
			int rootNum, allNum;
			// 1、创建分类表，将栏目中之推贴放入其中
			PostSortInfo postSort = new PostSortInfo();
			PostSort postSortDal = new PostSort(dbHelper);
			postSort.Name = pSort.Text;
			postSort.Intro = "";
			postSortDal.Insert(postSort);
			// 2、取得默认分类的ID并将post结构中sortId为0的改为其值
			// 获取分类项的最大ID值
			sql = "select max(id) from velvozo_postSort";
			IDataReader reader = dbHelper.ExecuteReader(CommandType.Text, sql);
			if(reader.Read())
			{
				newSortId = (int)reader[0];
			}
			reader.Close();

			// 获取贴子的根贴数和总数
			sql = "select count(*) from velvozo_post where sortId=0 and pid=0";
			rootNum = (int)dbHelper.ExecuteScalar(CommandType.Text, sql);
			sql = "select count(*) from velvozo_post where sortId=0";
			allNum = (int)dbHelper.ExecuteScalar(CommandType.Text, sql);
	
			// 转存老栏目和新建分类的关联
			sql = "update velvozo_post set sortId="+newSortId+" where sortId=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "update velvozo_postSort set postNum="+allNum+", postRootNum="+rootNum+" where id="+newSortId;
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			
			// Rewritten here so the script file includes the category just created.
			MakePostJs();
		}

		/// <summary>
		/// Writes inc/postSort.js in the site charset as post.sorts=[[id,"name","intro"],...]; with
		/// no categories the file is written empty. Names go through WbText.EncodeQuot, while the
		/// intro escapes only double quotes.
		/// </summary>
		protected void MakePostJs()
		{
			string sql = "select id, name, intro from velvozo_postSort order by orderid";
			DataTable myDataTable = new DataTable();
			dbHelper.AdapterFill(myDataTable, CommandType.Text, sql);
			DataRow aDataRow;
			StringBuilder jsContent = new StringBuilder();
			for(int i=0; i<myDataTable.Rows.Count; i++)
			{
				aDataRow = myDataTable.Rows[i];
				if(jsContent.Length > 0)
					jsContent.Append(",");
				jsContent.Append("[");
				jsContent.Append(aDataRow["id"].ToString());
				jsContent.Append(",\"");
				jsContent.Append(WbText.EncodeQuot(aDataRow["name"].ToString()));
				jsContent.Append("\",\"");
				jsContent.Append(aDataRow["intro"].ToString().Replace("\"", "\\\""));
				jsContent.Append("\"]");
			}
			if(jsContent.Length > 0)
			{
				jsContent.Insert(0, "post.sorts=[");
				jsContent.Append("];");
			}
			WbIO.WriteFile( Server.MapPath("inc/postSort.js"), jsContent.ToString(), config.Charset);
		}

		// 重编排友情链接的序号
		public void ResetLinkOrder()
		{
			// 清除未批复的链接的序号
			string sql = "update velvozo_link set orderid=0 where passed=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, sql);
			sql = "select id, orderid from velvozo_link where passed="+DBPicker.SqlTrue+" order by orderid asc";
			DataSet ds = new DataSet();
			dbHelper.AdapterFill(ds, CommandType.Text, sql);
			for(int i=0; i<ds.Tables[0].Rows.Count; i++)
			{
				ds.Tables[0].Rows[i]["orderid"] = i;
			}
			// Saved through the same select, which includes id so the changed rows can be written
			// back.
			dbHelper.AdapterUpdate(ds, CommandType.Text, sql);
		}

		private IDataParameter[] GetParameters()
		{
			IDataParameter[] parms;
			if(DBPicker.SqlVersion)
			{
				parms = new SqlParameter[]
					{
						new SqlParameter("@title", SqlDbType.NVarChar, 200),
						new SqlParameter("@content", SqlDbType.NText),
						new SqlParameter("@sortID", SqlDbType.Int),
						new SqlParameter("@key", SqlDbType.NVarChar, 255),
						new SqlParameter("@addDate", SqlDbType.DateTime),
						new SqlParameter("@author", SqlDbType.NVarChar, 50),
						new SqlParameter("@source", SqlDbType.NVarChar, 50),
						new SqlParameter("@imgNews", SqlDbType.Bit),
						new SqlParameter("@titleImg", SqlDbType.NVarChar, 200),
						new SqlParameter("@topicId", SqlDbType.Int),
						new SqlParameter("@memberId", SqlDbType.Int),
						new SqlParameter("@summary", SqlDbType.NText),
						new SqlParameter("@highlight", SqlDbType.Bit),
						new SqlParameter("@permitGroups", SqlDbType.NVarChar, 255),
						new SqlParameter("@checkUserId", SqlDbType.Int),
						new SqlParameter("@url", SqlDbType.NVarChar,255),
						new SqlParameter("@authorEmail", SqlDbType.NVarChar, 100),
						new SqlParameter("@sourceUrl", SqlDbType.NVarChar, 255),
						new SqlParameter("@remarkLink", SqlDbType.Bit),
						new SqlParameter("@allowRemark", SqlDbType.Bit),
						new SqlParameter("@outerImg", SqlDbType.Bit),
						new SqlParameter("@price", SqlDbType.Int),
						new SqlParameter("@markLimit", SqlDbType.Int),
						new SqlParameter("@pageTitle", SqlDbType.NText),
						new SqlParameter("@pollIds", SqlDbType.NVarChar, 255),
						new SqlParameter("@editor", SqlDbType.NVarChar, 100),
						new SqlParameter("@id",SqlDbType.Int)
					};
			}
			else
			{
				parms = new OleDbParameter[]
					{
						new OleDbParameter("@title", OleDbType.VarChar, 200),
						new OleDbParameter("@content", OleDbType.LongVarChar),
						new OleDbParameter("@sortID", OleDbType.Integer),
						new OleDbParameter("@key", OleDbType.VarChar, 255),
						new OleDbParameter("@addDate", OleDbType.Date),
						new OleDbParameter("@author", OleDbType.VarChar, 50),
						new OleDbParameter("@source", OleDbType.VarChar, 50),
						new OleDbParameter("@imgNews", OleDbType.Boolean),
						new OleDbParameter("@titleImg", OleDbType.VarChar, 200),
						new OleDbParameter("@topicId", OleDbType.Integer),
						new OleDbParameter("@memberId", OleDbType.Integer),
						new OleDbParameter("@summary", OleDbType.LongVarChar),
						new OleDbParameter("@highlight", OleDbType.Boolean),
						new OleDbParameter("@permitGroups", OleDbType.VarChar, 255),
						new OleDbParameter("@checkUserId", OleDbType.Integer),
						new OleDbParameter("@url", OleDbType.VarChar,255),
						new OleDbParameter("@authorEmail", OleDbType.VarChar, 100),
						new OleDbParameter("@sourceUrl", OleDbType.VarChar, 255),
						new OleDbParameter("@remarkLink", OleDbType.Boolean),
						new OleDbParameter("@allowRemark", OleDbType.Boolean),
						new OleDbParameter("@outerImg", OleDbType.Boolean),
						new OleDbParameter("@price", OleDbType.Integer),
						new OleDbParameter("@markLimit", OleDbType.Integer),
						new OleDbParameter("@pageTitle", OleDbType.LongVarChar),
						new OleDbParameter("@pollIds", OleDbType.VarChar, 255),
						new OleDbParameter("@editor", OleDbType.VarChar, 100),
						new OleDbParameter("@id",OleDbType.Integer)
					};
			}
			
			return parms;
		}

		private void SetParameters(IDataParameter[] parms, NewsInfo news)
		{
			parms[0].Value = news.Title;
			if(news.Content.Length > 0)
				parms[1].Value = news.Content;
			else
				parms[1].Value = DBNull.Value;
			parms[2].Value = news.SortID;
			if(news.Key.Length > 0)
				parms[3].Value = news.Key;
			else
				parms[3].Value = DBNull.Value;
			if(news.AddDate == DateTime.MinValue)
				parms[4].Value = DateTime.Now;
			else
				parms[4].Value = news.AddDate;
			if(news.Author.Length > 0)
				parms[5].Value = news.Author;
			else
				parms[5].Value = DBNull.Value;
			if(news.Source.Length > 0)
				parms[6].Value = news.Source;
			else
				parms[6].Value = DBNull.Value;
			parms[7].Value = news.ImgNews;
			if(news.TitleImg.Length > 0)
				parms[8].Value = news.TitleImg;
			else
				parms[8].Value = DBNull.Value;
			parms[9].Value = news.TopicID;
			parms[10].Value = news.MemberID;
			if(news.Summary.Length > 0)
				parms[11].Value = news.Summary;
			else
				parms[11].Value = DBNull.Value;
			parms[12].Value = news.Highlight;
			if(news.PermitGroups.Length > 0)
				parms[13].Value = news.PermitGroups;
			else
				parms[13].Value = DBNull.Value;
			parms[14].Value = news.CheckUserID;
			if(news.Url.Length > 0)
				parms[15].Value = news.Url;
			else
				parms[15].Value = DBNull.Value;
			if(news.AuthorEmail.Length > 0)
				parms[16].Value = news.AuthorEmail;
			else
				parms[16].Value = DBNull.Value;
			if(news.SourceUrl.Length > 0)
				parms[17].Value = news.SourceUrl;
			else
				parms[17].Value = DBNull.Value;
			parms[18].Value = news.RemarkLink;
			parms[19].Value = news.AllowRemark;
			parms[20].Value = news.OuterImg;
			parms[21].Value = news.Price;
			parms[22].Value = news.MarkLimit;
			string pageTitleStr = WbText.ArrayListToString(news.PageTitle, '\t');
			if(pageTitleStr.Length > 0)
				parms[23].Value = pageTitleStr;
			else
				parms[23].Value = DBNull.Value;
			if(news.PollIds.Length > 0)
				parms[24].Value = news.PollIds;
			else
				parms[24].Value = DBNull.Value;
			if(news.Editor.Length > 0)
				parms[25].Value = news.Editor;
			else
				parms[25].Value = DBNull.Value;
			parms[26].Value = news.ID;
			if(DBPicker.SqlVersion)
				parms[26].Direction = ParameterDirection.InputOutput;
		}
	}
}
