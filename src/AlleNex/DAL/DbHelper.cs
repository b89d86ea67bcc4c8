using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace AlleNex.DAL
{
	/// <summary>
	/// The site's database through OleDb, on the connection string "AlleNex" of web.config. The
	/// connection opens on first use and stays open for the request until CloseConnection.
	/// </summary>
	public class DbHelper
	{
		private OleDbConnection connection;

		private OleDbCommand CreateCommand(CommandType commandType, string commandText, OleDbParameter[] parms)
		{
			if(connection == null)
			{
				connection = new OleDbConnection(ConfigurationManager.ConnectionStrings["AlleNex"].ConnectionString);
				connection.Open();
			}
			OleDbCommand command = new OleDbCommand(commandText, connection);
			command.CommandType = commandType;
			if(parms != null)
				command.Parameters.AddRange(parms);
			return command;
		}

		public void AdapterFill(DataSet ds, CommandType commandType, string commandText)
		{
			new OleDbDataAdapter(CreateCommand(commandType, commandText, null)).Fill(ds);
		}

		/// <summary>
		/// Writes the changed rows of the DataSet back, with commands built from the same select.
		/// </summary>
		public void AdapterUpdate(DataSet ds, CommandType commandType, string commandText)
		{
			OleDbDataAdapter adapter = new OleDbDataAdapter(CreateCommand(commandType, commandText, null));
			new OleDbCommandBuilder(adapter);
			adapter.Update(ds);
		}

		public IDataReader ExecuteReader(CommandType commandType, string commandText)
		{
			return CreateCommand(commandType, commandText, null).ExecuteReader();
		}

		public int ExecuteNonQuery(CommandType commandType, string commandText)
		{
			return ExecuteNonQuery(commandType, commandText, null);
		}

		public int ExecuteNonQuery(CommandType commandType, string commandText, OleDbParameter[] parms)
		{
			return CreateCommand(commandType, commandText, parms).ExecuteNonQuery();
		}

		public object ExecuteScalar(CommandType commandType, string commandText)
		{
			return CreateCommand(commandType, commandText, null).ExecuteScalar();
		}

		/// <summary>
		/// Safe to call when nothing was opened.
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
