using System.IO;

namespace Upgrade
{
    internal class Configure
    {
        public static string Url => "https://downloads.example/software/upgrade";

        private static bool isDev => File.Exists("Debug.txt");
    }
}
