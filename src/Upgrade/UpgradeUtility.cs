using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;


namespace Upgrade
{
  /// <summary>
  /// UpgradeUtility class.
  /// </summary>
  public class UpgradeUtility
  {
    private string currentVersionId = "";
    private string upgradeVersionId = "";
    private DataSet alterTableData, systemTableData, versionTableData;
    private SqlDataAdapter dbAdapter;
    private SqlDataAdapter insertAdapter;
    string columnName = "", columnValue = "", insertQuery = "", xmlPath = "";
    private SqlConnection dataConn;
    private string tableName;
    private DataSet tableData;
    private SqlCommand insert;
    private SqlParameter param;
    private BackUpUtility bu;
    private string tablePath;
    private string configFilesPath;
    private string VersionId = "";


    /// <summary>
    /// constructor.
    /// </summary>
    /// <param name="table">المتغير يحمل اسم الجدول.</param>
    /// <param name="_tablePath">المتغير يحمل مسار الجداول.</param>
    /// <param name="_configFilesPath">المتغير يحمل مسار الملفات.</param>
    /// <param name="_dataConn">المتغير يحمل مسار الاتصال.</param>
    public UpgradeUtility(string table, string _tablePath,
          string _configFilesPath, SqlConnection _dataConn, string _versionId)
    {
      tableData = new DataSet();
      alterTableData = new DataSet();
      systemTableData = new DataSet();
      versionTableData = new DataSet();
      tableName = table;
      dataConn = _dataConn;
      tablePath = _tablePath;
      configFilesPath = _configFilesPath;
      VersionId = _versionId;
      dbAdapter = new SqlDataAdapter("select * from [" + table + "]",dataConn);
      insertAdapter = new SqlDataAdapter("select * from [" + table + "]", dataConn);

      dataConn.Open();

      // This single command is reused for every batch. Its parameters are added once in
      // MakeInsertParam, and only its text changes afterwards.
      insert = new SqlCommand("", dataConn);
      // Order matters here: MakeUpgradeData sets both version ids, ReadDataPath uses them to pick
      // xmlPath, and BackUpUtility needs that xmlPath.
      MakeUpgradeData();
      ReadDataPath();
      try
      {
        //moved this method for a more effective flow, previously done after retrieving data.
        bu = new BackUpUtility(table, 1000, xmlPath, dataConn);
      }
      catch
      {
        // A backup file that cannot be read is reported to the caller, with the connection closed.
        dataConn.Close();
        throw;
      }

    }//  UpgradeUtility

    private void UpdateDataForMenu()
            {
                    if (CompareVersionId(currentVersionId, "v4.7.1.70831") < 0)
                    {
                        string _query = "insert into [menu] ([pkId], [name], [ordering], [bigClassId], [modeId], [gradeId], "+
                            "[gate], [displayRoot], [userIntercept], [interceptNums]) " +
                            "values(-1, '子站投稿', -1, -1, 1, 1, 0, 1, 0, 0)";

                        SqlCommand _command = new SqlCommand("", dataConn);
                        _command.CommandText = _query;
                        try
                        {
                            _command.ExecuteNonQuery();
                        }
                        catch
                        {}
                    }
            }

    #region resumeTable method
    /// <summary>
    /// 
    /// </summary>
    public void resumeTable()
    {
        // Response.End stops the request with a ThreadAbortException, so nothing after this runs
        // when the current version is empty.
        if (currentVersionId == "")
        {
            HttpContext.Current.Response.Write("<script>alert('当前版本号为空，升级失败')</script>");
            HttpContext.Current.Response.Write("<script>history.back()</script>");
            HttpContext.Current.Response.End();
        }

      try
      {
          SetIdentityInsertOn();
          // The first batch must be loaded before the version and column changes are applied,
          // because they change this DataSet's columns and its first row.
          ReadData();

          if (tableName.ToLower() == "unitinfo")
          {
            UpgradeVersion();
          }

          if (tableName.ToLower() == "menu")
          {
              UpdateDataForMenu();
          }
          if (CompareVersionId(currentVersionId, upgradeVersionId) < 0)
                {
                  UpgradeTable(currentVersionId);
                }

          MakeInsertParam();
          // ReadData returns null when the file is exhausted, and that ends the loop. The insert
          // text and parameters built before the loop are used for every batch.
          while (tableData != null)
          {
              if (tableData == null)
              {
                  break;
              }

              InsertData();

              ReadData();
          }
      }
      finally
      {
        bu = null;
        // This runs even when an error is thrown, so identity insert is switched off and the
        // connection closed. The shared connection ends up closed after every call.
        SetIdentityInsertOff();
      }
    }//  resumeTable
    #endregion resumeTable


    #region UpgradeTable Version method
    /// <summary>
    /// 
    /// </summary>
    /// <param name="versionId">المتغير يحمل رقم الإصدار.</param>
    private void UpgradeTable(string versionId)
    {
      // Recursion stops when the target version is reached. If versionId is not in Version.xml,
      // Find returns -1 and nothing is applied.
      if (versionId.Equals(upgradeVersionId))
          {
          return;
          }
      DataView dv = versionTableData.Tables[0].DefaultView;
      dv.Sort = "升级版本号";
      //Find the row index matching the version ID
      int i = dv.Find(versionId);
      if (i != -1)
      {
        dv.RowFilter = "升级版本号 > '" + versionId + "'";
        dv.Sort = "编号 asc";
        for (int j = 0; j < dv.Count; j++)
        {
          //通用升级,用于文章,类别,用户等根据字段
          UpgradeToNewVersion(dv[j][1].ToString());

          // Each newer version is applied, and then the versions after it are applied again
          // through recursion. With several pending versions, a later one can be applied more than
          // once, and every pass appends to columnName and columnValue.
          UpgradeTable(dv[j][1].ToString());
        }
      }
    }//  UpgradeTable

    /// <summary>
    /// 
    /// </summary>
    /// <param name="versionId">المتغير يحمل رقم الإصدار.</param>
    private void UpgradeToNewVersion(string versionId)
    {
      int i, j;
      DataView dv = alterTableData.Tables[0].DefaultView;
      DataView delDv = alterTableData.Tables[0].DefaultView;
      // The two views are the same DefaultView object. This filter is replaced by the one set
      // below, so the removal loop has to finish first.
      delDv.RowFilter = "版本号 = '" + versionId + "' and 表名 = '" + tableName + "' and 是否新增=0";
      for (i = 0;i < delDv.Count;i++)
      {
        try
        {
          tableData.Tables[tableName].Columns.Remove(delDv[i][3].ToString());
        }
        catch
        { }
      }

      dv.RowFilter = "版本号 = '" + versionId + "' and 表名 = '" + tableName + "'";
      for (j = 0;j < dv.Count;j++)
      {
        if (columnName != "")
        {
          columnName += ",";
          columnValue += ",";
        }
        columnName += dv[j][3].ToString();
        // Each new column's default value is inserted as a quoted literal, with single quotes
        // doubled. The value is the same for every row in the table.
        columnValue += "'" + dv[j][4].ToString().Replace("'", "''") + "'";
      }
    }//  UpgradeToNewVersion
    #endregion UpgradeTable Version method

    #region other methods
    /// <summary>
    /// InsertData.
    /// </summary>
    private void InsertData()
    {
      insertQuery = "insert into [" + tableName + "] (" + columnName + ") values(" + columnValue + ")";
      insert.CommandText = insertQuery;
      insertAdapter.InsertCommand = insert;
      insertAdapter.Update(tableData,tableName);
    }//  InsertData

    /// <summary>
    /// MakeInsertParam.
    /// </summary>
    private void MakeInsertParam()
    {
      string column_Name = "", column_Value = "";

      // @pkId is added before the builder's parameters. If the builder's insert command also lists
      // pkId, a second parameter with the same name is added.
      param = insert.Parameters.Add("@pkId",SqlDbType.Int,0,"pkId");
      SqlCommandBuilder sqlCommandBuilder = new SqlCommandBuilder(dbAdapter);
      foreach (SqlParameter parameter in sqlCommandBuilder.GetInsertCommand().Parameters)
      {
        foreach (DataColumn column in tableData.Tables[tableName].Columns)
        {
          if (column.Caption.Trim() == parameter.SourceColumn.Trim())
          {
            param = insert.Parameters.Add("@" + parameter.SourceColumn,parameter.SqlDbType,parameter.Size,parameter.SourceColumn);
            break;
          }
        }
      }

      foreach (DataColumn column in tableData.Tables[tableName].Columns)
      {
        if (column_Name != "")
        {
          column_Name += ",";
          column_Value += ",";
        }
        column_Name += column.Caption;
        column_Value += "@" + column.Caption;
      }
      // The defaults from UpgradeToNewVersion are placed after the existing columns. Their
      // positions in columnName and columnValue have to stay matched.
      if (columnName != "")
      {
        columnName = "," + columnName;
        columnValue = "," + columnValue;
      }
      columnName = column_Name + columnName;
      columnValue = column_Value + columnValue;
    }//  MakeInsertParam

    /// <summary>
    /// ReadDataPath.
    /// </summary>
    private void ReadDataPath()
    {
        // When an upgrade is pending, the newest systemTable entry for this table newer than the
        // current version supplies an alternative XML file. Otherwise the plain table backup under
        // tablePath is used.
        if (CompareVersionId(currentVersionId, upgradeVersionId) < 0)
        {
          DataView dv = systemTableData.Tables[0].DefaultView;
          dv.RowFilter = "版本号 > '" + currentVersionId + "' and 表名 = '" + tableName + "'";
          dv.Sort = "编号 desc";
          if (dv.Count != 0)
          {
            xmlPath = configFilesPath + "\\" + dv[0][3].ToString();
          }
          else
          {
            xmlPath = tablePath + "\\" + tableName;
          }
        }
        else
        {
          xmlPath = tablePath + "\\" + tableName;
        }

      if (xmlPath.EndsWith(".xml"))
          {
          // ".xml" is removed because BackUpUtility adds the extension itself.
          xmlPath = xmlPath.Substring(0, xmlPath.Length - 4);
          }
    }//  ReadDataPath

    /// <summary>
    /// ReadData.
    /// </summary>
    private void ReadData()
    {
      tableData = bu.GetNextXMLData();
    }//  ReadData

    /// <summary>
    /// SetIdentityInsertOn.
    /// </summary>
    private void SetIdentityInsertOn()
    {
      string _sql = "Set identity_insert [" + tableName + "] on";
      SqlCommand c = new SqlCommand(_sql,dataConn);
      try
      {
        c.ExecuteNonQuery();
      }
      catch
      { }
    }//  SetIdentityInsertOn 

    /// <summary>
    /// SetIdentityInsertOff.
    /// </summary>
    private void SetIdentityInsertOff()
    {
      SqlCommand c = new SqlCommand("", dataConn);
      if (dataConn.State == ConnectionState.Closed)
      {
        dataConn.Open();
      }
      c.CommandText = "Set identity_insert [" + tableName + "] off";
      try
      {
        c.ExecuteNonQuery();
      }
      catch
      { }

      dataConn.Close();
    }//  SetIdentityInsertOff 

    /// <summary>
    /// UpgradeVersion.
    /// </summary>
    private void UpgradeVersion()
    {
        // need to check larger version id with the listed versions.
        // sometimes if this version is inside the currentVersionID < upgradeVersionId 
        // and not be updated to the larger version.
        string _versionId = upgradeVersionId;
        // The newer of the passed-in version and the newest entry in Version.xml wins, again
        // compared by CompareVersionId. Only the first row of the current unitinfo batch is changed.
        if (CompareVersionId(VersionId, _versionId) > 0)
        {
            _versionId = VersionId;
        }
      if (CompareVersionId(currentVersionId.ToLower(), _versionId.ToLower()) < 0)
      {
          // may need to check updated version id with the listed version in 
          // VersionInfo xml file. otherwise, the url will redirect to error page.
          tableData.Tables[tableName].Rows[0]["versionId"] = _versionId;
      }
    }//  UpgradeVersion

    /// <summary>
    /// MakeUpgradeData.
    /// </summary>
    private void MakeUpgradeData()
    {
      string alterTablePath = configFilesPath + "\\alertTable.xml";
      string systemTablePath = configFilesPath + "\\systemTable.xml";
      string versionInfoPath = configFilesPath + "\\Version.xml";
      string unitInfoPath = tablePath + "\\unitInfo.xml";

      
      alterTableData.ReadXml(alterTablePath);
      systemTableData.ReadXml(systemTablePath);
      versionTableData.ReadXml(versionInfoPath);


      
      DataView dv;
      DataSet ds = new DataSet();
      ds.ReadXml(unitInfoPath);
      dv = ds.Tables[0].DefaultView;
      dv.Sort = "pkId asc";
      // The current version comes from the unitInfo backup row with the lowest pkId. This throws
      // if the file has no rows.
      currentVersionId = dv[0]["versionId"].ToString().Trim();
      if (versionTableData.Tables[0].Rows.Count == 0 || ( versionTableData == null))
          {
          upgradeVersionId = "v0.0";
          }
      else
      {

          dv = versionTableData.Tables[0].DefaultView;
          dv.Sort = "编号 desc";
          // The target version is the row with the highest 编号, not the highest version string,
          // lower-cased.
          upgradeVersionId = dv[0][1].ToString().ToLower();
      }
    }//  MakeUpgradeData

    /// <summary>
    /// Compares two version ids such as v4.7.1.70831 part by part as numbers, so v4.10 is newer
    /// than v4.9. Ids that are not of that form are compared as strings.
    /// </summary>
    private static int CompareVersionId(string a, string b)
    {
      Version x, y;
      if (Version.TryParse(a.TrimStart('v', 'V'), out x) && Version.TryParse(b.TrimStart('v', 'V'), out y))
      {
        return x.CompareTo(y);
      }
      return a.CompareTo(b);
    }
    #endregion other methods

    #region properity
    public string CurrentVersionId
    {
      get{return currentVersionId;}
    }

    public string UpgradeVersionId
    {
      get{return upgradeVersionId;}
    }
    #endregion
  }
}
