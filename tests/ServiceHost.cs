using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DTSDownloadSRV.exe run as the README runs it, under mono-service, with a product root of its own
    /// whose relay settings point at the shared relay stand-in.
    /// </summary>
    public class ServiceHost : IDisposable
    {
        public string Root { get; private set; }
        public string INIFolder { get { return Path.Combine(Root, "DTS", "INI"); } }
        public Process Process { get; private set; }

        public ServiceHost(string inName)
        {
            // Each host name gives its own folder under the shared test root, and reusing a name
            // reuses that folder with whatever it still holds.
            Root = Path.Combine(TestRoot.Path, "service-" + inName);
            Directory.CreateDirectory(INIFolder);
            RelayStandInHost.WriteSettings(Root, RelayStandInHost.Port);
        }

        public void WriteINI(string inFileName, params string[] inLines)
        {
            // Overwrites the file on each call; lines are joined with "\n" and the text ends with
            // one, so even zero lines give a single newline.
            File.WriteAllText(Path.Combine(INIFolder, inFileName), string.Join("\n", inLines) + "\n");
        }

        public void Start()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // --no-daemon keeps mono-service in the foreground, so Process follows the service
            // itself; -l puts the lock file in this root and -d runs from the test output folder,
            // where the executable is expected.
            ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:\"" + Path.Combine(Root, "service.lock") + "\" -d:\"" + folder + "\" DTSDownloadSRV.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
            };
            // Replaces the value TestRoot set in this process, so the service reads this host's
            // root and not the shared one.
            start.EnvironmentVariables["LORREVIA_ROOT"] = Root;
            Process = Process.Start(start);
        }

        public string Log
        {
            get
            {
                string folder = Path.Combine(Root, "DTS", "Log");
                // Reads the files fresh on each access and gives an empty string until the service
                // has made its log folder; with several daily files, their texts are joined in
                // GetFiles order.
                return Directory.Exists(folder) ? string.Concat(Directory.GetFiles(folder, "DTSDownloadSRV_*.log").Select(f => File.ReadAllText(f))) : string.Empty;
            }
        }

        public static void WaitFor(Func<bool> inCondition, string inWhat, int inSeconds = 60)
        {
            // Polls every 100 ms, so the default of 60 seconds allows at most 600 pauses before
            // giving up.
            for (int i = 0; i < inSeconds * 10 && !inCondition(); i++)
            {
                Thread.Sleep(100);
            }
            // Checks the condition once more, so a timeout fails the test with inWhat as the
            // message.
            Assert.True(inCondition(), inWhat);
        }

        public void Dispose()
        {
            if (Process != null && !Process.HasExited)
            {
                // A plain kill sends SIGTERM, which lets mono-service stop the service normally;
                // the call waits only for the kill command to finish.
                Process.Start("kill", Process.Id.ToString()).WaitForExit();
                if (!Process.WaitForExit(60000))
                {
                    // Reached only when the service has not exited within 60 seconds of SIGTERM.
                    Process.Kill();
                }
            }
        }
    }
}
