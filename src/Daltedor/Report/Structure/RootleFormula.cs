using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// An index formula: the cell at a location is fetched by an expression.
	/// </summary>
	[Serializable]
	public class RootleFormula : StructureBase
	{
		private string location;
		private string expression;

		public RootleFormula(string location, string expression)
		{
			this.location = location;
			this.expression = expression;
		}
	}
}
