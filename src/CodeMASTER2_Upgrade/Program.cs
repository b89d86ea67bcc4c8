using System;
using System.IO;
using System.Windows.Forms;

namespace CodeMASTER2_Upgrade
{
    public class Program
    {
        /// <summary>
        /// The USB memory the update comes on, named by the first argument.
        /// It holds the update in the folder "Update" and the image zip "Image.zip".
        /// </summary>
        public static string UsbMemoryDirectory = "";

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                UsbMemoryDirectory = args[0];
            }
            Setting.Load();
            Application.Run(new Form1());
        }

        /// <summary>
        /// "" while no USB memory holding an update is present; looked up on every read.
        /// </summary>
        public static string UpdateStorageDirectory
        {
            get
            {
                string dir = Path.Combine(UsbMemoryDirectory, "Update");
                return (UsbMemoryDirectory != "" && Directory.Exists(dir)) ? dir : "";
            }
        }

        public static string ZippedImageFile
        {
            get
            {
                string file = Path.Combine(UsbMemoryDirectory, "Image.zip");
                return (UpdateStorageDirectory != "" && File.Exists(file)) ? file : "";
            }
        }

        /// <summary>
        /// The main program's folder: the upgrade program sits beside the main program.
        /// </summary>
        public static string AppMainDirectory
        {
            get { return Path.GetDirectoryName(typeof(Program).Assembly.Location); }
        }

        public static string AppMainApp
        {
            get { return AppMainDirectory + @"\CodeMASTER2.exe"; }
        }

        public static string UpgradeAppFullPath
        {
            get { return AppMainDirectory + @"\" + Path.GetFileName(typeof(Program).Assembly.Location); }
        }

        public static string SettingFilePath
        {
            get { return AppMainDirectory + @"\Setting.ini"; }
        }

        /// <summary>
        /// Gives the form and its controls the texts of the language file, one "Name=Text" a line.
        /// </summary>
        public static void SetLanguageOf(Form form)
        {
            if (!File.Exists(Setting.LanguageFilePath))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(Setting.LanguageFilePath))
            {
                int at = line.IndexOf('=');
                if (at <= 0)
                {
                    continue;
                }
                string name = line.Substring(0, at);
                string text = line.Substring(at + 1);
                if (name == form.Name)
                {
                    form.Text = text;
                }
                foreach (Control control in form.Controls.Find(name, true))
                {
                    control.Text = text;
                }
            }
        }
    }
}
