using System.Configuration;

using Daltedor.DataAccess;

namespace Daltedor.Report.Client.Logic
{
	/// <summary>
	/// What the report client runs with, from its settings file (appSettings).
	/// </summary>
	public class Runtime
	{
		/// <summary>
		/// The department code rule, the widths of the levels, e.g. "2,2,3"; null when none is set.
		/// </summary>
		public static string DepartmentRule = ConfigurationManager.AppSettings["DepartmentRule"];

		/// <summary>
		/// The report client's own database (schema: Report.sql).
		/// </summary>
		public static DataSourceParameters Database = new SqlServerParameters(ConnectionType.SqlClient,
			ConfigurationManager.AppSettings["ReportServer"], ConfigurationManager.AppSettings["ReportDatabase"],
			ConfigurationManager.AppSettings["ReportUser"], ConfigurationManager.AppSettings["ReportPassword"], null);

		/// <summary>
		/// Runs one statement on the report client's database.
		/// </summary>
		internal static void Execute(string sql, params object[] values)
		{
			DataSourceExecutor executor = new DataSourceExecutor(Database);
			try
			{
				executor.OpenConnection();
				executor.ExecuteScalar(sql, values);
			}
			finally
			{
				executor.CloseConnection();
			}
		}
	}
}
