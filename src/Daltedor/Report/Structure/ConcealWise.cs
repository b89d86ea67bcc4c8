namespace Daltedor.Report.Structure
{
	/// <summary>
	/// Whether a form is shown.
	/// </summary>
	public enum ConcealWise
	{
		Display,
		Conceal
	}
}
