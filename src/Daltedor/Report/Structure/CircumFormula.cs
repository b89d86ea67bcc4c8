using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// An automatic formula: the cell at a location is computed from an expression.
	/// </summary>
	[Serializable]
	public class CircumFormula : StructureBase
	{
		private string location;
		private string expression;

		public CircumFormula(string location, string expression)
		{
			this.location = location;
			this.expression = expression;
		}
	}
}
