/*
 * Starts one relay process for the test run, lazily, the first time DataFolder or Port is read. It
 * writes an owners file with one owner and five datasets, and points the relay and S3 ini files
 * under the test root at the process. s_DataFolder is set last, so it is non-null only once the
 * process accepts connections and the settings exist. AddUpload fills the data folder, and
 * RandomBytes gives the same bytes for the same length.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lorrevia.com.Bridge.Common;

namespace Tests
{
    /// <summary>
    /// One relay stand-in for the test run, on a free loopback port, with a data folder the tests fill.
    /// The relay and S3 settings under the test root point at it.
    /// </summary>
    public static class RelayStandInHost
    {
        public const string OwnerCD = "OWNER01";
        public const string ClientDatasetID = "0123456789ABCDEF0123456789ABCDE1";
        public const string ServerDatasetID = "0123456789ABCDEF0123456789ABCDE2";
        public const string ClosedDatasetID = "0123456789ABCDEF0123456789ABCDE3";
        public const string PipelineDatasetID = "0123456789ABCDEF0123456789ABCDE4";
        public const string RestartDatasetID = "0123456789ABCDEF0123456789ABCDE5";

        private static string s_DataFolder;
        private static int s_Port;

        /// <summary>
        /// Derived from OwnerCD with the same Code_OwnerCD.GetID that AddUpload uses for upload
        /// IDs.
        /// </summary>
        public static string OwnerID { get { return Code_OwnerCD.GetID(OwnerCD); } }

        public static string DataFolder
        {
            get
            {
                if (s_DataFolder == null)
                {
                    doStart();
                }
                return s_DataFolder;
            }
        }

        public static int Port
        {
            // Reading DataFolder first makes sure the process is started before the port is handed
            // out.
            get { return (DataFolder != null) ? s_Port : 0; }
        }

        private static void doStart()
        {
            string data = Path.Combine(TestRoot.Path, "relay");
            Directory.CreateDirectory(data);
            // One owner line holds the same access ID and password written to INIRelayENV.ini,
            // followed by one dataset line for each dataset ID constant.
            File.WriteAllText(Path.Combine(data, "owners.txt"), string.Join(Environment.NewLine,
                "owner," + OwnerCD + ",relay-user,relay-pass",
                "dataset," + OwnerCD + "," + ClientDatasetID + ",DS01,Client encoded,200,100,true,false",
                "dataset," + OwnerCD + "," + ServerDatasetID + ",DS02,Server encoded,200,100,true,true",
                "dataset," + OwnerCD + "," + ClosedDatasetID + ",DS03,Closed,100,,false,false",
                "dataset," + OwnerCD + "," + PipelineDatasetID + ",DS04,Pipeline,200,100,true,false",
                "dataset," + OwnerCD + "," + RestartDatasetID + ",DS05,Restart,200,100,true,false"));
            // Binding to port 0 lets the system pick a free loopback port. The listener is stopped
            // again so the relay process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            s_Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RelayStandIn.exe");
            // The relay runs under mono and receives the port and the data folder as arguments.
            Process process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + s_Port + " \"" + data + "\"") { UseShellExecute = false });
            // Kills the relay when the test process exits or the domain unloads, and ignores
            // errors if it has already gone.
            EventHandler stop = (sender, e) => { try { process.Kill(); } catch (Exception) { } };
            AppDomain.CurrentDomain.ProcessExit += stop;
            AppDomain.CurrentDomain.DomainUnload += stop;
            // Tries a connection every 100 ms and rethrows the socket error when attempt 102
            // fails, at i = 101, about ten seconds in.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", s_Port)) { }
                    break;
                }
                catch (SocketException)
                {
                    if (i > 100) { throw; }
                    Thread.Sleep(100);
                }
            }
            // The settings are written only once the relay answers, and s_DataFolder is set after
            // them.
            WriteSettings(TestRoot.Path, s_Port);
            s_DataFolder = data;
        }

        /// <summary>Relay and storage settings of a product root.</summary>
        public static void WriteSettings(string inRoot, int inPort)
        {
            Directory.CreateDirectory(Path.Combine(inRoot, "UCS", "INI"));
            // INIRelayENV.ini points the relay client at the loopback port with the owner code and
            // the credentials from owners.txt.
            File.WriteAllText(Path.Combine(inRoot, "UCS", "INI", "INIRelayENV.ini"),
                "FQDN=127.0.0.1\nPort=" + inPort + "\nPrimaryOwnerCD=" + OwnerCD + "\nAccessID=relay-user\nAccessPassword=relay-pass\nHttpTimeoutMilliseconds=10000\n");
            Directory.CreateDirectory(Path.Combine(inRoot, "AWS", "INI"));
            // The S3 endpoint is the same process under /s3, so storage requests reach the relay
            // too.
            File.WriteAllText(Path.Combine(inRoot, "AWS", "INI", "AWSCommon.ini"), "S3Endpoint=http://127.0.0.1:" + inPort + "/s3\n");
        }

        /// <summary>Drops a file into uploads/ (complete) or uploading/ (in progress) of a dataset; the upload ID is the stand-in's.</summary>
        public static string AddUpload(string inDatasetID, string inFileName, byte[] inContent, bool inComplete, DateTime inEndTimeUtc)
        {
            // A complete upload goes under uploads and one still in progress under uploading, in a
            // folder per dataset.
            string folder = Path.Combine(DataFolder, inComplete ? "uploads" : "uploading", inDatasetID);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, inFileName);
            File.WriteAllBytes(path, inContent);
            // The file's last-write time carries inEndTimeUtc.
            File.SetLastWriteTimeUtc(path, inEndTimeUtc);
            // The ID is derived from "datasetID/fileName", so the same dataset and file name
            // always give the same upload ID.
            return Code_OwnerCD.GetID(inDatasetID + "/" + inFileName);
        }

        public static byte[] RandomBytes(int inLength)
        {
            byte[] bytes = new byte[inLength];
            // Seeding with the length makes the content repeatable: the same length gives the same
            // bytes on every run.
            new Random(inLength).NextBytes(bytes);
            return bytes;
        }
    }
}
