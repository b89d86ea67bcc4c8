/*
 * Text helpers that escape a string for a double-quoted JS literal and join list items with a
 * separator.
 */
using System.Collections;

namespace VELVOZO.Utility
{
	public class WbText
	{
		/// <summary>
		/// 使文本可放在 JS 的双引号字符串中：转义反斜杠和双引号
		/// </summary>
		public static string EncodeQuot(string text)
		{
			// Backslashes are doubled first. Escaping quotes first would double the backslash just
			// added. With this order, a"b becomes a\"b.
			return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		/// <summary>
		/// 用分隔符连接各项
		/// </summary>
		public static string ArrayListToString(ArrayList list, char separator)
		{
			// The list is turned into a string array, so an item that is not a string throws
			// InvalidCastException.
			return string.Join(separator.ToString(), (string[])list.ToArray(typeof(string)));
		}
	}
}
