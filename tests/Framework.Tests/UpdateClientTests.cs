/*
 * Tests helpers of the update client: a JSON round trip through ToJson and
 * Serializer.JsonDeserialize, ToJson of null, IsNoData, logging only in debug mode, and an
 * InstallService failure that does not read the console. AppInfo.appClient.mode is static, so it
 * is saved when the test class is created and restored in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SYDENOR.Update.Client;
using Xunit;

namespace Framework.Tests
{
    public class UpdateClientTests : IDisposable
    {
        private readonly string before = AppInfo.appClient.mode;

        public void Dispose()
        {
            AppInfo.appClient.mode = before;
        }

        /// <summary>
        /// A public type with settable properties, as the JSON serializer needs.
        /// </summary>
        public class Release
        {
            public string Version { get; set; }
            public List<string> Files { get; set; }
        }

        [Fact]
        public void JsonGoesToTheObjectAndBack()
        {
            string json = new Release { Version = "2.1", Files = new List<string> { "a.dll", "b.exe" } }.ToJson();

            // Spaces and a newline around the text are accepted.
            Release release = Serializer.JsonDeserialize<Release>(" " + json + "\n");

            // Properties come out in declaration order with no spaces.
            Assert.Equal("{\"Version\":\"2.1\",\"Files\":[\"a.dll\",\"b.exe\"]}", json);
            Assert.Equal("2.1", release.Version);
            Assert.Equal(new[] { "a.dll", "b.exe" }, release.Files);
        }

        [Fact]
        public void ToJsonOfNullIsEmpty()
        {
            Assert.Equal("", ((object)null).ToJson());
        }

        [Fact]
        public void IsNoDataIsTrueForNullEmptyAndBlankText()
        {
            Assert.True(((string)null).IsNoData());
            Assert.True("".IsNoData());
            Assert.True(" \t ".IsNoData());
            Assert.False(" x ".IsNoData());
        }

        private static string Log(string type)
        {
            DateTime now = DateTime.Now;
            // The log path is Logs, then a month folder, then {type}_Upgrade_ with the day stamp.
            // It is read with Encoding.Default, and a missing file gives "".
            string file = Path.Combine(Directory.GetCurrentDirectory(), "Logs", now.ToString("yyyy-MM"), type + "_Upgrade_" + now.ToString("yyyyMMdd") + ".log");
            return File.Exists(file) ? File.ReadAllText(file, Encoding.Default) : "";
        }

        [Fact]
        public void LogsAreWrittenOnlyInDebugMode()
        {
            // A fresh tag tells this run's entries apart from others in the same daily file.
            string tag = Guid.NewGuid().ToString("N");
            // "Debug", null and "release" must write nothing. Only the lowercase "debug" set below
            // writes.
            foreach (string mode in new[] { "Debug", null, "release" })
            {
                AppInfo.appClient.mode = mode;
                Tools.Info("info " + tag);
                Tools.Err("error " + tag, new Exception());
            }
            Assert.DoesNotContain(tag, Log("Info"));
            Assert.DoesNotContain(tag, Log("Error"));

            AppInfo.appClient.mode = "debug";
            Tools.Info("info " + tag);
            // The one-argument Err overload also writes.
            Tools.Err("error " + tag);

            Assert.Contains("消息: info " + tag, Log("Info"));
            Assert.Contains("消息: error " + tag, Log("Error"));
        }

        [Fact]
        public void InstallServiceThatFailsReturnsWithoutWaitingForInput()
        {
            TextReader input = Console.In;
            // A waiting "x" would be consumed if InstallService read the console. The later check
            // finds it still there.
            Console.SetIn(new StringReader("x"));
            try
            {
                // HandleService is not public, so it is found by name and created through
                // reflection.
                object service = Activator.CreateInstance(typeof(Tools).Assembly.GetType("SYDENOR.Update.Client.HandleService"));
                Private.Call(service, "InstallService", Path.Combine(Path.GetTempPath(), "missing-service.exe"));

                Assert.Equal('x', Console.In.Read());
            }
            finally
            {
                Console.SetIn(input);
            }
        }
    }
}
