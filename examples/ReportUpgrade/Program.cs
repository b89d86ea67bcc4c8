// Example: the report client opens the dialog that builds a task from an old report file.
// The report client's settings (its database, the department code rule) are in App.config.
using System;
using System.Windows.Forms;
using Daltedor.Report.Client.Upgrade;

namespace ReportUpgrade
{
    public class Program
    {
        [STAThread]
        static void Main()
        {
            using (FormUpgrade dialog = new FormUpgrade())
            {
                Console.WriteLine(dialog.ShowDialog());
            }
        }
    }
}
