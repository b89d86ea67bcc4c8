/*
 * Wraps JavaScriptSerializer for JSON in both directions. Deserialization normalises its input and
 * lets parse errors reach the caller. Serialization returns an empty string for null input and for
 * any failure, and logs the failure through Tools.Err.
 */
using System;
using System.Web.Script.Serialization;

namespace SYDENOR.Update.Client
{
    /// <summary>
    /// JSON类，使用Web.Extensions实现
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// 把JSON格式文本反序列化为指定类型的对象
        /// <para>使用System.Web.Script.Serialization命名空间的JavaScriptSerializer实现</para>
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="json">JSON格式文本</param>
        /// <returns></returns>
        public static T JsonDeserialize<T>(string json)
        {
            if (json == null)
                json = "";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Null was replaced by "" above, so Trim cannot throw here. Surrounding whitespace is
            // removed before parsing.
            json = Convert.ToString(json).Trim();
            // This call has no try block, so malformed JSON throws straight to the caller.
            T val = serializer.Deserialize<T>(json);
            return val;
        }

        /// <summary>
        /// 把指定类型的对象序列化为转换为JSON龋
        /// <para>使用System.Web.Script.Serialization命名空间的JavaScriptSerializer实现</para>
        /// </summary>
        /// <param name="val">对象</param>
        /// <returns></returns>
        public static string JsonSerialize(object val)
        {
            string json = "";
            if (val == null)
                return "";

            {
                try
                {
                    JavaScriptSerializer ser = new JavaScriptSerializer();

                    json = ser.Serialize(val);
                }
                catch (Exception ex)
                {
                    Tools.Err("反序列化失败", ex);
                }
                // If Serialize threw, json keeps its initial "" and that is what gets returned,
                // the same value a null input gives.
                return json;
            }
        }
    }
}
