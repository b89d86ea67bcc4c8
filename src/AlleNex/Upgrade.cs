/*
 * An ASP.NET page that upgrades an existing site database and its stored settings to a newer
 * layout when the submit button is clicked. Page_Load hides both result panels on every request.
 * Submit_OnClick first checks whether aClass already has a staticPages column; if it does, it
 * shows the already-upgraded panel and stops. Otherwise it rewrites the serialized config
 * Hashtable in Aconfig and runs a fixed sequence of ALTER, CREATE and UPDATE statements through
 * the shared dbHelper. It then inserts a style row filled by GetStyleValue, numbers the gather
 * rules, and shows the finished panel. Page_Unload closes the dbHelper connection after each
 * request.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using AlleNex.Pages;
using AlleNex.DAL;
using AlleNex.Model;

namespace AlleNex
{
	public class Upgrade : BasePage
	{
		public HtmlTable readme;
		public HtmlTable over;
		public HtmlTable upgraded;
		public Button submit;
		public Literal msg;

		public TextBox uploadPerday;

		public void Page_Load(object sender, EventArgs e)
		{
			// Hidden on every request so that a panel shows only when the click handler in this
			// same request turns it on.
			over.Visible=false;
			upgraded.Visible=false;
			if(!Page.IsPostBack)
			{
				// The existing onclick text is kept and doupgrade is appended to it. This runs
				// only on the first request, so postbacks do not append it again.
				submit.Attributes["onclick"] = submit.Attributes["onclick"] + "doupgrade(this);";
			}
		}

		public override void Page_Unload(object sender, EventArgs e)
		{
			dbHelper.CloseConnection();
		}

		public CheckBox velvozoStyle;

		public void Submit_OnClick(object sender, EventArgs e)
		{
			// ScriptTimeout is in seconds, so the long run of schema changes gets a large
			// allowance.
			Server.ScriptTimeout = 360000;//设置脚本超时值
			//判断产品是否已升级过
			string strSql;
			DataSet ds = new DataSet();

			// One row is enough to get the column list. staticPages is added further down in this
			// method, so finding it means the upgrade already ran.
			strSql = "select top 1 * from aClass";
			dbHelper.AdapterFill(ds, CommandType.Text, strSql);
			DataTable dt = ds.Tables[0];
			foreach(DataColumn dc in dt.Columns)
				if(dc.ColumnName.ToLower() == "staticpages")
				{
					upgraded.Visible=true;
					readme.Visible=false;
					return;
				}

			// Cleared so the same DataSet can be refilled with the gather rules later.
			ds.Reset();
			strSql = "select config from Aconfig ";
			Hashtable ht;
			IDataReader dr = dbHelper.ExecuteReader(CommandType.Text, strSql);
			if(dr.Read())
			{
				// The config column holds a binary-serialized Hashtable. The reader is closed
				// before the update so the connection can take the next command.
				ht = (Hashtable)Serialize.BinDeserializeObject((byte[])dr["config"]);
				dr.Close();

				// The keys below are set whether or not they already exist, so earlier values for
				// them are replaced.
				ht["titleImgCrop"]=true;

				ht["sideAd"]="";				//左旁栏广告
				ht["topAd"]="";				//头部广告
				ht["footAd"]="";				//尾部广告

				ht["downSwf"]=false;

				if(ht.ContainsKey("loginVerify"))ht.Remove("loginVerify");

				ht["newHours1"]=12;
				ht["newHours2"]=24;
				ht["newHours3"]=48;

				ht["popMenu"]=true;		//弹出菜单

				ht["headlineImgWidth"]=120;

				OleDbParameter []odps = {
											new OleDbParameter("@config", OleDbType.Binary)
									   };
				// There is no WHERE clause, so every Aconfig row gets the settings read from the
				// first row.
				strSql = "update aconfig set config=@config";
				odps[0].Value = Serialize.BinSerializeObject(ht);
				dbHelper.ExecuteNonQuery(CommandType.Text, strSql, odps);
			}
			else
				dr.Close();
			dr=null;

			// Order matters: the column is added and zeroed, then set to 1 where onepage is 1 or
			// -1, and only then is onepage dropped. For example, a row with onepage=-1 ends with
			// staticPages=1, and one with onepage=0 ends with 0.
			strSql = "alter table aclass add staticPages int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);
			strSql = "update aclass set staticPages=0";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);
			strSql = "update aclass set staticPages=1 where onepage in (1,-1)";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);
			strSql = "alter table aclass drop column onepage";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			strSql = "create index dateandtime on article (dateandtime asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			//增加广告字段
			strSql = "alter table aclass add sideAd ntext null, topAd ntext null, footAd ntext null,"+
						" newsSideAd ntext null, newsTopAd ntext null, newsFootAd ntext null";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);


			//增加广告分组表及广告表
			strSql = "create table aAdvGroup (";
			strSql = strSql + "gid int identity(1,1) not null constraint PK_aAdvGroup primary key, ";			
			strSql = strSql + "gname nvarchar(100) null, ";
			strSql = strSql + "width int default 0, ";
			strSql = strSql + "height int default 0, ";
			strSql = strSql + "css ntext null )";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			strSql = "create table aAdvs (";
			strSql = strSql + "id int identity(1,1) not null constraint PK_aAdvs primary key, ";			
			strSql = strSql + "name nvarchar(100) null, ";
			strSql = strSql + "code ntext null, ";
			strSql = strSql + "weight int default 0, ";
			strSql = strSql + "groupid int default 0, ";
			strSql = strSql + "hits int default 0 )";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			//增加栏目访问IP权限限制
			strSql = "alter table aclass add permitIp ntext null";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			//修改groups表，增加每日上传文件大小字段
			strSql = "alter table groups add uploadPerday int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			//为所有组设置每日上传文件大小
			int perday;
			// TryParse leaves perday at 0 when the box is empty or not a number, so input such as
			// "abc" gives every group uploadPerday=0.
			int.TryParse(uploadPerday.Text, out perday);
			strSql = "update groups set uploadPerday = " + perday;
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			//建立一个日志表 uploadLog
			//这个表的应用：统计单日上传文件大小
			strSql = "create table uploadLog (";
			strSql = strSql + "id int identity(1,1) not null constraint PK_uploadLog primary key, ";			
			strSql = strSql + "userid int default 0, ";
			// SqlVersion selects getdate() for SQL Server and now() for the other engine as the
			// column default.
			if(config.SqlVersion)
				strSql = strSql + "uploadDate datetime default getdate(),";
			else
				strSql = strSql + "uploadDate datetime default now(),";
			strSql = strSql + "num int default 0 )";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			// Clears the default flag on every existing style so the style inserted below is the
			// only default.
			if(velvozoStyle.Checked)
			{
				strSql = "update style set isdefault=0";
				dbHelper.ExecuteNonQuery(CommandType.Text, strSql);
			}

			//iwms风格
			Style sDal = new Style(dbHelper);
			StyleInfo sInfo = new StyleInfo();
			sInfo.Name = "iwms风格";
			sInfo.Path = "style/velvozo/";
			sInfo.Default = (velvozoStyle.Checked);
			// Fills the picture and CSS fields before the row is inserted.
			GetStyleValue(sInfo);
			sDal.Insert(sInfo);
			sDal=null;
			sInfo=null;

			if(velvozoStyle.Checked)
			{
				//所有栏目使用该风格
				Int32 styleId = 0;
				strSql = "select max(id) from style";
				// Takes the highest style id, which is the row just inserted when ids increase.
				// Every class is then pointed at it.
				styleId = (Int32)dbHelper.ExecuteScalar(CommandType.Text, strSql);

				strSql = "update aclass set styleid=" + styleId;
				dbHelper.ExecuteNonQuery(CommandType.Text, strSql);
			}

			//数据库字段更改
			if(config.SqlVersion)
			{
				// Logo is widened only on the SQL Server branch.
				strSql = "alter table aclass alter column logo nvarchar(2000) null";
				dbHelper.ExecuteNonQuery(CommandType.Text, strSql);
			}

			strSql = "alter table groups alter column allowSorts ntext null";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			//修改采集数据库表结构
			//建立agatherdbrule

			//新加排序列,按现有顺序编号
			strSql = "alter table aGatherRule add orderId int default 0";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			strSql = "create index orderId on aGatherRule (orderId asc)";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			// Each rule is numbered 1..n in the order the select returns it, and AdapterUpdate
			// writes the rows back using the same query. For example, three rules get orderId 1, 2
			// and 3.
			strSql = "select * from aGatherRule";
			dbHelper.AdapterFill(ds, CommandType.Text, strSql);
			for(int i = 0; i < ds.Tables[0].Rows.Count; i++)
			{
				ds.Tables[0].Rows[i]["orderId"] = i+1;
			}
			dbHelper.AdapterUpdate(ds, CommandType.Text, strSql);
			ds.Reset();

			//建表
			strSql = "create table aGatherDbRule (";
			strSql = strSql + "id int identity(1,1) not null constraint PK_aGatherDbRule primary key, ";			
			strSql = strSql + "name nvarchar(100) null, ";
			strSql = strSql + "dbString nvarchar(255) null, ";
			strSql = strSql + "tableName nvarchar(100) null, ";
			strSql = strSql + "titleColumn nvarchar(100) null, ";
			strSql = strSql + "contentColumn nvarchar(100) null, ";
			strSql = strSql + "dateColumn nvarchar(100) null, ";
			strSql = strSql + "authorColumn nvarchar(100) null, ";
			strSql = strSql + "sourceColumn nvarchar(100) null, ";
			strSql = strSql + "hitColumn nvarchar(100) null, ";
			strSql = strSql + "orderColumn nvarchar(100) null, ";
			strSql = strSql + "gatherNum int default 0, ";
			strSql = strSql + "pageTag nvarchar(100) null, ";
			strSql = strSql + "filter nvarchar(100) null,  ";
			strSql = strSql + "orderAsc bit default 0, ";
			strSql = strSql + "passed bit default 0) ";
			dbHelper.ExecuteNonQuery(CommandType.Text, strSql);

			// Reached only if none of the statements above threw.
			over.Visible=true;
			readme.Visible=false;
		}

		/// <summary>
		/// Every picture path is set empty and most CSS classes are set empty. Only the day-hot,
		/// headline, image-news and sort-nav sections get class names.
		/// </summary>
		private void GetStyleValue(StyleInfo style)
		{
			//先设置默认样式
			style.PicMember = "";
			style.CssMember = "";
			style.PicDayHot = "";
			style.CssDayHot = "dayhot";
			style.PicWeekHot = "";
			style.CssWeekHot = "";
			style.PicHot = "";
			style.CssHot = "";
			style.PicSiteInfo = "";
			style.CssSiteInfo = "";
			style.PicSiteMap = "";
			style.CssSiteMap = "";
			style.PicPoll = "";
			style.CssPoll = "";
			style.PicLink = "";
			style.CssLink = "";
			style.PicHeadline = "";
			style.CssHeadline = "headline";
			style.PicImgNews = "";
			style.CssImgNews = "imgnews";
			style.PicSortNav = "";
			style.CssSortNav = "sortnav";
			style.PicHotNews = "";
			style.CssHotNews = "";
			style.PicTopic = "";
			style.CssTopic = "";

			style.PicLeftNav = "";
			style.CssLeftNav = "";

			style.PicSearch = "";
			style.CssSearch = "";
			style.PicModify = "";
			style.CssModify = "";
			style.PicActive = "";
			style.CssActive = "";
			style.PicReg = "";
			style.CssReg = "";
			style.PicFindPass = "";
			style.CssFindPass = "";
			style.PicLogin = "";
			style.CssLogin = "";
			style.PicProfile = "";
			style.CssProfile = "";
			style.PicMemberNews = "";
			style.CssMemberNews = "";
			style.PicMail = "";
			style.CssMail = "";
			style.PicRelate = "";
			style.CssRelate = "";
			style.PicRemarks = "";
			style.CssRemarks = "";
			style.PicRemark = "";
			style.CssRemark = "";
			style.PicReadNews = "";
			style.CssReadNews = "";
		}
	}
}
