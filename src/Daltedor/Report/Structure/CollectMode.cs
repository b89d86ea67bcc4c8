namespace Daltedor.Report.Structure
{
	/// <summary>
	/// How a form's reports are collected: added up, or written in.
	/// </summary>
	public enum CollectMode
	{
		Overlay,
		WriteIn
	}
}
