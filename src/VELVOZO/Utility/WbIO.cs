/*
 * Replaces the file's contents with text encoded in the named charset. An unknown charset name
 * makes Encoding.GetEncoding throw ArgumentException.
 */
using System.IO;
using System.Text;

namespace VELVOZO.Utility
{
	public class WbIO
	{
		/// <summary>
		/// 以指定字符集写入文本文件，覆盖原有内容
		/// </summary>
		public static void WriteFile(string path, string text, string charset)
		{
			File.WriteAllText(path, text, Encoding.GetEncoding(charset));
		}
	}
}
