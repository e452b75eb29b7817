using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

namespace NorleNo.Common.Tools.CyBootLoaderHost.Tests
{
    /// <summary>Starts the application once, as Main does, for every test in the assembly.</summary>
    [SetUpFixture]
    public class TestSupport
    {
        public static string Dir;

        [SetUp]
        public void StartApplication()
        {
            new CyBootLoaderHostApp();
            Dir = Path.Combine(Path.GetTempPath(), "bootloader_host_tests_" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(Dir);
        }

        /// <summary>
        /// Writes a .cyacd file for the simulated target (silicon 1E9602AA rev 00 unless given):
        /// rows rows of rowSize bytes in array 0, each row's bytes different.
        /// </summary>
        public static string Cyacd(string name, int rows, int rowSize = 64, string header = "1E9602AA0000", int firstRow = 0)
        {
            StringBuilder text = new StringBuilder(header + "\r\n");
            for (int row = firstRow; row < firstRow + rows; row++)
            {
                byte[] line = new byte[5 + rowSize];
                line[1] = (byte)(row >> 8);
                line[2] = (byte)row;
                line[3] = (byte)(rowSize >> 8);
                line[4] = (byte)rowSize;
                for (int i = 0; i < rowSize; i++) line[5 + i] = (byte)(row * 7 + i + 1);
                int sum = 0;
                text.Append(':');
                foreach (byte b in line)
                {
                    sum += b;
                    text.Append(b.ToString("X2"));
                }
                text.Append(((byte)-sum).ToString("X2")).Append("\r\n");
            }
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text.ToString());
            return path;
        }

        /// <summary>Runs the message loop until the condition holds; false after the time.</summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 20000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Runs bootloader_host.exe from out/bin with the arguments; returns what it printed.</summary>
        public static string Run(params string[] args)
        {
            StringBuilder line = new StringBuilder();
            foreach (string arg in args) line.Append(" \"").Append(arg).Append('"');
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Exe + "\"" + line)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(info))
            {
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.Fail("bootloader_host.exe did not exit");
                }
                return output.Result;
            }
        }

        public static string Exe
        {
            get { return Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')), "bin", "bootloader_host.exe"); }
        }

        /// <summary>The simulated target's flash file, in the test home folder.</summary>
        public static string FlashFile
        {
            get { return NorleNo.Common.Transport.CySimulatedTarget.DefaultStateFile; }
        }
    }
}
