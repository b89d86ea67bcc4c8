using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;

namespace Daltedor.DataAccess
{
	/// <summary>
	/// Runs SQL on one data source. A value's place in the SQL is written {0}, {1}, ...: the values
	/// are bound as parameters of the source's provider, never pasted into the text.
	/// </summary>
	public class DataSourceExecutor
	{
		private DataSourceParameters parameters;
		private DbConnection connection;

		public DataSourceExecutor(DataSourceParameters parameters)
		{
			this.parameters = parameters;
		}

		public void OpenConnection()
		{
			switch( parameters.Type )
			{
				case ConnectionType.OleDb:
					connection = new OleDbConnection(parameters.ConnectionString);
					break;
				case ConnectionType.SqlClient:
					connection = new SqlConnection(parameters.ConnectionString);
					break;
				default:
					connection = new OracleConnection(parameters.ConnectionString);
					break;
			}
			connection.Open();
		}

		/// <summary>
		/// Safe to call when no connection was opened.
		/// </summary>
		public void CloseConnection()
		{
			if( connection != null )
			{
				connection.Close();
				connection = null;
			}
		}

		public object ExecuteScalar(string sql, params object[] values)
		{
			using( DbCommand command = this.CreateCommand(sql, values) )
			{
				return command.ExecuteScalar();
			}
		}

		public DataTable ExecuteTable(string sql, params object[] values)
		{
			DataTable table = new DataTable();
			using( DbCommand command = this.CreateCommand(sql, values) )
			using( DbDataReader reader = command.ExecuteReader() )
			{
				table.Load(reader);
			}
			return table;
		}

		private DbCommand CreateCommand(string sql, object[] values)
		{
			DbCommand command = connection.CreateCommand();
			string[] markers = new string[values.Length];
			for(int i = 0; i < values.Length; i++)
			{
				DbParameter parameter = command.CreateParameter();
				parameter.ParameterName = "p" + i;
				parameter.Value = values[i] == null ? DBNull.Value : values[i];
				command.Parameters.Add(parameter);
				markers[i] = this.Marker(i);
			}
			command.CommandText = string.Format(sql, markers);
			return command;
		}

		/// <summary>
		/// How the SQL of the source's provider names the value of parameter <paramref name="index"/>.
		/// </summary>
		private string Marker(int index)
		{
			switch( parameters.Type )
			{
				case ConnectionType.OleDb:
					return "?";
				case ConnectionType.SqlClient:
					return "@p" + index;
				default:
					return ":p" + index;
			}
		}
	}
}
