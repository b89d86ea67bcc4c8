/*
 * Drives the upgrade window Form1 by calling its private timer handlers and clicking its buttons.
 * Program.UsbMemoryDirectory points at a fresh temp folder that plays the USB memory. MakeUpdate
 * fills that folder with an Update folder and an Image.zip. The tests check copying, extraction,
 * the relaunch of the main program, a failed extraction, button painting, waiting for the memory,
 * cancel and language texts. Each test's unique tag lets Dispose delete what it left in
 * Program.AppMainDirectory.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using CodeMASTER2_Upgrade;
using Xunit;

namespace Framework.Tests
{
    public class CodeMASTER2UpgradeTests : IDisposable
    {
        /// <summary>
        /// A new path per test instance, so no test sees another's update.
        /// </summary>
        private readonly string usb = Path.Combine(Path.GetTempPath(), "usb-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Program.AppMainDirectory is shared by all tests, so every name placed there carries this
        /// tag.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N");

        public CodeMASTER2UpgradeTests()
        {
            // Setting is static, so anything one test set, such as LanguageFilePath, is cleared
            // before the next.
            Setting.Reset();
            Program.UsbMemoryDirectory = usb;
        }

        public void Dispose()
        {
            // Several tests end with the main program relaunched, so it is ended here.
            ProcessCE.FindAndKill(Program.AppMainApp);
            Setting.Reset();
            // Each name may be a file or a folder, so both kinds are checked.
            foreach (string path in new[] { "copied-" + tag + ".txt", "sub-" + tag, "img-" + tag, "data-" + tag + ".udb" })
            {
                string full = Path.Combine(Program.AppMainDirectory, path);
                if (File.Exists(full)) File.Delete(full);
                if (Directory.Exists(full)) Directory.Delete(full, true);
            }
            if (Directory.Exists(usb)) Directory.Delete(usb, true);
        }

        private void MakeUpdate()
        {
            string update = Path.Combine(usb, "Update");
            Directory.CreateDirectory(Path.Combine(update, "sub-" + tag));
            File.WriteAllText(Path.Combine(update, "copied-" + tag + ".txt"), "top");
            File.WriteAllText(Path.Combine(update, "sub-" + tag, "inner.txt"), "inner");
            // The update holds a file with the upgrade's own name. The test checks that the
            // running upgrade's length is unchanged afterwards.
            File.WriteAllText(Path.Combine(update, "CodeMASTER2_Upgrade.exe"), "must not overwrite the running upgrade");
            using (ZipArchive zip = ZipFile.Open(Path.Combine(usb, "Image.zip"), ZipArchiveMode.Create))
            {
                // There are three entries: a file in a folder, a .udb file, and one whose path
                // climbs out with "../". Each entry's content is its own name.
                foreach (string name in new[] { "img-" + tag + "/pic.bmp", "data-" + tag + ".udb", "../escaped-" + tag + ".txt" })
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(name);
            }
        }

        [Fact]
        public void UpgradeCopiesTheUpdateExtractsTheImageAndRelaunchesTheMainProgram()
        {
            MakeUpdate();
            // Recorded before the upgrade, to be compared after the copy.
            long upgradeLength = new FileInfo(typeof(Program).Assembly.Location).Length;
            // The main program must be running so the kill tick has something to end.
            Process.Start(Program.AppMainApp);
            var form = new Form1();
            form.Show();
            // The tick handler is called directly instead of waiting for the timer, with a null
            // sender.
            Private.Call(form, "timerKillProcess_Tick", null, EventArgs.Empty);
            Assert.False(ProcessCE.IsRunning(Program.AppMainApp));

            Private.Field<ImageButton>(form, "btnDoUpdate").PerformClick();
            // The unzip tick follows the click, in the order the window runs them.
            Private.Call(form, "timerUnzip_Tick", null, EventArgs.Empty);

            string main = Program.AppMainDirectory;
            Assert.Equal("top", File.ReadAllText(Path.Combine(main, "copied-" + tag + ".txt")));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(main, "sub-" + tag, "inner.txt")));
            Assert.Equal(upgradeLength, new FileInfo(typeof(Program).Assembly.Location).Length);
            Assert.True(File.Exists(Path.Combine(main, "img-" + tag, "pic.bmp")));
            // The .udb entry is not extracted.
            Assert.False(File.Exists(Path.Combine(main, "data-" + tag + ".udb")));
            // The "../" entry does not land in the folder above the main directory.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(main), "escaped-" + tag + ".txt")));
            Assert.True(ProcessCE.IsRunning(Program.AppMainApp));
            // A completed upgrade closes the window.
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void AnImageZipThatCannotBeReadIsNoCompletedUpgrade()
        {
            MakeUpdate();
            // Image.zip is overwritten with text that is not a zip.
            File.WriteAllText(Path.Combine(usb, "Image.zip"), "not a zip");
            var form = new Form1();
            form.Show();
            Private.Call(form, "timerKillProcess_Tick", null, EventArgs.Empty);

            Private.Field<ImageButton>(form, "btnDoUpdate").PerformClick();
            Private.Call(form, "timerUnzip_Tick", null, EventArgs.Empty);

            // After the failed extraction, the window stays open with the completion label hidden
            // and the button enabled again. The main program is not relaunched.
            Assert.False(form.IsDisposed);
            Assert.False(Private.Field<Label>(form, "labelUpgradingCompleted").Visible);
            Assert.True(Private.Field<ImageButton>(form, "btnDoUpdate").Enabled);
            Assert.False(ProcessCE.IsRunning(Program.AppMainApp));
            form.Close();
        }

        [Fact]
        public void TheButtonDrawsThePictureOfItsState()
        {
            // Three distinct colors show which picture was drawn for each state.
            var button = new ImageButton { Image = Filled(Color.Red), OverImage = Filled(Color.Blue), PushedImage = Filled(Color.Lime) };

            Assert.Equal(Color.Blue.ToArgb(), Painted(button, ImageButton.ButtonState.Over));
            Assert.Equal(Color.Lime.ToArgb(), Painted(button, ImageButton.ButtonState.Pushed));
            Assert.Equal(Color.Red.ToArgb(), Painted(button, ImageButton.ButtonState.Normal));
            button.OverImage = null;
            // With no OverImage, the Over state draws the normal Image.
            Assert.Equal(Color.Red.ToArgb(), Painted(button, ImageButton.ButtonState.Over));
        }

        private static Bitmap Filled(Color color)
        {
            var bitmap = new Bitmap(32, 32);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
            return bitmap;
        }

        /// <summary>
        /// Paints the given state onto a 32x32 bitmap and samples the pixel at (5,5), which every
        /// filled picture covers.
        /// </summary>
        private static int Painted(ImageButton button, ImageButton.ButtonState state)
        {
            using (var target = new Bitmap(32, 32))
            {
                using (Graphics g = Graphics.FromImage(target)) button.doPaint(g, state);
                return target.GetPixel(5, 5).ToArgb();
            }
        }

        [Fact]
        public void WithoutTheUsbMemoryTheWindowAsksForItUntilItIsThere()
        {
            // The constructor only sets the path and nothing is created, so no memory is present
            // yet.
            var form = new Form1();
            form.Show();
            Assert.True(Private.Field<Label>(form, "labelNotReady").Visible);
            Assert.False(Private.Field<ImageButton>(form, "btnDoUpdate").Enabled);

            MakeUpdate();
            // The readiness check runs again once the update exists.
            Private.Call(form, "timer_Tick", null, EventArgs.Empty);

            Assert.True(Private.Field<Label>(form, "labelReady").Visible);
            Assert.True(Private.Field<ImageButton>(form, "btnDoUpdate").Enabled);
            form.Close();
        }

        [Fact]
        public void CancelRelaunchesTheMainProgramAndCloses()
        {
            var form = new Form1();
            form.Show();

            // Cancel works without any update present.
            Private.Field<ImageButton>(form, "btnClose").PerformClick();

            Assert.True(ProcessCE.IsRunning(Program.AppMainApp));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void TheLanguageFileOfTheSettingsGivesTheTexts()
        {
            string language = Path.Combine(Path.GetTempPath(), tag + ".lng");
            // Each line is key=value for one control or the form. The "no line" line has no "=",
            // and the form still loads.
            File.WriteAllText(language, "Form1=Aktualisierung\nlabelNotReady=USB-Speicher einstecken\nbtnClose=Abbrechen\nno line\n");
            Setting.LanguageFilePath = language;
            var form = new Form1();
            form.Show();

            Assert.Equal("Aktualisierung", form.Text);
            Assert.Equal("USB-Speicher einstecken", Private.Field<Label>(form, "labelNotReady").Text);
            Assert.Equal("Abbrechen", Private.Field<ImageButton>(form, "btnClose").Text);
            // A control the file does not name keeps its built-in text.
            Assert.Equal("Upgrade Now", Private.Field<ImageButton>(form, "btnDoUpdate").Text);
            form.Close();
            File.Delete(language);
        }
    }
}
