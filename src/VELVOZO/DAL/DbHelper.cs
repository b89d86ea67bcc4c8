/*
 * Runs SQL on the site database through one lazily opened connection. A provider factory chosen by
 * DBPicker.SqlVersion supplies the connection, adapter, command builder and parameters, so they
 * all match one provider. Every query method goes through CreateCommand, which opens the
 * connection on first use and reuses it afterwards. CloseConnection ends it, and a later call
 * opens a new one. A returned reader depends on that connection, so read it before
 * CloseConnection.
 */
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace VELVOZO.DAL
{
	/// <summary>
	/// 数据库访问：SQL Server 用 SqlClient，Access 用 OleDb。连接在首次使用时打开，CloseConnection 时关闭
	/// </summary>
	public class DbHelper
	{
		/// <summary>
		/// Null until the first command, and null again after CloseConnection; that null is what
		/// triggers a reopen.
		/// </summary>
		private DbConnection connection;

		private DbProviderFactory Factory
		{
			// DBPicker.SqlVersion is fixed when that type loads, so every call returns the same
			// factory.
			get { return DBPicker.SqlVersion ? (DbProviderFactory)SqlClientFactory.Instance : OleDbFactory.Instance; }
		}

		private DbCommand CreateCommand(CommandType commandType, string commandText, IDataParameter[] parms)
		{
			if(connection == null)
			{
				connection = Factory.CreateConnection();
				// The string must be set before Open. It is the VELVOZO connection string,
				// whatever the provider.
				connection.ConnectionString = DBPicker.DbString;
				connection.Open();
			}
			DbCommand command = connection.CreateCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;
			// Parameters should come from CreateParameter, because a SqlCommand accepts only
			// SqlParameter and an OleDbCommand only OleDbParameter. A parameter can belong to only
			// one command, so a parms array cannot be passed to a second call.
			if(parms != null)
			{
				foreach(IDataParameter parm in parms)
					command.Parameters.Add(parm);
			}
			return command;
		}

		private DbDataAdapter CreateAdapter(CommandType commandType, string commandText)
		{
			DbDataAdapter adapter = Factory.CreateDataAdapter();
			// Fill leaves an already open connection open, so the shared connection survives the
			// fill.
			adapter.SelectCommand = CreateCommand(commandType, commandText, null);
			return adapter;
		}

		public void AdapterFill(DataSet ds, CommandType commandType, string commandText)
		{
			CreateAdapter(commandType, commandText).Fill(ds);
		}

		public void AdapterFill(DataTable dt, CommandType commandType, string commandText)
		{
			CreateAdapter(commandType, commandText).Fill(dt);
		}

		/// <summary>
		/// 把 DataSet 中修改过的行写回数据库，命令由同一条 select 生成
		/// </summary>
		public void AdapterUpdate(DataSet ds, CommandType commandType, string commandText)
		{
			DbDataAdapter adapter = CreateAdapter(commandType, commandText);
			DbCommandBuilder builder = Factory.CreateCommandBuilder();
			// Assigning DataAdapter lets the builder derive insert, update and delete commands
			// from the select, which must therefore return a primary key or unique column.
			// Update(ds) writes the added, changed and deleted rows of the table named "Table",
			// the one Fill(ds) creates.
			builder.DataAdapter = adapter;
			adapter.Update(ds);
		}

		public int ExecuteNonQuery(CommandType commandType, string commandText)
		{
			return ExecuteNonQuery(commandType, commandText, null);
		}

		/// <summary>
		/// 输出参数的值在执行后可从 parms 中读取
		/// </summary>
		public int ExecuteNonQuery(CommandType commandType, string commandText, IDataParameter[] parms)
		{
			return CreateCommand(commandType, commandText, parms).ExecuteNonQuery();
		}

		public IDataReader ExecuteReader(CommandType commandType, string commandText)
		{
			return ExecuteReader(commandType, commandText, null);
		}

		public IDataReader ExecuteReader(CommandType commandType, string commandText, IDataParameter[] parms)
		{
			return CreateCommand(commandType, commandText, parms).ExecuteReader();
		}

		public object ExecuteScalar(CommandType commandType, string commandText)
		{
			return CreateCommand(commandType, commandText, null).ExecuteScalar();
		}

		/// <summary>
		/// 该数据库的参数
		/// </summary>
		public IDataParameter CreateParameter(string name, object value)
		{
			// Example: CreateParameter("@id", 5) gives a SqlParameter when SqlVersion is true and
			// an OleDbParameter otherwise. OleDb binds by position, so parms must follow the order
			// of the markers. For SQL NULL, pass DBNull.Value rather than null.
			DbParameter parm = Factory.CreateParameter();
			parm.ParameterName = name;
			parm.Value = value;
			return parm;
		}

		/// <summary>
		/// 没有打开连接时也可调用
		/// </summary>
		public void CloseConnection()
		{
			if(connection != null)
			{
				connection.Close();
				connection = null;
			}
		}
	}
}
