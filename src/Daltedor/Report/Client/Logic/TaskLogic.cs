namespace Daltedor.Report.Client.Logic
{
	public class TaskLogic
	{
		/// <summary>
		/// Adds a task; a task of the same code already there fails.
		/// </summary>
		public static void Append(string code, string name, int period, string note, bool closed)
		{
			Runtime.Execute("insert into Task (Code,Name,Period,Note,Closed) values ({0},{1},{2},{3},{4})",
				code, name, period, note, closed);
		}

		/// <summary>
		/// Adds a form (scheme) of a task with its serialized property, formulas and format.
		/// </summary>
		public static void UpgradeScheme(string task, string code, string name, int kind, string note, string unit, string parent, string property, string formula, string format)
		{
			Runtime.Execute("insert into Scheme (Task,Code,Name,Kind,Note,Unit,Parent,Property,Formula,Format) values ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9})",
				task, code, name, kind, note, unit, parent, property, formula, format);
		}

		/// <summary>
		/// Adds a department's report of a form of a task with its serialized reporter and result.
		/// </summary>
		public static void UpgradeReport(string task, string department, string ordinal, string scheme, string unit, string reporter, string result)
		{
			Runtime.Execute("insert into Report (Task,Department,Ordinal,Scheme,Unit,Reporter,Result) values ({0},{1},{2},{3},{4},{5},{6})",
				task, department, ordinal, scheme, unit, reporter, result);
		}
	}
}
