/*
 * Extension helpers: a blank-text test that treats null, empty and whitespace-only strings alike,
 * and a JSON conversion that returns an empty string for null and otherwise hands the object to
 * Serializer.JsonSerialize.
 */
using System;
using System.Web.Script.Serialization;

namespace SYDENOR.Update.Client
{
    public static class ExtendCust
    {
        /// <summary>
        /// 统一处理没有数据的各种情况：null、空字串、空白字符串
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNoData(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return true;
            // Trim strips whitespace, so "   " becomes "" and also counts as no data.
            if (s.Trim() == "")
                return true;
            return false;
        }

        /// <summary>
        /// 把指定类型的对象序列化为转换为JSON龋
        /// <para>使用System.Web.Script.Serialization命名空间的JavaScriptSerializer实现</para>
        /// </summary>
        /// <param name="val">对象</param>
        /// <returns></returns>
        public static string ToJson(this object val)
        {
            if (val == null)
                return "";

            return Serializer.JsonSerialize(val);
        }
    }
}
