using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace HomeMedia_Main.Tests
{
    /// <summary>
    /// Starts the stand-in web server of stubs/ when nothing answers on port 80, and stops what it started
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process process;

        public string Folder { get; private set; }

        public StandInServer()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "server.py")))
                dir = dir.Parent;
            Folder = Path.Combine(dir.FullName, "stubs");

            if (Answers())
                return;
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Folder, "server.py") + "\"") { UseShellExecute = false });
            // Polls up to 100 times at 100 ms, about ten seconds, for the port to accept.
            for (int i = 0; i < 100 && !Answers(); i++)
                Thread.Sleep(100);
        }

        private static bool Answers()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", 80);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // process stays null when a server was already answering, so only a server started
            // here is killed.
            if (process != null && !process.HasExited)
                process.Kill();
        }
    }
}
