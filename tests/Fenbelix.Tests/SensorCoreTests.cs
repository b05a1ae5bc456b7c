/*
 * Exercises the sensor's core without live capture. Frames are built with PacketDotNet, serialized
 * and parsed back, then fed to a FlowExporter, FlowCache or v9FlowSender. The UDP datagrams a
 * loopback collector receives are decoded byte by byte with the big-endian readers U16 and U32.
 * Expected route masks come from the host's /proc/net/route, so the V5 test follows the machine's
 * routing table. The route table, the cache expiry rules and the XML settings round trip are
 * checked directly on their objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Fenbelix.Sensor;
using Fenbelix.Sensor.Aggregation;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using PacketDotNet;
using RoutingTable;
using SharpPcap;
using Xunit;

public class SensorCoreTests
{
    // An Ethernet frame as the capture hands it over: built, serialized and parsed again.
    static Packet Frame(string src, string dst, ushort sport, ushort dport, bool tcp, int payload, bool fin = false, bool rst = false)
    {
        // FIN and RST are set only on TCP. The payload is zero bytes of the given length, so a
        // frame's IP length is 20 plus the transport header plus the payload, e.g. 20 + 20 + 10 =
        // 50 for a TCP frame with 10 bytes.
        Packet l4 = tcp ? (Packet)new TcpPacket(sport, dport) { Finished = fin, Reset = rst } : new UdpPacket(sport, dport);
        l4.PayloadData = new byte[payload];
        var ip = new IPv4Packet(IPAddress.Parse(src), IPAddress.Parse(dst)) { PayloadPacket = l4 };
        var eth = new EthernetPacket(PhysicalAddress.Parse("020000000001"), PhysicalAddress.Parse("020000000002"), EthernetType.IPv4) { PayloadPacket = ip };
        // UpdateCalculatedValues fills the derived header fields before the bytes are taken, and
        // parsing those bytes again gives a packet shaped like one read from a capture.
        eth.UpdateCalculatedValues();
        return Packet.ParsePacket(LinkLayers.Ethernet, eth.Bytes);
    }

    /// <summary>
    /// Big-endian readers for the network-order fields of NetFlow datagrams: U16 reads b[o] as the
    /// high byte, and U32 joins two U16 values.
    /// </summary>
    static ushort U16(byte[] b, int o) { return (ushort)(b[o] << 8 | b[o + 1]); }
    static uint U32(byte[] b, int o) { return (uint)(U16(b, o) << 16 | U16(b, o + 2)); }

    // Prefix length of the longest route in /proc/net/route that covers the address; 0 if none.
    static int ExpectedMask(string address)
    {
        // The address's network-order bytes become a host-order integer, the same way
        // /proc/net/route prints its destination (column 1) and mask (column 7) in hex, so the two
        // compare directly. A route covers the address when the address AND the mask equals its
        // destination, and the mask's set bits give the prefix length.
        uint ip = BitConverter.ToUInt32(IPAddress.Parse(address).GetAddressBytes(), 0);
        return File.ReadAllLines("/proc/net/route").Skip(1).Select(l => l.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            .Where(f => (ip & Convert.ToUInt32(f[7], 16)) == Convert.ToUInt32(f[1], 16))
            .Select(f => Convert.ToString(Convert.ToUInt32(f[7], 16), 2).Count(c => c == '1')).DefaultIfEmpty(0).Max();
    }

    // Feeds the packets to a FlowExporter as PacketCapture does and returns what a collector on
    // 127.0.0.1 receives.
    static List<byte[]> Export(FlowExportFormat format, AggregationSchemeType scheme, int cacheSize, int datagrams, params Packet[] packets)
    {
        // Port 0 lets the system pick a free loopback port. The ten-second receive timeout makes a
        // missing datagram fail the test with a socket error instead of blocking forever.
        using (var collector = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            collector.Client.ReceiveTimeout = 10000;
            var sender = new UDPSender(0, (ushort)((IPEndPoint)collector.Client.LocalEndPoint).Port, "127.0.0.1");
            var exporter = new FlowExporter(new InterfaceSettings { PhysicalAddress = "020000000001" },
                new FlowCacheOptions { CacheSize = cacheSize, CacheRevisionInterval = 1 },
                new AggregationSchemeOptions { SchemeType = scheme }, new FlowExportOptions { ExportEngine = format }, sender);
            foreach (Packet p in packets)
                exporter.ProcessIPPacket(p, new PosixTimeval());
            var result = new List<byte[]>();
            IPEndPoint from = null;
            // Receives exactly the expected number of datagrams; extras stay unread and a
            // shortfall ends in the receive timeout.
            while (result.Count < datagrams)
                result.Add(collector.Receive(ref from));
            // Keeps the exporter reachable until the datagrams are in, since nothing else refers
            // to it after the packet loop and it could otherwise be collected while it still has
            // flows to send.
            GC.KeepAlive(exporter);
            sender.Close();
            return result;
        }
    }

    [Fact]
    public void V5DatagramsCarryTheFlowsInBatchesOfThirty()
    {
        // Takes the destination of the first route with a non-zero mask, so the destination mask
        // check has a real route to match; a fixed documentation-range address is used when no
        // such route exists.
        string dst = File.ReadAllLines("/proc/net/route").Skip(1).Select(l => l.Split('\t'))
            .Where(f => f.Length > 7 && f[7] != "00000000").Select(f => new IPAddress(Convert.ToUInt32(f[1], 16)).ToString())
            .DefaultIfEmpty("198.51.100.9").First();
        var packets = new List<Packet>();
        // Three TCP packets of one flow plus thirty one-packet UDP flows from distinct sources
        // give 31 flows.
        for (int i = 0; i < 3; i++)
            packets.Add(Frame("10.1.2.3", dst, 1025, 80, true, 10));
        for (int i = 0; i < 30; i++)
            packets.Add(Frame("10.9.0." + (i + 1), "127.0.0.1", 5000, 53, false, 1));

        // 31 flows overflow a cache of 30, so all are flushed: one datagram of 30, one of 1.
        List<byte[]> datagrams = Export(FlowExportFormat.NetFlowV5, AggregationSchemeType.Default, 30, 2, packets.ToArray());
        // The header count at offset 2 is the record count; it is sorted so the order of the two
        // datagrams does not matter.
        Assert.Equal(new[] { 1, 30 }, datagrams.Select(d => (int)U16(d, 2)).OrderBy(c => c));
        Assert.All(datagrams, d => Assert.Equal(5, U16(d, 0)));
        // A V5 datagram is a 24-byte header plus 48 bytes per record, e.g. 24 + 48 × 30 = 1464 for
        // the full one.
        Assert.All(datagrams, d => Assert.Equal(24 + 48 * U16(d, 2), d.Length));
        // unix_nsecs holds the nanoseconds past unix_secs.
        Assert.All(datagrams, d => Assert.InRange(U32(d, 12), 0u, 999999999u));

        // Cuts every datagram into its 48-byte records and keeps the single one whose protocol
        // byte at offset 38 is 6, the TCP flow.
        byte[] r = datagrams.SelectMany(d => Enumerable.Range(0, U16(d, 2)).Select(i => d.Skip(24 + 48 * i).Take(48).ToArray()))
            .Single(rec => rec[38] == 6);
        Assert.Equal("10.1.2.3", new IPAddress(r.Take(4).ToArray()).ToString());
        Assert.Equal(dst, new IPAddress(r.Skip(4).Take(4).ToArray()).ToString());
        Assert.Equal(1025, U16(r, 32));
        Assert.Equal(80, U16(r, 34));
        Assert.Equal(3u, U32(r, 16));
        // Each TCP frame is 50 bytes at the IP layer (20 IP header, 20 TCP header, 10 payload), so
        // three give 150 octets.
        Assert.Equal(3u * 50, U32(r, 20));
        // The source and destination masks at offsets 44 and 45 must equal the prefix lengths of
        // the longest routes covering each address, or 0.
        Assert.Equal(ExpectedMask("10.1.2.3"), r[44]);
        Assert.Equal(ExpectedMask(dst), r[45]);
    }

    [Fact]
    public void V9DatagramFollowsTheSchemeTemplateWithMergedCounts()
    {
        // Three flows share protocol and ports and merge into one record; the fourth stays apart.
        List<byte[]> datagrams = Export(FlowExportFormat.NetFlowV9, AggregationSchemeType.ProtocolPort, 3, 1,
            Frame("10.0.0.1", "127.0.0.1", 4000, 53, false, 2), Frame("10.0.0.1", "127.0.0.1", 4000, 53, false, 2),
            Frame("10.0.0.2", "127.0.0.1", 4000, 53, false, 2), Frame("10.0.0.3", "127.0.0.1", 4000, 53, false, 2),
            Frame("10.0.0.3", "127.0.0.1", 4000, 123, false, 2));
        byte[] d = datagrams[0];
        // The ProtocolPort scheme's template, built fresh from the factory, is the expected
        // layout.
        V9Template expected = AggregationSchemeFactory.GetAggregationScheme(AggregationSchemeType.ProtocolPort, new AggregationSchemeOptions()).FlowSetTemplate;

        // V9 header: version at 0 and record count at 2, which is 3 here: the template plus two
        // data records. The first flowset starts at 20, and its id 0 marks a template flowset.
        Assert.Equal(9, U16(d, 0));
        Assert.Equal(3, U16(d, 2));
        Assert.Equal(0, U16(d, 20));
        // The template record holds its id at 24 and its field count at 26, followed by a 4-byte
        // type and length pair per field from offset 28.
        Assert.Equal(expected.TemplateId, U16(d, 24));
        int fields = U16(d, 26);
        var template = Enumerable.Range(0, fields).Select(i => Tuple.Create((FlowEntryItemType)U16(d, 28 + 4 * i), (int)U16(d, 30 + 4 * i))).ToList();
        Assert.Equal(expected.GetFields().Select(f => Tuple.Create(f.Type, (int)f.Length)), template);

        // The data flowset follows the template flowset, whose length is at 22. It carries the
        // template id and runs to the datagram's end, padded to a multiple of 4.
        int o = 20 + U16(d, 22);
        Assert.Equal(expected.TemplateId, U16(d, o));
        Assert.Equal(d.Length - o, U16(d, o + 2));
        Assert.Equal(0, U16(d, o + 2) % 4);
        var records = new List<Dictionary<FlowEntryItemType, uint>>();
        // Reads two records of PduSize bytes each, decoding each field by its template length as
        // one, two or four bytes.
        for (int p = o + 4; records.Count < 2; p += expected.PduSize)
        {
            var rec = new Dictionary<FlowEntryItemType, uint>();
            int q = p;
            foreach (var f in template)
            {
                rec[f.Item1] = f.Item2 == 1 ? d[q] : f.Item2 == 2 ? U16(d, q) : U32(d, q);
                q += f.Item2;
            }
            records.Add(rec);
        }
        // The flows to port 53 from three sources merge into one record with three flows and four
        // packets, because the first source sent two.
        var merged = records.Single(r => r[FlowEntryItemType.destinationTransportPort] == 53);
        Assert.Equal(17u, merged[FlowEntryItemType.protocolIdentifier]);
        Assert.Equal(4000u, merged[FlowEntryItemType.sourceTransportPort]);
        Assert.Equal(3u, merged[FlowEntryItemType.v9Flows]);
        Assert.Equal(4u, merged[FlowEntryItemType.packetDeltaCount]);
        // Each UDP frame is 30 bytes at the IP layer (20 IP header, 8 UDP header, 2 payload), so
        // four give 120.
        Assert.Equal(4u * 30, merged[FlowEntryItemType.octetDeltaCount]);
        // The port 123 record carries a single flow.
        Assert.Equal(1u, records.Single(r => r[FlowEntryItemType.destinationTransportPort] == 123)[FlowEntryItemType.v9Flows]);
    }

    [Fact]
    public void V9TemplateWithEveryElementSendsAFullBatchWithoutThrowing()
    {
        // Every element the template editor offers: 13 flows a packet, more than the buffer holds.
        var template = new V9Template();
        template.AddFieldsRange(V9Netflow.Fields.Keys.ToList());
        // Enough flows to fill a packet up to 100 bytes short of MAX_PACKET_SIZE at the template's
        // record size. The test passes if SendFlows returns without an exception; nothing is read
        // from the collector.
        var flows = Enumerable.Range(0, (Netflow.MAX_PACKET_SIZE - 100) / template.PduSize)
            .Select(i => new FlowCacheEntry(Frame("10.0.0.1", "127.0.0.1", 4000, (ushort)(100 + i), false, 2), new PosixTimeval(), "020000000001")).ToList();
        using (var collector = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            var sender = new UDPSender(0, (ushort)((IPEndPoint)collector.Client.LocalEndPoint).Port, "127.0.0.1");
            new v9FlowSender(sender, template).SendFlows(flows);
            sender.Close();
        }
    }

    [Fact]
    public void RouteLookupsTakeTheLongestPrefixOfTheirFamilyAndMissWithNull()
    {
        // Addresses are converted the same way as the route fields, so masks and destinations
        // compare in one byte order.
        Func<string, uint> ip = a => BitConverter.ToUInt32(IPAddress.Parse(a).GetAddressBytes(), 0);
        Func<string, string, Route> v4 = (dest, mask) => new Route { RouteAddresses = new IPv4RouteAddresses { ForwardDestinationIP = ip(dest), ForwardDestinationSubnetMask = ip(mask) } };
        Route wide = v4("10.0.0.0", "255.255.255.0"), narrow = v4("10.0.0.128", "255.255.255.128");
        var table = new RouteTable();
        // An IPv6 route with a 64-bit prefix and a zero address, added first, so the IPv4 lookups
        // must pass over it by family.
        table.Add(new Route { IPProtocolFamily = ProtocolFamily.InterNetworkV6, RouteAddresses = new IPv6RouteAddresses { ForwardMaskLength = 64 } });
        table.Add(wide);
        table.Add(narrow);

        // An address in the upper half of the /24 is covered by both IPv4 routes and gets the /25.
        // One in the lower half gets only the /24, and one outside both gets null.
        Assert.Equal(25, table.GetRouteForIP(ip("10.0.0.200")).RouteIPv4Addresses.ForwardMaskLength);
        Assert.Same(wide, table.GetRouteForIP(ip("10.0.0.5")));
        Assert.Null(table.GetRouteForIP(ip("192.0.2.1")));
        // An IPv6 address outside ::/64 matches none of the routes, the IPv4 ones included.
        var miss = table.GetRouteForIP(IPAddress.Parse("2001:db8::1").GetAddressBytes());
        Assert.DoesNotContain(miss, table.Routes);
    }

    [Fact]
    public void FlowCacheExpiresOnFinRstAgeAndOverflow()
    {
        // With these limits, idle flows go after 15 seconds without a packet and active ones 60
        // seconds after their first packet. More than five flows flush the cache.
        var options = new FlowCacheOptions { CacheSize = 5, InactiveTimeLimit = 15, ActiveTimeLimit = 60 };
        var cache = new FlowCache("020000000001", options);
        var now = new PosixTimeval();
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 1, 2, true, 0), now);                        // fresh
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 3, 4, true, 0), now);                        // then FIN
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 3, 4, true, 0, fin: true), now);
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 5, 6, true, 0, rst: true), now);             // RST
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 7, 8, false, 0), new PosixTimeval(DateTime.UtcNow.AddSeconds(-20)));  // idle
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 9, 10, false, 0), new PosixTimeval(DateTime.UtcNow.AddSeconds(-100)));
        cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", 9, 10, false, 0), now);                      // long-lived

        // Port 1 stays, being fresh with no FIN or RST. Port 3 goes on FIN and 5 on RST. Port 7
        // goes after 20 s idle (over 15). Port 9 goes because it was first seen 100 s ago (over
        // 60), though its last packet is current.
        var expired = cache.GetExpired();
        Assert.Equal(new[] { 3, 5, 7, 9 }, expired.Select(e => (int)e.flowEntry.sourceTransportPort).OrderBy(p => p));
        // The FIN flow counts both of its packets.
        Assert.Equal(2u, expired.Single(e => e.flowEntry.sourceTransportPort == 3).flowEntry.packetDeltaCount);
        // Expired flows leave the cache, so a second call returns nothing.
        Assert.Empty(cache.GetExpired());

        // Past CacheSize every flow goes at once, however young.
        for (ushort p = 20; p < 25; p++)
            cache.UpdateCache(Frame("10.0.0.1", "10.0.0.2", p, 2, false, 0), now);
        // Port 1 plus the five new flows make six, one over CacheSize, and all six are flushed.
        Assert.Equal(6, cache.GetExpired().Count);
        Assert.Empty(cache.GetExpired());
    }

    [Fact]
    public void SettingsRoundTripThroughXml()
    {
        string file = Path.Combine(Path.GetTempPath(), "fenbelix-tests-" + Guid.NewGuid().ToString("N"), "default.xml");
        var s = new Settings { CaptureMode = CaptureMode.Native, RemoteHost = "127.0.0.1", RemotePort = 9995, DetectNextHopAddress = true };
        s.Interfaces.Add("lo", new InterfaceSettings { Name = "lo", CaptureOutgoing = false, CaptureFilter = "udp" });
        s.AggregationScheme.SchemeType = AggregationSchemeType.PrefixPort;
        s.FlowExport.ExportEngine = FlowExportFormat.IPFIX;
        // With one field in the default template, its PduSize becomes that field's length: 4 bytes
        // for an IPv4 address.
        s.FlowExport.DefaultTemplate.AddField(FlowEntryItemType.sourceIPv4Address);
        s.FlowCache.CacheSize = 77;
        s.ToFile(file);

        Settings r = Settings.FromFile(file);
        Assert.Equal(CaptureMode.Native, r.CaptureMode);
        Assert.Equal("127.0.0.1", r.RemoteHost);
        Assert.Equal(9995, r.RemotePort);
        Assert.True(r.DetectNextHopAddress);
        Assert.Equal("udp", r.Interfaces["lo"].CaptureFilter);
        Assert.False(r.Interfaces["lo"].CaptureOutgoing);
        Assert.Equal(AggregationSchemeType.PrefixPort, r.AggregationScheme.SchemeType);
        Assert.Equal(FlowExportFormat.IPFIX, r.FlowExport.ExportEngine);
        Assert.Equal(FlowEntryItemType.sourceIPv4Address, r.FlowExport.DefaultTemplate.GetFields().Single().Type);
        Assert.Equal(4, r.FlowExport.DefaultTemplate.PduSize);
        Assert.Equal(77, r.FlowCache.CacheSize);

        // A file that does not parse gives the defaults.
        File.WriteAllText(file, "<Settings><RemotePort>x");
        // The result is the default port 2055 rather than an exception.
        Assert.Equal(2055, Settings.FromFile(file).RemotePort);
        // The folder is removed only when every assertion above has passed.
        Directory.Delete(Path.GetDirectoryName(file), true);
    }
}
