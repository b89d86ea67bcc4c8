using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// A check formula with its name.
	/// </summary>
	[Serializable]
	public class VerifyFormula : StructureBase
	{
		private string expression;
		private string name;

		public VerifyFormula(string expression, string name)
		{
			this.expression = expression;
			this.name = name;
		}
	}
}
