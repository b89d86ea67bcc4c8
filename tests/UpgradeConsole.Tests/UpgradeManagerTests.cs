/*
 * Tests the console upgrade manager's network and file steps. It fetches bytes from a private
 * LocalServer, copies files with a backup into temporary folders, and checks the error Upgrade
 * raises on this OS.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Framework.Tests;
using upgrade;
using Xunit;

namespace UpgradeConsole.Tests
{
    public class UpgradeManagerTests
    {
        [Fact]
        public async Task DownloadGivesTheBytesOfTheFile()
        {
            // Port 18732 differs from the fixture's 18731, so both servers can run at once; using
            // var disposes this one when the test ends.
            using var server = new LocalServer(18732);
            File.WriteAllText(Path.Combine(server.Root, "ePay", "latest.zip"), "zip bytes");

            byte[] data = await NetTools.Download($"http://127.0.0.1:{server.Port}/ePay/latest.zip");

            Assert.Equal("zip bytes", System.Text.Encoding.ASCII.GetString(data));
        }

        [Fact]
        public void CopyFilesBacksUpTheOldFileBeforeCopyingTheNewOne()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The backup and dest paths end in "/" because the test joins file names to them by
            // plain concatenation.
            string source = Path.Combine(root, "extracted"), backup = Path.Combine(root, "backup") + "/", dest = Path.Combine(root, "80") + "/";
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(dest);
            File.WriteAllText(Path.Combine(source, "app.dll"), "new");
            File.WriteAllText(Path.Combine(source, "readme.txt"), "not a dll");
            File.WriteAllText(dest + "app.dll", "old");

            // Only "*.dll" matches are copied. The existing dest app.dll must reach the backup
            // before it is overwritten, so the backup holds "old" and dest holds "new".
            new UpgradeManager().CopyFiles(source, "*.dll", backup, dest);

            Assert.Equal("new", File.ReadAllText(dest + "app.dll"));
            Assert.Equal("old", File.ReadAllText(backup + "app.dll"));
            Assert.False(File.Exists(dest + "readme.txt"));
            Directory.Delete(root, true);
        }

        [Fact]
        public void CopyFilesStopsWhenAFileCannotBeCopied()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string source = Path.Combine(root, "extracted"), dest = Path.Combine(root, "80") + "/";
            Directory.CreateDirectory(source);
            // A folder named app.dll at the destination makes copying app.dll there fail.
            Directory.CreateDirectory(dest + "app.dll");
            File.WriteAllText(Path.Combine(source, "app.dll"), "new");

            Assert.Throws<UnauthorizedAccessException>(() => new UpgradeManager().CopyFiles(source, "*.dll", Path.Combine(root, "backup") + "/", dest));
            Directory.Delete(root, true);
        }

        [Fact]
        public async Task UpgradeStopsOnThisOsWithItsOwnMessage()
        {
            // ThrowsAsync requires the exact type Exception, not a subclass.
            var error = await Assert.ThrowsAsync<Exception>(() => new UpgradeManager().Upgrade("latest"));

            Assert.Equal("the call to this method is supported only on windows OS !", error.Message);
        }
    }
}
