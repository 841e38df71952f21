using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// Starts and stops the stand-in devices of stubs/ (xpdev-start.sh, xpdev-stop.sh, xpdevice.py)
    /// for tests; needs root. Device N answers at 198.18.1.N and keeps its files in its folder.
    /// </summary>
    internal static class StandInDevices
    {
        /// <summary>
        /// The first two octets of the stand-in network, for Settings.device_network.
        /// </summary>
        public const string Network = "198.18";

        public static readonly string StubsFolder = FindStubs();

        /// <summary>
        /// Starts device <paramref name="number"/> with its files in <paramref name="folder"/>;
        /// options are xpdevice.py's, e.g. "--type", "TFT", "--io", "STD,SAB". A device already
        /// running under that number is stopped first.
        /// </summary>
        public static void Start(int number, string folder, params string[] options)
        {
            Run("xpdev-start.sh", number + " --folder \"" + folder + "\" " + string.Join(" ", options));
        }

        /// <summary>
        /// Stops the given devices; their addresses no longer answer ping.
        /// </summary>
        public static void Stop(params int[] numbers)
        {
            Run("xpdev-stop.sh", string.Join(" ", numbers));
        }

        public static IPAddress Address(int number)
        {
            return IPAddress.Parse(Network + ".1." + number);
        }

        private static void Run(string script, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + Path.Combine(StubsFolder, script) + "\" " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(script + " " + arguments + " failed: " + output);
                }
            }
        }

        private static string FindStubs()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string stubs = Path.Combine(dir.FullName, "stubs");
                if (File.Exists(Path.Combine(stubs, "xpdev-start.sh")))
                {
                    return stubs;
                }
            }
            throw new DirectoryNotFoundException("stubs/xpdev-start.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
