using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SYNOVEX.Tests
{
    /// <summary>
    /// The stand-ins of stubs/ for the tests: a cable (a socat pty pair) whose Port end the port
    /// dialog lists, with the radio on its other end, and a second cable on which nothing answers.
    /// </summary>
    public class Cable : IDisposable
    {
        public const string Port = "/dev/ttyUSB7";
        public const string SilentPort = "/dev/ttyUSB8";
        public const string Password = "1234";
        private readonly Process[] processes;

        public Cable()
        {
            string radio = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Radio.exe");
            processes = new Process[] { Pair(Port), Pair(SilentPort), Start("mono", radio + " " + End(Port) + " " + Password) };
        }

        private static Process Pair(string link)
        {
            Process socat = Start("socat", "pty,raw,echo=0,link=" + link + " pty,raw,echo=0,link=" + End(link));
            while (!File.Exists(End(link)))
                Thread.Sleep(100);
            return socat;
        }

        /// <summary>
        /// The radio's end, out of /dev so that the port dialog does not list it.
        /// </summary>
        private static string End(string link)
        {
            return "/tmp/" + Path.GetFileName(link) + "-end";
        }

        private static Process Start(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            Process process = Process.Start(info);
            process.BeginOutputReadLine();
            return process;
        }

        public void Dispose()
        {
            // SIGTERM, so that socat removes its links.
            Process.Start("kill", string.Join(" ", Array.ConvertAll(processes, p => p.Id.ToString()))).WaitForExit();
        }
    }

    [CollectionDefinition("cable")]
    public class CableCollection : ICollectionFixture<Cable>
    {
    }
}
