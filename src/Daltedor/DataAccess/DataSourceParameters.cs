using System.Data.Common;

namespace Daltedor.DataAccess
{
	/// <summary>
	/// Where a data source is and how it is reached: its provider and its connection string.
	/// </summary>
	public abstract class DataSourceParameters
	{
		private ConnectionType type;
		private string others;

		protected DataSourceParameters(ConnectionType type, string others)
		{
			this.type = type;
			this.others = others;
		}

		public ConnectionType Type
		{
			get { return type; }
		}

		/// <summary>
		/// The connection string: the properties of the source, then any other properties given.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				this.Build(builder);
				return others == null ? builder.ConnectionString : builder.ConnectionString + ";" + others;
			}
		}

		protected abstract void Build(DbConnectionStringBuilder builder);
	}
}
