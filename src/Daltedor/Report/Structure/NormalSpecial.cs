/*
 * Holds an ordinary form's extended properties only so they can be serialized. The constructor
 * stores each argument in a private field, and StructureBase.Serialize writes every field into the
 * form's XML.
 */
using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// The extended properties of an ordinary form.
	/// </summary>
	[Serializable]
	public class NormalSpecial : StructureBase
	{
		private string region;
		/// <summary>
		/// An enum field is written by its member name, so renaming a CollectMode or ConcealWise
		/// member changes the stored text.
		/// </summary>
		private CollectMode collect;
		private string printRegion;
		private string displayRegion;
		private int decimals;
		private ConcealWise conceal;
		private string note;
		private string dataSource;

		public NormalSpecial(string region, CollectMode collect, string printRegion, string displayRegion, int decimals, ConcealWise conceal, string note, string dataSource)
		{
			this.region = region;
			this.collect = collect;
			this.printRegion = printRegion;
			this.displayRegion = displayRegion;
			this.decimals = decimals;
			this.conceal = conceal;
			this.note = note;
			this.dataSource = dataSource;
		}
	}
}
