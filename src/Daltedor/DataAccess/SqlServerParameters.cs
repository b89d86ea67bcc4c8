/*
 * Supplies server, database, user and password to the base class's connection string as Data
 * Source, Initial Catalog, User ID and Password. Any further property, such as another login mode,
 * can come only through the others string.
 */
using System.Data.Common;

namespace Daltedor.DataAccess
{
	/// <summary>
	/// A database on SQL Server.
	/// </summary>
	public class SqlServerParameters : DataSourceParameters
	{
		private string server;
		private string database;
		private string user;
		private string password;

		public SqlServerParameters(ConnectionType type, string server, string database, string user, string password, string others) : base(type, others)
		{
			this.server = server;
			this.database = database;
			this.user = user;
			this.password = password;
		}

		protected override void Build(DbConnectionStringBuilder builder)
		{
			builder["Data Source"] = server;
			builder["Initial Catalog"] = database;
			builder["User ID"] = user;
			builder["Password"] = password;
		}
	}
}
