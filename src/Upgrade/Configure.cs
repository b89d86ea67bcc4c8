using System.Configuration;
using System.IO;

namespace Upgrade
{
    internal class Configure
    {
        // The host program's appSettings key "UpgradeUrl" points the downloads server elsewhere.
        public static string Url => ConfigurationManager.AppSettings["UpgradeUrl"] ?? "https://downloads.example/software/upgrade";

        /// <summary>
        /// The relative path is checked against the current working directory, not the program
        /// folder.
        /// </summary>
        private static bool isDev => File.Exists("Debug.txt");
    }
}
