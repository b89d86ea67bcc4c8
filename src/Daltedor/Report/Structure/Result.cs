using System;
using System.Collections;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// The values of a report by cell: numbers, or text where a value is no number.
	/// </summary>
	[Serializable]
	public class Result : StructureBase
	{
		private Hashtable values = new Hashtable();

		public void Append(string cell, decimal value)
		{
			values[cell] = value;
		}

		public void Append(string cell, string value)
		{
			values[cell] = value;
		}
	}
}
