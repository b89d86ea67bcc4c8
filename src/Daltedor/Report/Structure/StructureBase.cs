using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Daltedor.Report.Structure
{
	/// <summary>
	/// The one way the report structures are stored: as XML text holding every field they were given.
	/// </summary>
	[Serializable]
	public abstract class StructureBase
	{
		public string Serialize()
		{
			DataContractSerializer serializer = new DataContractSerializer(this.GetType());
			StringWriter text = new StringWriter();
			using( XmlWriter writer = XmlWriter.Create(text) )
			{
				serializer.WriteObject(writer, this);
			}
			return text.ToString();
		}
	}
}
