/*
 * Each test builds a profile that points at a UDP collector on an OS-chosen loopback port,
 * captures on "lo", sends three datagrams to a new port, and parses the NetFlow v5 records that
 * reach the collector. The nested Service subclass exposes the protected service callbacks and
 * reads or writes SensorService's private fields by name. This lets a test install a running
 * CaptureDevices, a cancellation source or a task before calling pause, stop or a custom command.
 * Capture is stopped in finally blocks, so a failing assertion does not leave it running into the
 * next test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Fenbelix.Sensor;
using Fenbelix.Sensor.Export;
using Fenbelix.Sensor.Properties;
using Microsoft.Win32;
using QuataRo.Licensing;
using RoutingTable;
using Xunit;

// Capture on the loopback device "lo" (run as root, MONO_IOMAP=all), export to collectors on
// 127.0.0.1. Everything starts behind the licence check: no test calls OnStart or StartDebug.
public class SensorServiceTests
{
    class Service : SensorService
    {
        public Service(string profile) : base(profile) { }
        public void Command(int command) { OnCustomCommand(command); }
        public void StopNow() { OnStop(); }
        public void PauseThenContinue() { OnPause(); OnContinue(); }
        public object this[string field]
        {
            // Looks the field up on SensorService rather than GetType(), because private fields
            // declared on a base class are not found through the derived type.
            get { return typeof(SensorService).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
            set { typeof(SensorService).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value); }
        }
    }

    /// <summary>
    /// Built from the network-order bytes with the machine's byte order, the same way Records reads
    /// addresses, so the two compare equal on any endianness.
    /// </summary>
    static readonly uint Loopback = BitConverter.ToUInt32(IPAddress.Loopback.GetAddressBytes(), 0);
    /// <summary>
    /// A random base in 40000–49999 makes it unlikely that records from an earlier run match this
    /// run's ports; Send pre-increments it, so each call gets a new port.
    /// </summary>
    static int port = 40000 + new Random().Next(10000);

    static UdpClient Collector()
    {
        // Port 0 lets the OS pick a free port, which Profile reads back; the 300 ms timeout makes
        // Receive throw, so Records can re-check its deadline.
        var c = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        c.Client.ReceiveTimeout = 300;
        return c;
    }

    // A profile that captures "lo" and flushes every flow at each one-second cache revision.
    static Settings Profile(UdpClient collector, bool nextHop = false)
    {
        var s = new Settings { RemoteHost = "127.0.0.1", RemotePort = ((IPEndPoint)collector.Client.LocalEndPoint).Port, DetectNextHopAddress = nextHop };
        s.FlowCache.CacheSize = 0;
        s.FlowCache.CacheRevisionInterval = 1;
        s.Interfaces["lo"] = new InterfaceSettings { Name = "lo" };
        return s;
    }

    static CaptureDevices Start(Settings settings)
    {
        var devices = new CaptureDevices(settings);
        devices.ChooseInterfaces();
        devices.StartCapture();
        return devices;
    }

    // Three UDP datagrams over loopback to a fresh port; returns the port.
    static int Send()
    {
        int dport = ++port;
        using (var udp = new UdpClient())
            for (int i = 0; i < 3; i++) udp.Send(new byte[10], 10, "127.0.0.1", dport);
        return dport;
    }

    /// <summary>
    /// Big-endian 16-bit read: the bytes 0x00, 0x05 at o give 5.
    /// </summary>
    static uint U16(byte[] b, int o) { return (uint)(b[o] << 8 | b[o + 1]); }

    // The v5 records for the ports given that reach the collector within the time given:
    // source, destination, next hop (as the network bytes), protocol, packets, port.
    static List<uint[]> Records(UdpClient collector, double seconds, params int[] dports)
    {
        var found = new List<uint[]>();
        IPEndPoint from = null;
        for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end;)
        {
            byte[] d;
            // A receive timeout only skips to the next deadline check; Receive itself blocks for
            // up to 300 ms, so the loop does not spin.
            try { d = collector.Receive(ref from); } catch (SocketException) { continue; }
            // The first two bytes of every datagram must carry version 5.
            Assert.Equal(5u, U16(d, 0));
            // Records are 48 bytes each and follow a 24-byte header, and the bound skips a
            // trailing partial record; a 72-byte datagram holds one record, at offset 24. The
            // source, destination and next hop are at 0, 4 and 8, the packet count is the 32-bit
            // value at 16, the destination port is at 34 and the protocol is at 38.
            for (int o = 24; o + 48 <= d.Length; o += 48)
                if (Array.IndexOf(dports, (int)U16(d, o + 34)) >= 0)
                    found.Add(new[] { BitConverter.ToUInt32(d, o), BitConverter.ToUInt32(d, o + 4), BitConverter.ToUInt32(d, o + 8), d[o + 38], U16(d, o + 16) << 16 | U16(d, o + 18), U16(d, o + 34) });
        }
        return found;
    }

    [Fact]
    public void CaptureOnTheProfilesLoopbackInterfaceExportsV5UntilStopped()
    {
        using (var collector = Collector())
        {
            var devices = Start(Profile(collector));
            List<uint[]> records;
            try { records = Records(collector, 4, Send()); }
            finally { devices.StopCapture(); }
            Assert.NotEmpty(records);
            // 17 is UDP; both addresses must be loopback in every matching record.
            Assert.All(records, r => Assert.Equal(new uint[] { Loopback, Loopback, 17 }, new[] { r[0], r[1], r[3] }));
            // The packet counts across all records must sum to exactly the three sent, so a flow
            // may be split over records but never counted twice.
            Assert.Equal(3u, (uint)records.Sum(r => r[4]));
            // After StopCapture, a new port must produce no records for three seconds.
            Assert.Empty(Records(collector, 3, Send()));
        }
    }

    [Fact]
    public void TheProfilesInterfaceFilterLimitsTheCapture()
    {
        using (var collector = Collector())
        {
            var settings = Profile(collector);
            // port + 1 is the port the next Send will use, so kept matches the filter and dropped
            // does not.
            settings.Interfaces["lo"].CaptureFilter = "udp dst port " + (port + 1);
            // Loopback frames come from lo's own (all-zero) hardware address, so they are outgoing.
            settings.Interfaces["lo"].CaptureIncoming = false;
            var devices = Start(settings);
            List<uint[]> records;
            int kept = Send(), dropped = Send();
            try { records = Records(collector, 4, kept, dropped); }
            finally { devices.StopCapture(); }
            Assert.NotEmpty(records);
            Assert.All(records, r => Assert.Equal((uint)kept, r[5]));
        }
    }

    [Fact]
    public void PauseAndContinueCaptureEachPacketOnce()
    {
        using (var collector = Collector())
        {
            var service = new Service("nfsonar-tests");
            var devices = Start(Profile(collector));
            // The service does not start capture itself; the test stores the running devices in
            // devcap so that pause and continue act on them.
            service["devcap"] = devices;
            service.PauseThenContinue();
            List<uint[]> records;
            try { records = Records(collector, 4, Send()); }
            finally { devices.StopCapture(); }
            // Exactly three packets; a pause and continue that left two captures running would
            // count each packet twice.
            Assert.Equal(3u, (uint)records.Sum(r => r[4]));
        }
    }

    [Fact]
    public void StopWhileTheCaptureTaskRetries()
    {
        using (var collector = Collector())
        {
            // NetFlow v9 with an empty template: the capture fails to start and the task waits
            // to try again.
            var settings = Profile(collector);
            settings.FlowExport.ExportEngine = FlowExportFormat.NetFlowV9;
            var service = new Service("nfsonar-tests");
            var cts = new CancellationTokenSource();
            // Both the token source and the task are stored in the service, so that OnStop can
            // find them.
            service["_cts"] = cts;
            service["_task"] = CaptureDevicesManager.Initilize(null, settings, cts.Token, d => service["devcap"] = d);
            Thread.Sleep(500);
            // Still running after 500 ms, which means the task is waiting to retry rather than
            // finished.
            Assert.False(((Task)service["_task"]).IsCompleted);
            service.StopNow();
            Assert.True(cts.IsCancellationRequested);
        }
    }

    // The sensor's newest event log entry.
    static EventLogEntry LastEntry()
    {
        var entries = new EventLog("nfSonar").Entries;
        // The last index holds the newest entry.
        return entries[entries.Count - 1];
    }

    [Fact]
    public void ReloadCommandRereadsTheProfileAndLeavesOneCapture()
    {
        const string profile = "nfsonar-tests";
        // The test writes the profile here and expects ReadSettings and the reload command to read
        // it from this path.
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "QuataRo", "fSonar", profile + ".xml");
        using (var before = Collector())
        using (var after = Collector())
        {
            var service = new Service(profile);
            Profile(before).ToFile(file);
            // Set directly because OnStart is never called.
            service["_settings"] = Settings.ReadSettings(profile);
            // With no capture running the reload fails, and is not reported as done.
            service.Command(129);
            Assert.Equal("Error", LastEntry().EntryType.ToString());
            // This first capture exports to before.
            var running = Start((Settings)service["_settings"]);
            service["devcap"] = running;
            // Rewritten so that the next command reads a profile that exports to after.
            Profile(after).ToFile(file);
            service.Command(129);
            var reloaded = (CaptureDevices)service["devcap"];
            try
            {
                Assert.Equal("Settings refreshed.", LastEntry().Message);
                // The command must replace devcap with a new CaptureDevices.
                Assert.NotSame(running, reloaded);
                int dport = Send();
                Assert.NotEmpty(Records(after, 4, dport));
                // Nothing reaches before within half a second, so only the new capture is still
                // exporting.
                Assert.Empty(Records(before, 0.5, dport));
            }
            finally
            {
                reloaded.StopCapture();
                File.Delete(file);
            }
        }
    }

    [Fact]
    public void NextHopIsFilledWhenTheSettingIsOn()
    {
        using (var collector = Collector())
        {
            var devices = Start(Profile(collector, true));
            List<uint[]> records;
            try { records = Records(collector, 4, Send()); }
            finally { devices.StopCapture(); }
            uint hop = RouteTableApi.GetBestRoute("127.0.0.1").dwForwardNextHop;
            Assert.NotEqual(0u, hop);
            Assert.NotEmpty(records);
            Assert.All(records, r => Assert.Equal(hop, r[2]));
        }
    }

    [Fact]
    public void SensorLicenceDoesNotLoadWithoutALicenceFile()
    {
        var licence = new ApplicationLicense(ApplicationLicense.DecodeString(Resources.alert));
        // Loading for "fSonar" from HKLM is expected to fail when no licence is installed.
        Assert.False(licence.Load("fSonar", Registry.LocalMachine));
    }
}
