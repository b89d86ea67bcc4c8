using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// An intermediate formula.
	/// </summary>
	[Serializable]
	public class MedialFormula : StructureBase
	{
	}
}
