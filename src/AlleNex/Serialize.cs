using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace AlleNex
{
	/// <summary>
	/// The binary form in which the site stores its settings.
	/// </summary>
	public class Serialize
	{
		public static byte[] BinSerializeObject(object obj)
		{
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, obj);
			return stream.ToArray();
		}

		public static object BinDeserializeObject(byte[] data)
		{
			return new BinaryFormatter().Deserialize(new MemoryStream(data));
		}
	}
}
