/*
 * Holds a shared success marker and a JObject extension that returns a named property as text, or
 * null when it is absent.
 */
using Newtonsoft.Json.Linq;

namespace Upgrade
{
    internal static class Global
    {
        public const string Success = "SUCCESS";

        public static string JsonString(this JObject obj, string name)
        {
            if (!obj.ContainsKey(name))
            {
                return null;
            }

            return obj[name]?.ToString();
        }
    }
}
