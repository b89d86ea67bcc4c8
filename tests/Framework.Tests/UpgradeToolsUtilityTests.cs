/*
 * Checks an upgrade download helper against a local server whose Root folder the tests fill with
 * files. One DownloadsServer fixture on port 18731 is shared by every test in the class. The
 * constructor seeds the folder before each test. The tests then read the folder listing, one
 * file's date and length, and the download of a file to the filesystem root.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Upgrade;
using Xunit;

namespace Framework.Tests
{
    /// <summary>The downloads server on the port that the test project's App.config names.</summary>
    public class DownloadsServer : LocalServer
    {
        public DownloadsServer() : base(18731) { }
    }

    /// <summary>
    /// xUnit builds the DownloadsServer once and shares it across the class, but it builds a new
    /// test-class instance, and so runs the constructor, for each test.
    /// </summary>
    public class UpgradeToolsUtilityTests : IClassFixture<DownloadsServer>
    {
        private readonly LocalServer server;

        public UpgradeToolsUtilityTests(DownloadsServer server)
        {
            this.server = server;
            // "0123456789" is ten characters, so the length assertion below expects 10.
            File.WriteAllText(Path.Combine(server.Root, "ePay", "release-1.zip"), "0123456789");
            File.WriteAllText(Path.Combine(server.Root, "ePay", "notes.txt"), "notes");
            // The space checks that the listing maps the plain name to its URL-encoded form,
            // "my%20release.zip".
            File.WriteAllText(Path.Combine(server.Root, "ePay", "my release.zip"), "spaced");
            // A fixed UTC time lets the date be compared exactly; the test converts the result
            // with ToUniversalTime in case it comes back as local time.
            File.SetLastWriteTimeUtc(Path.Combine(server.Root, "ePay", "release-1.zip"), new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));
        }

        [Fact]
        public void GetFilesListsTheFolderOfTheServer()
        {
            var files = UpgradeToolsUtility.GetFiles("ePay");

            Assert.Contains("release-1.zip", files.Keys);
            Assert.Contains("notes.txt", files.Keys);
            Assert.Equal("my%20release.zip", files["my release.zip"]);
        }

        [Fact]
        public void GetFileInfoGivesTheDateAndLengthOfTheFile()
        {
            var info = UpgradeToolsUtility.GetFileInfo("ePay/release-1.zip");

            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc), info.Key.ToUniversalTime());
            Assert.Equal(10, info.Value);
        }

        [Fact]
        public async Task DownloadWritesTheFileAtTheRootUnderItsPathLessTheFirstFolder()
        {
            // A GUID in the name keeps runs apart, since the download lands outside the server
            // folder.
            string name = "upgrade-test-" + Guid.NewGuid().ToString("N") + ".zip";
            File.WriteAllText(Path.Combine(server.Root, "ePay", name), "payload");
            // "/" + name resolves to the root of the current drive or filesystem, which is where
            // Download is expected to write "ePay/name" once "ePay" is dropped.
            string target = Path.GetFullPath("/" + name);
            try
            {
                await UpgradeToolsUtility.Download("ePay/" + name);

                Assert.Equal("payload", File.ReadAllText(target));
            }
            finally
            {
                File.Delete(target);
            }
        }

        [Fact]
        public async Task DownloadOfAMissingFileFailsAndWritesNothing()
        {
            string name = "upgrade-missing-" + Guid.NewGuid().ToString("N") + ".zip";

            // ThrowsAnyAsync also accepts exceptions derived from Exception, so any failure type
            // passes.
            await Assert.ThrowsAnyAsync<Exception>(() => UpgradeToolsUtility.Download("ePay/" + name));

            Assert.False(File.Exists(Path.GetFullPath("/" + name)));
        }
    }
}
