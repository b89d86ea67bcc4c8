/*
 * Supplies Data Source, User ID and Password for an Oracle server to the base class, which appends
 * the other properties. The type passed in, not this class, decides which connection the executor
 * opens.
 */
using System.Data.Common;

namespace Daltedor.DataAccess
{
	/// <summary>
	/// An Oracle server, reached with a user's own schema.
	/// </summary>
	public class OracleParameters : DataSourceParameters
	{
		private string server;
		private string user;
		private string password;

		public OracleParameters(ConnectionType type, string server, string user, string password, string others) : base(type, others)
		{
			this.server = server;
			this.user = user;
			this.password = password;
		}

		protected override void Build(DbConnectionStringBuilder builder)
		{
			builder["Data Source"] = server;
			builder["User ID"] = user;
			builder["Password"] = password;
		}
	}
}
