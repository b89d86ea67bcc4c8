using Daltedor.DataAccess;

namespace Daltedor.Report.Client.Logic
{
	public class DataSourceLogic
	{
		/// <summary>
		/// Keeps a data source under its id, replacing one of the same id.
		/// </summary>
		public static void Import(string id, ConnectionType type, DataSourceParameters parameters, string name)
		{
			Runtime.Execute("delete from DataSource where Id={0} insert into DataSource (Id,Name,Type,Parameters) values ({0},{1},{2},{3})",
				id, name, (int)type, parameters.ConnectionString);
		}
	}
}
