/*
 * Groups a form's five formula lists into one object, so a single Serialize call writes them all
 * as one XML text. The arrays are stored as the references given, and a null array is written as
 * null.
 */
using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// All formulas of a form.
	/// </summary>
	[Serializable]
	public class Formula : StructureBase
	{
		private CircumFormula[] circums;
		private AssistFormula[] assists;
		private RootleFormula[] rootles;
		private VerifyFormula[] verifies;
		private MedialFormula[] medials;

		public Formula(CircumFormula[] circums, AssistFormula[] assists, RootleFormula[] rootles, VerifyFormula[] verifies, MedialFormula[] medials)
		{
			this.circums = circums;
			this.assists = assists;
			this.rootles = rootles;
			this.verifies = verifies;
			this.medials = medials;
		}
	}
}
