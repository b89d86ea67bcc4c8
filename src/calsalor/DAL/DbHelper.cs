/*
 * Runs SQL against SQL Server or Access, chosen by DBPicker.SqlVersion, over one connection per
 * instance. Every command is built in CreateCommand, which opens the connection on first use.
 * CloseConnection closes it and clears the field, so the next command opens a fresh one.
 */
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace calsalor.DAL
{
    /// <summary>
    /// 数据库访问：SQL Server 用 SqlClient，Access 用 OleDb。连接在首次使用时打开，CloseConnection 时关闭
    /// </summary>
    public class DbHelper
    {
        private DbConnection connection;

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            if (connection == null)
            {
                // The cast gives both branches of ?: the common DbConnection type.
                connection = DBPicker.SqlVersion ? (DbConnection)new SqlConnection(DBPicker.DbString) : new OleDbConnection(DBPicker.DbString);
                connection.Open();
            }
            DbCommand command = connection.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        public int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            return CreateCommand(commandType, commandText).ExecuteNonQuery();
        }

        public IDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            // The reader reads over the shared connection. Calling CloseConnection while it is
            // still being read ends it.
            return CreateCommand(commandType, commandText).ExecuteReader();
        }

        /// <summary>
        /// 没有打开连接时也可调用
        /// </summary>
        public void CloseConnection()
        {
            if (connection != null)
            {
                connection.Close();
                // Clearing the field lets the next CreateCommand reopen instead of using a closed
                // connection.
                connection = null;
            }
        }
    }
}
