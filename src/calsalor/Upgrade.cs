/*
 * Brings an existing database up to a newer schema when the button is clicked, changing only what
 * is missing, so a second click reports every step as already done. DBPicker.SqlVersion picks the
 * branch. The Access branch inspects the schema through OleDb GetSchema on short-lived connections
 * of its own. The SQL Server branch counts rows in syscolumns and sysobjects through dbHelper.
 * Both branches append one HTML fragment per step to litMsg through Msg, and dbHelper's connection
 * is closed when the page unloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using calsalor.DAL;
using calsalor.Pages;
using System.Data.OleDb;

namespace calsalor
{
    /// <summary>
    /// Upgrades the database in place: adds IsSlide to calsalor_news and creates calsalor_slides and
    /// calsalor_imgList if they are missing. It reports each step in litMsg.
    /// </summary>
    public class Upgrade : BasePage
    {
        public Button submit;
        /// <summary>
        /// Msg appends to this literal rather than replacing its text, so all messages from one
        /// click appear together in the order the steps ran.
        /// </summary>
        public Literal litMsg;

        #region Page_Load
        /// <summary>
        /// 装载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Page_Load(Object sender, EventArgs e)
        {

        }
        #endregion

        #region ACCESSUPDATE
        /// <summary>
        /// 更新ACCESS数据库
        /// </summary>
        private void ACCESSUPDATE()
        {
            string Sql = string.Empty;
            // cItemList first holds the column names of calsalor_news, then the table names of the
            // database; Sql is reused for both CREATE statements.
            List<string> cItemList = null;
            //通过表名获取所有字段名称
            cItemList = GetAccessTableFieldName("calsalor_news");
            //判断该表是否存在某字段
            if (!cItemList.Contains("IsSlide"))
            {
                //增加新字段
                dbHelper.ExecuteNonQuery(CommandType.Text, "alter table calsalor_news add IsSlide int default 0");
                // Sets IsSlide to 0 on every existing row explicitly, rather than depending on how
                // the ALTER filled rows that already existed.
                dbHelper.ExecuteNonQuery(CommandType.Text, "Update calsalor_news set IsSlide=0");
                Msg("表wqcms_news添加字段IsSlide，升级完成！<br/>");
            }
            else
            {
                Msg("表wqcms_news已添加字段IsSlide<br/>");
            }
            cItemList.Clear();
            // The table list is read once and used for both checks below, so it is not refreshed
            // after calsalor_slides is created. List.Contains compares names exactly, case
            // included.
            cItemList = GetAccessTableName();
            if (!cItemList.Contains("calsalor_slides"))
            {
                // COUNTER(1,1) is an Access autonumber that starts at 1 and steps by 1. Every
                // setting column is text(50), while SClassID is short (16-bit), unlike the int
                // used in the SQL Server version.
                Sql = "CREATE TABLE [calsalor_slides] (\r\n" +
                    "\t[ID] COUNTER(1,1) PRIMARY KEY,\r\n" +
                    "\t[BindID] text(50) ,\r\n" +
                    "\t[Pattern] text(50) ,\r\n" +
                    "\t[Times] text(50) ,\r\n" +
                    "\t[Triggers] text(50),\r\n" +
                    "\t[Width] text(50),\r\n" +
                    "\t[Height] text(50),\r\n" +
                    "\t[TextHeight] text(50),\r\n" +
                    "\t[Duration] text(50),\r\n" +
                    "\t[Direction] text(50),\r\n" +
                    "\t[Easing] text(50),\r\n" +
                    "\t[Less] text(50),\r\n" +
                    "\t[Chip] text(50),\r\n" +
                    "\t[Type] text(50),\r\n" +
                    "\t[Pads] text(50),\r\n" +
                    "\t[TextWidth] text(50),\r\n" +
                    "\t[Gray] text(50),\r\n" +
                    "\t[Direct] text(50),\r\n" +
                    "\t[Turn] text(50),\r\n" +
                    "\t[Auto] text(50),\r\n" +
                    "\t[Wrap] text(50),\r\n" +
                    "\t[Indexs] text(50),\r\n" +
                    "\t[Delay] text(50),\r\n" +
                    "\t[SClassID] short \r\n" +
                    ")";
                // The DDL runs through dbHelper, while the existence checks above open separate
                // OleDb connections on DBPicker.DbString.
                dbHelper.ExecuteNonQuery(CommandType.Text, Sql);
                Msg("数据库添加wqcms_slides表，升级完成！<br/>");
            }
            else
            {
                Msg("数据库已添加wqcms_slides表！<br/>");
            }
            //添加表wqcms_imgList
            if (!cItemList.Contains("calsalor_imgList"))
            {
                // Memo holds long text beyond text(255); newsID is a 32-bit int as in the SQL
                // Server table.
                Sql = "CREATE TABLE [calsalor_imgList](\r\n" +
                    "\t[imgID] COUNTER(1,1) PRIMARY KEY,\r\n" +
                    "\t[newsID] int,\r\n" +
                    "\t[imgPath] text(255),\r\n" +
                    "\t[iTitle] text(255),\r\n" +
                    "\t[iRemark] Memo,\r\n" +
                    "\t[iAddTime] datetime\r\n" +
                    ")";
                dbHelper.ExecuteNonQuery(CommandType.Text, Sql);
                Msg("数据库添加wqcms_imgList表，升级完成！<br/>");
            }
            else
            {
                Msg("数据库已添加wqcms_imgList表！<br/>");
            }
        }
        #endregion

        #region GetAccessTableName
        /// <summary>
        /// 获得表名
        /// </summary>
        /// <returns></returns>
        public List<string> GetAccessTableName()
        {
            List<string> TableNameList = new List<string>();  //获取所有表名           
            // Each call opens and disposes its own connection; the return inside the using block
            // still disposes it.
            using (OleDbConnection conn = new OleDbConnection(DBPicker.DbString))
            {
                conn.Open();
                //获取用户创建的对象表
                DataTable userTbl = conn.GetSchema("tables");
                // The schema rows also describe system tables and views; this filter keeps only
                // user tables. DataTable.Select compares strings case-insensitively by default, so
                // the upper-case TABLE value matches.
                DataRow[] dr = userTbl.Select("TABLE_TYPE='table'");
                foreach (DataRow r in dr)
                {
                    // Column 2 of the tables schema collection is TABLE_NAME; columns 0 and 1 are
                    // catalog and schema.
                    TableNameList.Add(r[2].ToString());
                }
                return TableNameList;
            }
        }
        #endregion

        #region GetAccessTableFieldName
        /// <summary>
        ///  获得表对应的字段
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public List<string> GetAccessTableFieldName(string TableName)
        {
            List<string> FieldNameList = new List<string>();  //获取某表的所有字段名称           
            using (OleDbConnection conn = new OleDbConnection(DBPicker.DbString))
            {
                conn.Open();
                // 使用GetSchema函数获得tablename表的结构，结构只有字段的定义，不包括数据
                DataTable dt = conn.GetSchema("columns", new string[] { null, null, TableName });
                foreach (DataRow dr in dt.Rows)
                {
                    //获取表字段名
                    FieldNameList.Add(dr[3].ToString());
                }
                return FieldNameList;
            }
        }
        #endregion

        #region SQLUPDATE
        /// <summary>
        /// 更新SQL数据库
        /// </summary>
        private void SQLUPDATE()
        {
            // max(id) narrows the subquery to a single object id even if several objects share the
            // name. A column name is unique within a table, so the count is 0 or 1.
            string Sql = "select count(name) from syscolumns where id=(select max(id) from sysobjects where name='calsalor_news') and name='IsSlide'";   //判断表中有无该字段
            IDataReader dr = dbHelper.ExecuteReader(CommandType.Text, Sql);   //查询出该表中的字段条数
            int Count = 0;
            if (dr != null)
            {
                if (dr.Read())
                {
                    // count(...) returns a SQL int, which is why GetInt32 reads it. If no row is
                    // read, Count stays 0 and the column is treated as missing.
                    Count = dr.GetInt32(0);   //读取字段个数的数量
                }
            }
            // The reader is closed before dbHelper runs the next command.
            dr.Close();
            if (Count == 0) //判断是否存在该字段
            {
                dbHelper.ExecuteNonQuery(CommandType.Text, "alter table calsalor_news add IsSlide int default 0");
                // As in the Access branch, existing rows are set to 0 explicitly after the column
                // is added.
                dbHelper.ExecuteNonQuery(CommandType.Text, "Update calsalor_news set IsSlide=0");
                Msg("表wqcms_news添加字段IsSlide，升级完成！<br/>");
            }
            else
            {
                Msg("表wqcms_news已添加字段IsSlide<br/>");
            }
            // 判断表wqcms_slides是否存在
            Sql = "select count(name) from sysobjects where xtype='u' and name='calsalor_slides'";
            dr = dbHelper.ExecuteReader(CommandType.Text, Sql);
            Count = 0;
            if (dr != null)
            {
                if (dr.Read())
                {
                    Count = dr.GetInt32(0);
                }
            }
            dr.Close();
            if (Count == 0) //判断是否存在该表
            {
                // IDENTITY(1,1) numbers ID from 1, but no primary key is declared here.
                // Chinese_PRC_CI_AS makes the text columns case-insensitive and accent-sensitive.
                Sql = "CREATE TABLE [calsalor_slides] (\r\n" +
                    "\t[ID] [int] IDENTITY (1, 1) NOT NULL ,\r\n" +
                    "\t[BindID] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Pattern] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Times] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Triggers] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Width] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Height] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[TextHeight] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Duration] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Direction] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Easing] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Less] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Chip] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Type] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Pads] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[TextWidth] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Gray] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Direct] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Turn] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Auto] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Wrap] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Indexs] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[Delay] [nvarchar] (50) COLLATE Chinese_PRC_CI_AS NULL ,\r\n" +
                    "\t[SClassID] [int] NULL \r\n" +
                    ") ON [PRIMARY]";
                dbHelper.ExecuteNonQuery(CommandType.Text, Sql);
                Msg("数据库添加wqcms_slides表，升级完成！<br/>");
            }
            else
            {
                Msg("数据库已添加wqcms_slides表！<br/>");
            }
            // This check runs independently of whether calsalor_slides was just created.
            Sql = "select count(name) from sysobjects where xtype='u' and name='calsalor_imgList'";
            dr = dbHelper.ExecuteReader(CommandType.Text, Sql);
            Count = 0;
            if (dr != null)
            {
                if (dr.Read())
                {
                    Count = dr.GetInt32(0);
                }
            }
            dr.Close();
            //添加表wqcms_imgList
            if (Count == 0)
            {
                // Unlike calsalor_slides, this table gets a named clustered primary key on imgID.
                Sql = "CREATE TABLE [calsalor_imgList](\r\n" +
                    "\t[imgID] [int] IDENTITY(1,1) NOT NULL,\r\n" +
                    "\t[newsID] [int] NULL,\r\n" +
                    "\t[imgPath] [varchar](255) COLLATE Chinese_PRC_CI_AS NULL,\r\n" +
                    "\t[iTitle] [varchar](255) COLLATE Chinese_PRC_CI_AS NULL,\r\n" +
                    "\t[iRemark] [text] COLLATE Chinese_PRC_CI_AS NULL,\r\n" +
                    "\t[iAddTime] [datetime] NULL,\r\n" +
                    " CONSTRAINT [PK_calsalor_imgList] PRIMARY KEY CLUSTERED \r\n" +
                    "(\r\n" +
                    "\t[imgID] ASC\r\n" +
                    ")\r\n" +
                    ")";
                dbHelper.ExecuteNonQuery(CommandType.Text, Sql);
                Msg("数据库添加wqcms_imgList表，升级完成！<br/>");
            }
            else
            {
                Msg("数据库已添加wqcms_imgList表！<br/>");
            }
        }
        #endregion

        #region Msg
        /// <summary>
        /// 弹出信息
        /// </summary>
        /// <param name="m"></param>
        private void Msg(string m)
        {
            // The null check lets the update steps run even when no literal is bound to litMsg;
            // their messages are then dropped.
            if (litMsg != null)
                litMsg.Text += m;
        }
        #endregion

        #region Page_Unload
        /// <summary>
        /// 卸载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void Page_Unload(Object sender, EventArgs e)
        {
            // Closes dbHelper's connection at the end of each request, including requests that ran
            // an update.
            dbHelper.CloseConnection();

        }
        #endregion

        #region Submit_OnClick
        /// <summary>
        /// 执行程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Submit_OnClick(object sender, EventArgs e)
        {
            // Both branches emit the same sequence of messages, so the output does not show which
            // engine was updated.
            if (DBPicker.SqlVersion)    //更新SQLSERVER数据库
                SQLUPDATE();
            else            //更新ACCESS数据库
                ACCESSUPDATE();
            // Appended whichever steps actually changed the schema. An exception thrown by a step
            // leaves the method before this line, so the message only appears after every step has
            // finished.
            Msg("全部升级完成！");
        }
        #endregion

   
    }
}
