/*
 * Converts an object to BinaryFormatter bytes and back, so the two methods must be used as a pair.
 * An object whose type is not serializable makes Serialize throw SerializationException.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VELVOZO.Utility
{
	/// <summary>
	/// 站点设置的二进制存储形式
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
