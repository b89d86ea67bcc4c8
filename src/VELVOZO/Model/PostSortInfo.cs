namespace VELVOZO.Model
{
	/// <summary>
	/// 贴子的一个分类
	/// </summary>
	public class PostSortInfo
	{
		public string Name = "";
		public string Intro = "";
	}
}
