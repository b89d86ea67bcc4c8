using System;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// Who filled a report in, as flags.
	/// </summary>
	[Serializable]
	public class Avenue : StructureBase
	{
		private int flags;

		public Avenue(int flags)
		{
			this.flags = flags;
		}
	}
}
