using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Framework.Tests
{
    /// <summary>A static web server with directory listings (python3 -m http.server) on 127.0.0.1, serving a folder the test fills.</summary>
    public class LocalServer : IDisposable
    {
        public readonly int Port;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "upgrade-server-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public LocalServer(int port)
        {
            Port = port;
            Directory.CreateDirectory(Path.Combine(Root, "ePay"));
            process = Process.Start(new ProcessStartInfo("python3", "-m http.server " + Port + " --bind 127.0.0.1 --directory " + Root) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Draining stderr stops the server's request log from filling the pipe and blocking
            // the server.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // Up to 100 tries, 100 ms apart, which is about 10 seconds before a TimeoutException.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("the local server did not start");
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            // Waits for the process to exit so Root is no longer served when it is deleted.
            process.WaitForExit(5000);
            Directory.Delete(Root, true);
        }
    }
}
