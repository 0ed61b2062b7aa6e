/*
 * Checks two ways the service must refuse to run. It exits on an empty relay FQDN after logging
 * [900] and removing its lock file, and it exits on a wrong relay password after logging
 * UCSUnauthorizedException.
 */
using System;
using System.IO;
using System.Linq;
using lorrevia.com.DTS.Download;
using Xunit;

namespace Tests
{
    public class ServiceStartTests
    {
        [Fact]
        public void AnEmptyRelayFQDNRefusesTheStart()
        {
            using (ServiceHost host = new ServiceHost("nofqdn"))
            {
                // Replaces the relay settings the ServiceHost constructor wrote with a single
                // empty FQDN line.
                File.WriteAllText(Path.Combine(host.Root, "UCS", "INI", "INIRelayENV.ini"), "FQDN=\n");
                host.Start();
                Assert.True(host.Process.WaitForExit(60000));
                Assert.Contains("[900]", host.Log);
                // After the exit, the lock file passed to mono-service with -l must be gone.
                Assert.False(File.Exists(Path.Combine(host.Root, "service.lock")));
            }
        }

        [Fact]
        public void AnUnauthorizedRelayStopsTheService()
        {
            using (ServiceHost host = new ServiceHost("unauthorized"))
            {
                string relay = Path.Combine(host.Root, "UCS", "INI", "INIRelayENV.ini");
                File.WriteAllText(relay, File.ReadAllText(relay).Replace("AccessPassword=relay-pass", "AccessPassword=wrong"));
                host.WriteINI(INIDownloadSRV.c_FileName, "ServiceStartWaitSeconds_Boot=0", "CheckEnqueueIntervalMilliSeconds=500");
                host.Start();
                Assert.True(host.Process.WaitForExit(60000));
                // The service must exit by itself within 60 seconds, and the exception's type name
                // must appear in its log.
                Assert.Contains("UCSUnauthorizedException", host.Log);
            }
        }
    }
}
