using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CodeMASTER2_Upgrade
{
    /// <summary>
    /// The running processes of a program, found by its path on this machine's process list.
    /// </summary>
    public class ProcessCE
    {
        public static bool IsRunning(string path)
        {
            return Find(path).Count > 0;
        }

        public static void FindAndKill(string path)
        {
            foreach (Process process in Find(path))
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        private static List<Process> Find(string path)
        {
            string file = FileNameOf(path);
            string name = Path.GetFileNameWithoutExtension(file).ToLower();
            List<Process> found = new List<Process>();
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.ProcessName.ToLower() == name || RunsProgram(process, file))
                    {
                        found.Add(process);
                    }
                }
                catch (InvalidOperationException)
                {
                    // the process has ended since the list was taken
                }
            }
            return found;
        }

        /// <summary>
        /// A program run by a runtime (mono) is listed under the runtime's name: its command line names the program.
        /// </summary>
        private static bool RunsProgram(Process process, string file)
        {
            string cmdline = "/proc/" + process.Id + "/cmdline";
            try
            {
                if (!File.Exists(cmdline))
                {
                    return false;
                }
                string[] args = File.ReadAllText(cmdline).Split('\0');
                return args.Length > 1 && FileNameOf(args[1]).ToLower() == file.ToLower();
            }
            catch (IOException)
            {
                return false; // the process has ended meanwhile
            }
        }

        private static string FileNameOf(string path)
        {
            return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }
    }
}
