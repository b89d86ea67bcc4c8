/*
 * Inserts one post category, its name and intro, into velvozo_postSort through the DbHelper passed
 * to the constructor. Both values are sent as parameters.
 */
using System.Data;
using VELVOZO.Model;

namespace VELVOZO.DAL
{
	/// <summary>
	/// 贴子分类表 velvozo_postSort
	/// </summary>
	public class PostSort
	{
		private DbHelper dbHelper;

		public PostSort(DbHelper dbHelper)
		{
			this.dbHelper = dbHelper;
		}

		public void Insert(PostSortInfo postSort)
		{
			IDataParameter[] parms = {
				dbHelper.CreateParameter("@name", postSort.Name),
				dbHelper.CreateParameter("@intro", postSort.Intro)
			};
			dbHelper.ExecuteNonQuery(CommandType.Text, "insert into velvozo_postSort (name, intro) values (@name, @intro)", parms);
		}
	}
}
