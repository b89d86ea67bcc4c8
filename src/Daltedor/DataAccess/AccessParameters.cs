/*
 * Builds an Access file's connection string for the Jet OLE DB 4.0 provider from the file path and
 * database password. The base class then appends any other properties.
 */
using System.Data.Common;

namespace Daltedor.DataAccess
{
	/// <summary>
	/// An Access (.mdb) file.
	/// </summary>
	public class AccessParameters : DataSourceParameters
	{
		private string file;
		private string password;

		public AccessParameters(ConnectionType type, string file, string password, string others) : base(type, others)
		{
			this.file = file;
			this.password = password;
		}

		protected override void Build(DbConnectionStringBuilder builder)
		{
			builder["Provider"] = "Microsoft.Jet.OLEDB.4.0";
			builder["Data Source"] = file;
			builder["Jet OLEDB:Database Password"] = password;
		}
	}
}
