using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// An assisting formula.
	/// </summary>
	[Serializable]
	public class AssistFormula : StructureBase
	{
	}
}
