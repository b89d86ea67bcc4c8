namespace Daltedor.Report.Client.Logic
{
	public class DepartmentLogic
	{
		/// <summary>
		/// Keeps a department under its code, replacing one of the same code; parent is null at the top level.
		/// </summary>
		public static void Import(string id, string name, string parent, string note)
		{
			Runtime.Execute("delete from Department where Id={0} insert into Department (Id,Name,Parent,Note) values ({0},{1},{2},{3})",
				id, name, parent, note);
		}
	}
}
