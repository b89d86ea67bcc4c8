/*
 * Turns an older Access report database into a new task in the current report system, working from
 * a modal dialog. When the dialog closes with OK, the Closing handler checks the trimmed inputs
 * and then runs CommitUpgrade over one open connection. CommitUpgrade checks the department code
 * rule, can import data sources and departments, creates the task, and then imports sheets and
 * reports. Import failures for single sheets or reports go into one shared message list, which
 * decides the success text and the written report. Any step that returns false cancels the close,
 * so the dialog stays open with its inputs.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Daltedor.DataAccess;
using Daltedor.Report.Client.Logic;
using Daltedor.Report.Structure;

namespace Daltedor.Report.Client.Upgrade
{
	public class FormUpgrade : Form
	{
		private Label labFile;
		private TextBox txtFile;
		private Button btnFile;
		private Label labCode;
		private TextBox txtCode;
		private Label labName;
		private TextBox txtName;
		private Label labOther;
		private CheckBox chkDataSource;
		private CheckBox chkDepartment;
		private Label labStep;
		private ProgressBar pgbStep;
		private Button btnAccept;
		private Button btnCancel;

		/// <summary>
		/// Designer container. InitializeComponent puts nothing into it, so it stays null and
		/// Dispose skips it.
		/// </summary>
		private Container components = null;

		public FormUpgrade()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// btnAccept carries DialogResult.OK and is the AcceptButton, so clicking it or pressing
		/// Enter starts the Closing validation below. btnCancel is the CancelButton, so Esc closes
		/// the dialog with Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormUpgrade));
			this.labFile = new System.Windows.Forms.Label();
			this.labCode = new System.Windows.Forms.Label();
			this.labName = new System.Windows.Forms.Label();
			this.labOther = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.txtCode = new System.Windows.Forms.TextBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.chkDataSource = new System.Windows.Forms.CheckBox();
			this.chkDepartment = new System.Windows.Forms.CheckBox();
			this.labStep = new System.Windows.Forms.Label();
			this.pgbStep = new System.Windows.Forms.ProgressBar();
			this.btnFile = new System.Windows.Forms.Button();
			this.btnAccept = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labFile
			// 
			this.labFile.AutoSize = true;
			this.labFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labFile.Location = new System.Drawing.Point(16, 12);
			this.labFile.Name = "labFile";
			this.labFile.Size = new System.Drawing.Size(66, 17);
			this.labFile.TabIndex = 0;
			this.labFile.Text = "升级文件：";
			// 
			// labCode
			// 
			this.labCode.AutoSize = true;
			this.labCode.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labCode.Location = new System.Drawing.Point(16, 40);
			this.labCode.Name = "labCode";
			this.labCode.Size = new System.Drawing.Size(66, 17);
			this.labCode.TabIndex = 0;
			this.labCode.Text = "任务编码：";
			// 
			// labName
			// 
			this.labName.AutoSize = true;
			this.labName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labName.Location = new System.Drawing.Point(16, 68);
			this.labName.Name = "labName";
			this.labName.Size = new System.Drawing.Size(66, 17);
			this.labName.TabIndex = 0;
			this.labName.Text = "任务名称：";
			// 
			// labOther
			// 
			this.labOther.AutoSize = true;
			this.labOther.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labOther.Location = new System.Drawing.Point(16, 96);
			this.labOther.Name = "labOther";
			this.labOther.Size = new System.Drawing.Size(66, 17);
			this.labOther.TabIndex = 0;
			this.labOther.Text = "附加信息：";
			// 
			// txtFile
			// 
			this.txtFile.Location = new System.Drawing.Point(80, 8);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(304, 21);
			this.txtFile.TabIndex = 1;
			this.txtFile.Text = "";
			// 
			// txtCode
			// 
			this.txtCode.Location = new System.Drawing.Point(80, 36);
			this.txtCode.MaxLength = 20;
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new System.Drawing.Size(336, 21);
			this.txtCode.TabIndex = 3;
			this.txtCode.Text = "";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(80, 64);
			this.txtName.MaxLength = 50;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(336, 21);
			this.txtName.TabIndex = 4;
			this.txtName.Text = "";
			// 
			// chkDataSource
			// 
			this.chkDataSource.Checked = true;
			this.chkDataSource.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDataSource.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDataSource.Location = new System.Drawing.Point(80, 92);
			this.chkDataSource.Name = "chkDataSource";
			this.chkDataSource.Size = new System.Drawing.Size(108, 23);
			this.chkDataSource.TabIndex = 5;
			this.chkDataSource.Text = "转入数据源信息";
			// 
			// chkDepartment
			// 
			this.chkDepartment.Checked = true;
			this.chkDepartment.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDepartment.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkDepartment.Location = new System.Drawing.Point(232, 92);
			this.chkDepartment.Name = "chkDepartment";
			this.chkDepartment.Size = new System.Drawing.Size(108, 23);
			this.chkDepartment.TabIndex = 6;
			this.chkDepartment.Text = "转入机构信息";
			// 
			// labStep
			// 
			this.labStep.AutoSize = true;
			this.labStep.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labStep.Location = new System.Drawing.Point(16, 124);
			this.labStep.Name = "labStep";
			this.labStep.Size = new System.Drawing.Size(66, 17);
			this.labStep.TabIndex = 0;
			this.labStep.Text = "建立进度：";
			// 
			// pgbStep
			// 
			this.pgbStep.Location = new System.Drawing.Point(80, 120);
			this.pgbStep.Name = "pgbStep";
			this.pgbStep.Size = new System.Drawing.Size(336, 16);
			this.pgbStep.TabIndex = 7;
			// 
			// btnFile
			// 
			this.btnFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFile.Location = new System.Drawing.Point(392, 8);
			this.btnFile.Name = "btnFile";
			this.btnFile.Size = new System.Drawing.Size(24, 23);
			this.btnFile.TabIndex = 2;
			this.btnFile.Text = "…";
			this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
			// 
			// btnAccept
			// 
			this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAccept.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAccept.Location = new System.Drawing.Point(136, 148);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(72, 23);
			this.btnAccept.TabIndex = 8;
			this.btnAccept.Text = "确定";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(216, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 23);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "取消";
			// 
			// FormUpgrade
			// 
			this.AcceptButton = this.btnAccept;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(426, 176);
			this.Controls.Add(this.btnAccept);
			this.Controls.Add(this.btnFile);
			this.Controls.Add(this.pgbStep);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.chkDataSource);
			this.Controls.Add(this.chkDepartment);
			this.Controls.Add(this.labFile);
			this.Controls.Add(this.labCode);
			this.Controls.Add(this.labName);
			this.Controls.Add(this.labOther);
			this.Controls.Add(this.labStep);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUpgrade";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "通过旧报表建立任务";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormUpgrade_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Cancelling the dialog leaves the current path in txtFile unchanged. The chosen path is
		/// only checked later, when the connection opens.
		/// </summary>
		private void btnFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Access文件(*.mdb)|*.mdb|所有文件(*.*)|*.*";
			if( dialog.ShowDialog() == DialogResult.OK )
			{
				txtFile.Text = dialog.FileName;
			}
		}

		/// <summary>
		/// Validation runs only for OK, and any other result closes with no checks. The checks run
		/// in order: file, code present, code well formed, name. The first failure shows a message
		/// and sets e.Cancel, so later checks are skipped.
		/// </summary>
		private void FormUpgrade_Closing(object sender, CancelEventArgs e)
		{
			if( DialogResult == DialogResult.OK )
			{
				// Trim turns whitespace-only input into null, so the null checks below also reject
				// input such as "   ".
				string file = this.Trim(txtFile.Text);
				string code = this.Trim(txtCode.Text);
				string name = this.Trim(txtName.Text);

				if( file == null )
				{
					MessageBox.Show("必须填写升级文件名称", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					e.Cancel = true;
					return;
				}

				if( code == null )
				{
					MessageBox.Show("必须填写新建任务编码", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					e.Cancel = true;
					return;
				}
				// For example, "Tax01" passes and "01Tax" fails. "ab-c" fails because of the
				// hyphen.
				if( !Identity(code) )
				{
					MessageBox.Show("任务编码只能含有字母和数字并且必须以字母开头", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					e.Cancel = true;
					return;
				}

				if( name == null )
				{
					MessageBox.Show("必须填写新建任务名称", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					e.Cancel = true;
					return;
				}

				if( !this.CommitUpgrade(file, code, name) )
				{
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Every early return and exception still reaches the finally block, which closes the
		/// connection. Each sub-step shows its own error before returning false, so here false only
		/// stops the rest of the sequence.
		/// </summary>
		private bool CommitUpgrade(string file, string code, string name)
		{
			DataSourceParameters parameters = new AccessParameters(ConnectionType.OleDb, file, "ACCESS_PASSWORD_PLACEHOLDER", null);
			DataSourceExecutor executor = new DataSourceExecutor(parameters);
			try
			{
				executor.OpenConnection();

				// 读取机构编码规则字符串
				string rule = executor.ExecuteScalar("select ParaValue from GPara where ParaId={0}", "OrgCodeStru") as string;

				// 验证机构编码规则兼容性
				if( rule != null && Daltedor.Report.Client.Logic.Runtime.DepartmentRule != null 
					&& !Daltedor.Report.Client.Logic.Runtime.DepartmentRule.StartsWith(rule) )
				{
					MessageBox.Show("升级文件中机构编码规则和当前机构编码规则不兼容", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				if( chkDataSource.Checked )
				{
					if( !this.UpgradeDataSource(executor) )
						return false;
				}

				// If the file has no rule, rule is null here. Split then throws inside
				// UpgradeDepartment, whose catch reports the department import as failed.
				if( chkDepartment.Checked )
				{
					if( !this.UpgradeDepartment(executor, rule) )
						return false;
				}

				// The task is created after the optional imports and before any sheet or report.
				// Sheets and reports are saved under this same code.
				if( !this.UpgradeTask(executor, code, name) )
					return false;

				// This list is shared by UpgradeScheme and UpgradeReport, and each entry is one
				// skipped item. A non-empty list changes the success message from "all" to
				// "partial" transfer.
				ArrayList messages = new ArrayList();

				if( !this.UpgradeScheme(executor, code, messages) )
					return false;

				if( !this.UpgradeReport(executor, code, messages) )
					return false;

				MessageBox.Show(string.Format("成功通过旧报表创建新任务并转入{0}表单和报表", messages.Count > 0 ? "部分" : "全部"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

				// 创建升级报告
				try
				{
					// The report is written to the user's application data folder. Each run
					// overwrites it and uses the system default encoding. Any failure while
					// writing or opening it is swallowed, so the upgrade still counts as a
					// success.
					string path = string.Format("{0}\\Upgrade.txt", Application.UserAppDataPath);
					StreamWriter writer = new StreamWriter(path, false, Encoding.Default);
					try
					{
						writer.WriteLine("从旧版报表管理软件2000转换到2005报表系统，不能保证完全正确，需要手工调整。");
						writer.WriteLine("一、表样");
						writer.WriteLine("    所有系统的表样都能转进新系统，每个表样的基本样式都能转换正确。");
						writer.WriteLine("    一些表样可能丢失了合并单元格的格式，需要手工重新合并。");
						writer.WriteLine("    一些表样可能丢失了部分表格线，需要手工重新绘制。");
						writer.WriteLine("    有效显示和打印区域转换的不正确，出现很多空白行列，请使用“页面设置”、“表页尺寸”功能设置。");
						writer.WriteLine("    追加式汇总的表单定义，需要按照新系统重新定义属性。");
						writer.WriteLine("二、表样");
						writer.WriteLine("    所有公式名称都能转换正确，原来的DY函数，在自动计算公式中已经转化为表单内建公式SUM，在稽核公式中已经转化为函数Total。");
						writer.WriteLine("    原来函数中字符型参数，可以用单引号、双引号、也可以不写引号。新报表函数中字符型参数必须写双引号，原来没有写引号的，需要手工补双引号。");
						writer.WriteLine("    原来函数可省略的参数，转换后可能需要手工调整。例如：QCYE(101,,-1)表示取科目101的上年同期的起初余额，转换后需要改写为QCYE(\"101\",0,-1)。");
						writer.WriteLine("三、报表");
						writer.WriteLine("    原系统中的历年做的基层上报的报表、自动填写的表、代填的报表、汇总的报表都能转换到新系统，但透视分析表不能自动转换进来。");
						writer.WriteLine("    报表中样式不正确的时候，请先编辑表单样式和页面设置，然后使用报表同步样式功能进行同步。");
						writer.WriteLine();
						if( messages.Count > 0 )
						{
							writer.WriteLine("------------ 以下为转化过程中出现的错误消息 ------------");
							foreach( string text in messages )
							{
								writer.WriteLine(text);
							}
						}
					}
					finally
					{
						writer.Close();
					}
					// The file is opened with whatever the shell associates with .txt.
					System.Diagnostics.Process.Start(path);
				}
				catch
				{
				}

				return true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(string.Format("访问升级文件失败，原因：{0}", ex.Message), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				executor.CloseConnection();
			}
		}

		/// <summary>
		/// Reads every row of DataSou and builds connection parameters according to Dbftypeid. An
		/// unknown type throws and ends the whole step with one message. Import has already been
		/// called for the rows before that one.
		/// </summary>
		private bool UpgradeDataSource(DataSourceExecutor executor)
		{
			try
			{
				foreach( DataRow row in executor.ExecuteTable("select DataSouid,DataSouName,Dbftypeid,DbfName,DbfServerName,DbfUserid,DbfPassword from DataSou").Rows )
				{
					string id = row["DataSouid"] as string;
					string name = this.Trim(row["DataSouName"] as string);
					
					DataSourceParameters parameters;
					switch( row["Dbftypeid"] as string )
					{
						case "ACCESS":
							parameters = new AccessParameters(ConnectionType.OleDb, row["DbfName"] as string, row["DbfPassword"] as string, null);
							break;
						case "SQL":
							parameters = new SqlServerParameters(ConnectionType.SqlClient, row["DbfServerName"] as string, row["DbfName"] as string, row["DbfUserid"] as string, row["DbfPassword"] as string, null);
							break;
						// Unlike the SQL case, this passes server, user and password but no
						// database name.
						case "ORACLE":
							parameters = new OracleParameters(ConnectionType.OracleClient, row["DbfServerName"] as string, row["DbfUserid"] as string, row["DbfPassword"] as string, null);
							break;
						default:
							throw new NotSupportedException("不支持的数据源类型");
					}

					DataSourceLogic.Import(id, parameters.Type, parameters, name);
				}
				return true;
			}
			catch
			{
				MessageBox.Show("转入数据源信息失败", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// The rule lists how many characters each level adds, separated by commas. Prefix sums
		/// turn this into cumulative lengths. A level-n id's parent is its first create[n-2]
		/// characters.
		/// </summary>
		private bool UpgradeDepartment(DataSourceExecutor executor, string rule)
		{
			try
			{
				// 取得各级机构字符数
				string[] split = rule.Split(',');
				int[] create = new int[split.Length];
				for(int i = 0; i < split.Length; i++)
				{
					create[i] = int.Parse(split[i]);
				}

				// 计算各级机构累计字符数
				for(int i = 1; i < split.Length; i++)
				{
					// For example, "2,2,3" gives create = [2,4,7]. Id "0102015" at level 3 then
					// gets parent "0102" (4 characters), and level-1 ids get no parent.
					create[i] = create[i] + create[i - 1];
				}

				// 转入机构信息
				foreach( DataRow row in executor.ExecuteTable("select Orgid,OrgName,GLevel from OrgData order by Orgid").Rows )
				{
					string id = row["Orgid"] as string;
					string name = row["OrgName"] as string;
					string parent = null;

					int level = Convert.ToInt32(row["GLevel"]);
					if( level > 1 )
					{
						parent = id.Substring(0, create[level - 2]);
					}

					DepartmentLogic.Import(id, name, parent, null);
				}
				return true;
			}
			catch
			{
				MessageBox.Show("转入机构信息失败", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// A failure here stops the upgrade before any sheet or report is imported.
		/// </summary>
		private bool UpgradeTask(DataSourceExecutor executor, string code, string name)
		{
			try
			{
				TaskLogic.Append(code, name, 4, null, false);
				return true;
			}
			catch
			{
				MessageBox.Show("创建任务信息失败", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Each SheetMsg row goes through three stages: property, formulas, then format. Each stage
		/// has its own try, so one bad sheet adds a message and the loop moves to the next sheet.
		/// Only a failure to read the sheet list itself makes this method return false.
		/// </summary>
		private bool UpgradeScheme(DataSourceExecutor executor, string task, ArrayList messages)
		{
			try
			{
				pgbStep.Value = 0;
				pgbStep.Maximum = Convert.ToInt32(executor.ExecuteScalar("select count(*) from SheetMsg"));
				// One ControlCell is reused for all sheets. InitializeControl reloads it with each
				// sheet's format bytes.
				ControlCell cell = new ControlCell();
				foreach( DataRow row in executor.ExecuteTable("select Sheetid,SheetName,SheetUnit,GNote,DefaultDataSouId,RpType,FuncAera,SheetFmt from SheetMsg").Rows )
				{
					pgbStep.Value = pgbStep.Value + 1;
					// Lets the progress bar repaint during the long loop. Other queued UI events
					// also run here.
					Application.DoEvents();

					string id = row["Sheetid"] as string;
					string name = row["SheetName"] as string;
					// "万元" maps to "WY", and any other or missing unit maps to "Y".
					string unit = row["SheetUnit"] as string == "万元" ? "WY" : "Y";
					string note = this.Trim(row["GNote"] as string);

					string property = null;
					string formula = null;
					string format = null;

					// 表单属性
					try
					{
						string source = this.Trim(row["DefaultDataSouId"] as string);
						string region = this.Trim(row["FuncAera"] as string) == null ? null : this.Trim(row["FuncAera"] as string).ToUpper();
						// Only the exact value "叠加" selects Overlay, and every other value selects
						// WriteIn.
						CollectMode collection = (row["RpType"] as string == "叠加") ? CollectMode.Overlay : CollectMode.WriteIn;
						property = new NormalSpecial(region, collection, region, region, 2, ConcealWise.Display, null, source).Serialize(); 
					}
					catch
					{
						messages.Add(string.Format("表单“{0}”因为“{1}”没有转入", name, "转化扩展信息失败"));
						continue;
					}

					// 表单样式
					SortedList style = CollectionsUtil.CreateCaseInsensitiveSortedList();
					
					// 表单公式
					try
					{
						ArrayList rootles = new ArrayList();
						ArrayList circums = new ArrayList();
						ArrayList verifies = new ArrayList();

						// 读取公式信息
						foreach( DataRow other in executor.ExecuteTable("select Sheetid,FuncType,FuncLoc,FuncExp from FuncMsg where Sheetid={0}", id).Rows )
						{
							// The expression is stored as UTF-16 bytes. Its first character picks
							// the target: "#" gives an automatic formula, "=" a cell formula, "?"
							// an indicator fetch. The prefix is stripped, so "#A1+B1" stores
							// "A1+B1". Other prefixes are dropped, and null bytes throw and skip
							// the sheet.
							string text = Encoding.Unicode.GetString(other["FuncExp"] as byte[]);

							if( text.StartsWith("#") ) // 自动公式
							{
								circums.Add(new CircumFormula(other["FuncLoc"] as string, text.Substring(1)));
							}
							else if( text.StartsWith("=") ) // 单元公式
							{
								style.Add(other["FuncLoc"] as string, text.Substring(1));
							}
							else if( text.StartsWith("?") ) // 指标取数
							{
								rootles.Add(new RootleFormula(other["FuncLoc"] as string, text.Substring(1)));
							}
						}

						// 读取稽核公式信息
						foreach( DataRow other in executor.ExecuteTable("select Sheetid,ChkName,ChkExp from ChkMsg where Sheetid={0}", id).Rows )
						{
							string text = Encoding.Unicode.GetString(other["ChkExp"] as byte[]);

							verifies.Add(new VerifyFormula(text, other["ChkName"] as string));
						}

						// The assist and medial formula groups are always empty for converted
						// sheets.
						formula = new Formula(
							(CircumFormula[])circums.ToArray(typeof(CircumFormula)),
							new AssistFormula[0],
							(RootleFormula[])rootles.ToArray(typeof(RootleFormula)),
							(VerifyFormula[])verifies.ToArray(typeof(VerifyFormula)),
							new MedialFormula[0]
							).Serialize();
					}
					catch
					{
						messages.Add(string.Format("表单“{0}”因为“{1}”没有转入", name, "转化公式信息失败"));
						continue;
					}

					// 表单格式
					try
					{
						cell.InitializeControl(row["SheetFmt"] as byte[]);
						// Cell formulas go into the freshly loaded format before it is read back
						// as the sheet's format string.
						cell.SetInsideFormula(style);
						format = cell.SelectCellFormat();
					}
					catch
					{
						messages.Add(string.Format("表单“{0}”因为“{1}”没有转入", name, "转化样式信息失败"));
						continue;
					}

					//保存表单信息
					try
					{
						TaskLogic.UpgradeScheme(task, id, name, 1, null, unit, null, property, formula, format);
					}
					catch
					{
						messages.Add(string.Format("表单“{0}”因为“{1}”没有转入", name, "保存表单数据失败"));
						continue;
					}
				}
				return true;
			}
			catch
			{
				MessageBox.Show("读取表单信息失败", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// The inner join leaves out reports whose sheet or department is missing, so the bar may
		/// stop below the count of all RpMsg rows. Name is only used to label messages. Reports are
		/// tried even when their sheet was skipped earlier.
		/// </summary>
		private bool UpgradeReport(DataSourceExecutor executor, string task, ArrayList messages)
		{
			try
			{
				pgbStep.Value = 0;
				pgbStep.Maximum = Convert.ToInt32(executor.ExecuteScalar("select count(*) from RpMsg"));
				foreach( DataRow row in executor.ExecuteTable("select RpMsg.Sheetid,RpMsg.Orgid,RpMsg.Ordinal,RpMsg.RpType,SheetMsg.SheetUnit,RpMsg.Pointer,OrgData.OrgName+','+RpMsg.Ordinal+','+SheetMsg.SheetName+','+SheetMsg.SheetUnit as Name from RpMsg,SheetMsg,OrgData where RpMsg.Sheetid=SheetMsg.Sheetid and OrgData.Orgid=RpMsg.Orgid").Rows )
				{
					pgbStep.Value = pgbStep.Value + 1;
					Application.DoEvents();

					string department = row["Orgid"] as string;
					string ordinal = row["Ordinal"] as string;
					string scheme = row["Sheetid"] as string;
					string unit = row["SheetUnit"] as string == "万元" ? "WY" : "Y";
					string name = row["Name"] as string;

					// 填报者信息
					string reporter = new Avenue(0x01).Serialize();

					Result result = new Result();
					try
					{
						// Blank values are skipped. A value that parses with the current culture
						// is stored as a decimal, and otherwise it is stored as text, so "12.5"
						// becomes 12.5m and "N/A" stays a string.
						foreach( DataRow delta in executor.ExecuteTable("select FuncId,RpValue from RpMsg1 where Pointer={0}", Convert.ToInt32(row["Pointer"])).Rows )
						{
							if( this.Trim(delta["RpValue"] as string) != null )
							{
								try
								{
									result.Append(delta["FuncId"] as string, Convert.ToDecimal(delta["RpValue"] as string));
								}
								catch
								{
									result.Append(delta["FuncId"] as string, delta["RpValue"] as string);
								}
							}

						}
					}
					catch
					{
						messages.Add(string.Format("报表“{0}”因为“{1}”没有转入", name, "转化表格数据失败"));
						continue;
					}

					// 保存报表信息
					try
					{
						TaskLogic.UpgradeReport(task, department, ordinal, scheme, unit, reporter, result.Serialize());
					}
					catch
					{
						messages.Add(string.Format("报表“{0}”因为“{1}”没有转入", name, "保存报表数据失败"));
						continue;
					}
				}
				return true;
			}
			catch
			{
				MessageBox.Show("读取报表信息失败", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Returns null for null or whitespace-only text, and otherwise the trimmed text. Callers
		/// treat null as "not filled in".
		/// </summary>
		private string Trim(string text)
		{
			if( text == null || text.Trim().Length == 0 )
				return null;

			return text.Trim();
		}

		/// <summary>
		/// Accepts only ASCII letters, digits and underscore, and rejects an empty string. An
		/// underscore is also allowed as the first character, so "_a1" passes.
		/// </summary>
		private static bool Identity(string text)
		{
			foreach( char ch in text )
			{
				if( (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || (ch == '_') )
				{
					continue;
				}
				return false;
			}
			
			// Since only the allowed characters remain at this point, this just rejects a leading
			// digit.
			return (text.Length > 0) && ((text[0] < '0') || (text[0] > '9'));
		}
	}
}
