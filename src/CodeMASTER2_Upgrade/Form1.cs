/*
 * Updates an application from a removable source: it waits for an update folder, copies that
 * folder into the main application's directory, extracts a zipped image there, and then restarts
 * the main program. The one-second timer enables the upgrade button whenever
 * Program.UpdateStorageDirectory is non-empty. The button's click runs the recursive copy on the
 * UI thread and then enables timerUnzip. That timer's single tick extracts the archive and, on
 * success, calls btnClose_Click to start Program.AppMainApp and close the form. The copy and the
 * extraction both report through progressBar1 and labelStatus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Media;
using System.Diagnostics;
using System.IO;

namespace CodeMASTER2_Upgrade
{
    public class Form1 : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelNotReady;
        /// <summary>
        /// Enabled at design time to poll every 1000 ms; btnDoUpdate_Click turns it off and turns
        /// it back on only if the copy throws.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private CodeMASTER2_Upgrade.ImageButton btnDoUpdate;
        private System.Windows.Forms.Label label4;
        private CodeMASTER2_Upgrade.ImageButton btnClose;
        private System.Windows.Forms.Panel panelProgress;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelUpgradingInProgress;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelReady;
        private System.Windows.Forms.Label labelUpgradingCompleted;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Timer timerKillProcess;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Starts disabled. btnDoUpdate_Click enables it after the copy, so the extraction runs on
        /// a later tick instead of inside the click handler.
        /// </summary>
        private System.Windows.Forms.Timer timerUnzip;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.labelNotReady = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer();
            this.label4 = new System.Windows.Forms.Label();
            this.panelProgress = new System.Windows.Forms.Panel();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelUpgradingCompleted = new System.Windows.Forms.Label();
            this.labelUpgradingInProgress = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnDoUpdate = new CodeMASTER2_Upgrade.ImageButton();
            this.labelReady = new System.Windows.Forms.Label();
            this.timerKillProcess = new System.Windows.Forms.Timer();
            this.btnClose = new CodeMASTER2_Upgrade.ImageButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.timerUnzip = new System.Windows.Forms.Timer();
            this.panelProgress.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelNotReady
            // 
            this.labelNotReady.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Regular);
            this.labelNotReady.Location = new System.Drawing.Point(18, 2);
            this.labelNotReady.Name = "labelNotReady";
            this.labelNotReady.Size = new System.Drawing.Size(534, 136);
            this.labelNotReady.Text = "Insert USB memory containing the updated software into the USB port on the machin" +
                "e back.";
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.FromArgb(((byte)(141)), ((byte)(161)), ((byte)(185)));
            this.label4.Font = new System.Drawing.Font("Tahoma", 32F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(0, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(800, 60);
            this.label4.Text = "Upgrade Software";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panelProgress
            // 
            this.panelProgress.BackColor = System.Drawing.Color.FromArgb(((byte)(141)), ((byte)(161)), ((byte)(185)));
            this.panelProgress.Controls.Add(this.labelStatus);
            this.panelProgress.Controls.Add(this.labelUpgradingCompleted);
            this.panelProgress.Controls.Add(this.labelUpgradingInProgress);
            this.panelProgress.Controls.Add(this.progressBar1);
            this.panelProgress.Location = new System.Drawing.Point(10, 309);
            this.panelProgress.Name = "panelProgress";
            this.panelProgress.Size = new System.Drawing.Size(555, 161);
            // 
            // labelStatus
            // 
            this.labelStatus.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Regular);
            this.labelStatus.Location = new System.Drawing.Point(28, 92);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(515, 27);
            this.labelStatus.Text = "Copying update files... Please wait.";
            // 
            // labelUpgradingCompleted
            // 
            this.labelUpgradingCompleted.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Regular);
            this.labelUpgradingCompleted.Location = new System.Drawing.Point(23, 33);
            this.labelUpgradingCompleted.Name = "labelUpgradingCompleted";
            this.labelUpgradingCompleted.Size = new System.Drawing.Size(498, 50);
            this.labelUpgradingCompleted.Text = "Upgrading has been completed.";
            // 
            // labelUpgradingInProgress
            // 
            this.labelUpgradingInProgress.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Regular);
            this.labelUpgradingInProgress.Location = new System.Drawing.Point(18, 16);
            this.labelUpgradingInProgress.Name = "labelUpgradingInProgress";
            this.labelUpgradingInProgress.Size = new System.Drawing.Size(376, 67);
            this.labelUpgradingInProgress.Text = "Upgrading is now in process.      Please wait...";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(31, 123);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(490, 24);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((byte)(141)), ((byte)(161)), ((byte)(185)));
            this.panel1.Controls.Add(this.btnDoUpdate);
            this.panel1.Controls.Add(this.labelReady);
            this.panel1.Controls.Add(this.labelNotReady);
            this.panel1.Location = new System.Drawing.Point(10, 76);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(555, 219);
            // 
            // btnDoUpdate
            // 
            this.btnDoUpdate.BackColor = System.Drawing.Color.FromArgb(((byte)(141)), ((byte)(161)), ((byte)(185)));
            this.btnDoUpdate.DisabledImage = ((System.Drawing.Image)(resources.GetObject("btnDoUpdate.DisabledImage")));
            this.btnDoUpdate.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnDoUpdate.Image = ((System.Drawing.Image)(resources.GetObject("btnDoUpdate.Image")));
            this.btnDoUpdate.Location = new System.Drawing.Point(348, 99);
            this.btnDoUpdate.Name = "btnDoUpdate";
            this.btnDoUpdate.PressedImage = ((System.Drawing.Image)(resources.GetObject("btnDoUpdate.PressedImage")));
            this.btnDoUpdate.Size = new System.Drawing.Size(195, 108);
            this.btnDoUpdate.TabIndex = 56;
            this.btnDoUpdate.Text = "Upgrade Now";
            this.btnDoUpdate.Click += new System.EventHandler(this.btnDoUpdate_Click);
            // 
            // labelReady
            // 
            this.labelReady.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Regular);
            this.labelReady.Location = new System.Drawing.Point(21, 14);
            this.labelReady.Name = "labelReady";
            this.labelReady.Size = new System.Drawing.Size(346, 124);
            this.labelReady.Text = "Upgrading is now available.  Press the button below to start upgrading.";
            // 
            // timerKillProcess
            // 
            this.timerKillProcess.Enabled = true;
            this.timerKillProcess.Interval = 1000;
            this.timerKillProcess.Tick += new System.EventHandler(this.timerKillProcess_Tick);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(((byte)(168)), ((byte)(197)), ((byte)(227)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnClose.DisabledImage = null;
            this.btnClose.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.Location = new System.Drawing.Point(678, 385);
            this.btnClose.Name = "btnClose";
            this.btnClose.OverImage = null;
            this.btnClose.PressedImage = ((System.Drawing.Image)(resources.GetObject("btnClose.PressedImage")));
            this.btnClose.Size = new System.Drawing.Size(115, 84);
            this.btnClose.TabIndex = 58;
            this.btnClose.Text = "Cancel";
            this.btnClose.TextOffset = new System.Drawing.Point(2, 2);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(1, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(208, 121);
            this.label1.Text = "*** WARNING:  DO NOT turn off power switch while upgrading.";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(7, 138);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(202, 101);
            this.label2.Text = "It will damage the program causing failure in booting the system.";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Yellow;
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new System.Drawing.Point(581, 76);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(212, 235);
            // 
            // timerUnzip
            // 
            this.timerUnzip.Interval = 1000;
            this.timerUnzip.Tick += new System.EventHandler(this.timerUnzip_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((byte)(168)), ((byte)(197)), ((byte)(227)));
            this.ClientSize = new System.Drawing.Size(800, 480);
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelProgress);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.label4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panelProgress.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public Form1()
        {
            InitializeComponent();
        }

        private void timer_Tick(object sender, System.EventArgs e)
        {
            // The button is disabled only while the source path is the empty string.
            btnDoUpdate.Enabled = (Program.UpdateStorageDirectory != "");
            btnDoUpdate.Invalidate();

            if (btnDoUpdate.Enabled)
            {
                labelNotReady.Visible = false;
                labelReady.Visible = true;
            }
            else
            {
                labelNotReady.Visible = true;
                labelReady.Visible = false;
            }
        }

        /// <summary>
        /// Mirrors sDirectory into Program.AppMainDirectory, files first and then each subfolder
        /// depth-first. sDirectory must begin with Program.UpdateStorageDirectory, because that
        /// prefix is cut off to get the relative path. For example, with the source root "\U" and
        /// sDirectory "\U\Data", relPath is "\Data" and files go to AppMainDirectory + "\Data\".
        /// The progress bar is reset for each folder, so it only counts files in the current
        /// folder.
        /// </summary>
        private void CopyAllInDirectory(string sDirectory)
        {
            System.IO.DirectoryInfo srcInfo = new System.IO.DirectoryInfo(sDirectory);
            System.IO.FileInfo[] srcFiles = srcInfo.GetFiles();
            progressBar1.Maximum = 0;
            progressBar1.Maximum = srcFiles.Length;
            progressBar1.Value = 0;

            string relPath = sDirectory.Substring(Program.UpdateStorageDirectory.Length);
            string sDestDir = Program.AppMainDirectory + relPath + @"\";

            //Create the dest folder
            if (!System.IO.Directory.Exists(sDestDir))
            {
                System.IO.Directory.CreateDirectory(sDestDir);
                // If the folder still does not exist, this folder and all its subfolders are
                // skipped without any message.
                if (!System.IO.Directory.Exists(sDestDir)) return;
            }

            //Copy files first
            string sUpgradeAppLower = Program.UpgradeAppFullPath.ToLower();
            foreach (System.IO.FileInfo pFile in srcFiles)
            {
                string sDestFile = sDestDir + pFile.Name;
                string sDestFileLower = sDestFile.ToLower();

                // A file whose destination equals Program.UpgradeAppFullPath, ignoring case, is
                // neither copied nor counted.
                if (sDestFileLower != sUpgradeAppLower)
                {
                    if (progressBar1.Value < progressBar1.Maximum) progressBar1.Value++;
                    try
                    {
                        // After the decrement n is 1, so the check below always holds, and a size
                        // mismatch always waits one second.
                        int n = 2;
                        n--;
                        // The copy goes to a "~" sibling, and the existing destination is replaced
                        // only when the copy's length matches the source. If the lengths differ,
                        // the old file stays and the loop moves on without copying this file.
                        string tmpFile = sDestFile + "~";
                        if (System.IO.File.Exists(tmpFile))
                            System.IO.File.Delete(tmpFile);
                        System.IO.File.Copy(pFile.FullName, tmpFile);

                        //Check length
                        System.IO.FileInfo tmpInfo = new System.IO.FileInfo(tmpFile);
                        if (tmpInfo.Length != pFile.Length)
                        {
                            //Invalid size, discard the copy
                            System.IO.File.Delete(tmpFile);
                            if (n >= 0) System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            //Overwrite destination file
                            if (System.IO.File.Exists(sDestFile))
                                System.IO.File.Delete(sDestFile);
                            System.IO.File.Move(tmpFile, sDestFile);
                        }
                        // Each copied file adds 250 ms, so a folder of 40 files takes at least 10
                        // s.
                        System.Threading.Thread.Sleep(250);
                    }
                    catch
                    {
                        // A failure on one file shows its path for 5 s and the loop continues with
                        // the next file. Only errors outside this try, such as listing a folder,
                        // reach the caller's catch.
                        this.labelStatus.Text = "File copy error: " + sDestFile;
                        this.labelStatus.Refresh();
                        System.Threading.Thread.Sleep(5000);
                    }
                }

            }

            //Recurse
            System.IO.DirectoryInfo[] pDir = srcInfo.GetDirectories();
            foreach (System.IO.DirectoryInfo pSubDir in pDir)
            {
                CopyAllInDirectory(pSubDir.FullName);
            }
        }

        private void btnDoUpdate_Click(object sender, System.EventArgs e)
        {
            timer.Enabled = false;
            panelProgress.Visible = true;
            labelUpgradingInProgress.Visible = true;
            labelUpgradingCompleted.Visible = false;
            btnClose.Visible = false;
            labelStatus.Visible = true;
            btnDoUpdate.Enabled = false;
            // The copy blocks the message loop, so the panel is painted now or it would not appear
            // until the copy ends.
            panelProgress.Refresh();

            try
            {
                //Copy the stuff in update folder to App folder
                CopyAllInDirectory(Program.UpdateStorageDirectory);
                timerUnzip.Enabled = true;
            }
            catch (System.Exception ex)
            {
                // On failure the form returns to its ready state and polling resumes.
                System.Windows.Forms.MessageBox.Show(ex.Message.ToString());
                timer.Enabled = true;
                panelProgress.Visible = false;
                btnDoUpdate.Enabled = true;
                btnClose.Enabled = true;
                btnClose.Visible = true;
            }

        }

        /// <summary>
        /// Rejects archive entry names that start at a root, contain a drive colon, or have a ".."
        /// segment under either separator. For example, "bin/app.exe" passes and "bin/../../x"
        /// fails.
        /// </summary>
        private static bool StaysInsideDirectory(string entryName)
        {
            if (entryName.StartsWith("/") || entryName.StartsWith("\\") || entryName.IndexOf(':') >= 0)
                return false;
            foreach (string part in entryName.Split('/', '\\'))
            {
                if (part == "..") return false;
            }
            return true;
        }

        /// <summary>
        /// Each progress event adds one to the bar. If events outnumber zf.Count, the increment can
        /// go past Maximum; that exception is swallowed. DoEvents lets the form repaint while
        /// extraction holds the UI thread.
        /// </summary>
        private void zf_ExtractProgress(object sender, Ionic.Zip.ExtractProgressEventArgs e)
        {
            try
            {
                progressBar1.Value++;
            }
            catch
            {
            }
            progressBar1.Refresh();
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Serves as both the Cancel action and the final step after a successful upgrade. Either
        /// way it starts Program.AppMainApp with no arguments, beeps, waits 3 s and closes with
        /// DialogResult.Cancel.
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            System.Diagnostics.ProcessStartInfo myProcess = new System.Diagnostics.ProcessStartInfo(Program.AppMainApp, "");
            System.Diagnostics.Process.Start(myProcess);
            System.Media.SystemSounds.Beep.Play();
            System.Threading.Thread.Sleep(3000);
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            Program.SetLanguageOf(this);
            // Calling the tick handler directly sets the ready and not-ready labels before the
            // first 1 s tick.
            timer_Tick(null, null);
            panelProgress.Visible = false;
        }

        private void timerKillProcess_Tick(object sender, System.EventArgs e)
        {
            // The timer turns itself off first, so this check runs only once, one second after the
            // form is created.
            timerKillProcess.Enabled = false;

            //Kill the target app if it is running
            if (ProcessCE.IsRunning(Program.AppMainApp))
            {
                ProcessCE.FindAndKill(Program.AppMainApp);
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Runs once. If Program.ZippedImageFile is empty, extraction is skipped and the upgrade
        /// goes straight to completion. An entry is skipped when its name contains "udb" anywhere
        /// (case-sensitive) or when StaysInsideDirectory rejects it. A failure on one entry is
        /// shown for 5 s and extraction continues.
        /// </summary>
        private void timerUnzip_Tick(object sender, System.EventArgs e)
        {
            timerUnzip.Enabled = false;

            if (Program.ZippedImageFile != "")
            {
                //Unzip image file
                try
                {
                    Ionic.Zip.ZipFile zf = new Ionic.Zip.ZipFile(Program.ZippedImageFile);
                    zf.Password = "<ZIP_PASSWORD>";

                    // The maximum counts every entry, including the ones skipped below.
                    progressBar1.Maximum = zf.Count;
                    progressBar1.Value = 0;

                    zf.ExtractProgress += new EventHandler<Ionic.Zip.ExtractProgressEventArgs>(zf_ExtractProgress);
                    foreach (Ionic.Zip.ZipEntry ze in zf)
                    {
                        if (ze.FileName.IndexOf("udb") == -1 && StaysInsideDirectory(ze.FileName))
                        {
                            try
                            {
                                ze.Extract(Program.AppMainDirectory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                            }
                            catch (System.Exception ex)
                            {
                                this.labelStatus.Text = ze.FileName + " -> " + ex.Message;
                                this.labelStatus.Refresh();
                                System.Threading.Thread.Sleep(5000);
                            }
                        }
                    }
                    zf.Dispose();
                }
                catch
                {
                    labelStatus.Visible = false;
                    labelUpgradingInProgress.Visible = false;
                    btnDoUpdate.Enabled = true;
                    btnClose.Visible = true;
                    // An image that cannot be read is no completed upgrade: the main program is
                    // not relaunched, and the upgrade can be tried again or cancelled.
                    return;
                }
            }

            labelStatus.Visible = false;
            labelUpgradingInProgress.Visible = false;
            labelUpgradingCompleted.Visible = true;
            panelProgress.Visible = false;
            panelProgress.Refresh();
            System.Threading.Thread.Sleep(1000);

            // Reuses the Cancel handler to relaunch the main program and close the form.
            btnClose_Click(null, null);
        }
    }
}
