/*
 * Holds one flow record as a flat value type with a public field for each flow attribute.
 * Fixed-size numbers sit beside strings and byte arrays for wide or variable values. The file also
 * lists the export formats. Aggregation schemes read these fields to build keys and add the
 * counters of matching entries into a stored entry. Because FlowEntry is a struct, assigning it
 * copies every numeric field while strings and arrays stay shared by reference, and a change made
 * through a copy never reaches the original.
 */
namespace Fenbelix.Sensor.Export
{
    /// <summary>
    /// In a default instance every number is zero and every string and array is null, so code
    /// reading the reference fields has to allow for null.
    /// </summary>
    public struct FlowEntry
    {
        /// <summary>
        /// Delta counters are 32-bit unsigned. When schemes sum them, totals above 4294967295 wrap
        /// unless overflow checking is on. For example, 4294967000 plus 1000 yields 704.
        /// </summary>
        public uint octetDeltaCount;
        public uint packetDeltaCount;
        /// <summary>
        /// Summed like the byte and packet counters when entries merge.
        /// </summary>
        public uint v9_Flows;
        /// <summary>
        /// One byte, so values range from 0 to 255. It leads the protocol-port aggregation key.
        /// </summary>
        public byte protocolIdentifier;
        /// <summary>
        /// Part of both aggregation keys shown, so entries that differ only in this byte stay in
        /// separate records.
        /// </summary>
        public byte ipClassOfService;
        public byte tcpControlBits;
        /// <summary>
        /// Ports are ushort, covering 0 to 65535, and are written into keys in decimal.
        /// </summary>
        public ushort sourceTransportPort;
        public uint sourceIPv4Address;
        /// <summary>
        /// A prefix length fits in a byte, and the source-prefix key places it beside the prefix
        /// value.
        /// </summary>
        public byte sourceIPv4PrefixLength;
        /// <summary>
        /// Interface indexes are full uint, and the source-prefix key includes the ingress one.
        /// </summary>
        public uint ingressInterface;
        public ushort destinationTransportPort;
        public uint destinationIPv4Address;
        public byte destinationIPv4PrefixLength;
        public uint egressInterface;
        public uint ipNextHopIPv4Address;
        public uint bgpSourceAsNumber;
        public uint bgpDestinationAsNumber;
        public uint bgpNexthopIPv4Address;
        public uint postMCastPacketDeltaCount;
        public uint postMCastOctetDeltaCount;
        /// <summary>
        /// On a merge the stored end time is overwritten with the incoming entry's value rather
        /// than the larger of the two. The result is the end time of the entry added last, while
        /// the start time below keeps the first value seen.
        /// </summary>
        public uint flowEndSysUpTime;
        public uint flowStartSysUpTime;
        public uint postOctetDeltaCount;
        public uint postPacketDeltaCount;
        public uint minimumIpTotalLength;
        public uint maximumIpTotalLength;
        /// <summary>
        /// Address fields too wide for a uint are byte arrays with no length enforced here. Copies
        /// of the struct share the same array instances.
        /// </summary>
        public byte[] sourceIPv6Address;
        public byte[] destinationIPv6Address;
        public byte sourceIPv6PrefixLength;
        public byte destinationIPv6PrefixLength;
        public uint flowLabelIPv6;
        public ushort icmpTypeCodeIPv4;
        public byte igmpType;
        public uint v9_SamplingInterval;
        public byte v9_Algorithm;
        public ushort flowActiveTimeout;
        public ushort flowIdleTimeout;
        public byte v9_EngineType;
        public byte v9_EngineID;
        public uint exportedOctetTotalCount;
        public uint exportedMessageTotalCount;
        public uint exportedFlowRecordTotalCount;
        public uint RESERVED43;
        /// <summary>
        /// IPv4 prefixes are held as uint, so in a string key they print as one decimal number.
        /// </summary>
        public uint sourceIPv4Prefix;
        public uint destinationIPv4Prefix;
        public byte mplsTopLabelType;
        public uint mplsTopLabelIPv4Address;
        public byte v9_FlowSamplerId;
        public byte v9_FlowSamplerMode;
        public uint v9_FlowSamplerRandomInterval;
        public uint RESERVED51;
        public byte minimumTTL;
        public byte maximumTTL;
        public uint fragmentIdentification;
        public byte postIpClassOfService;
        /// <summary>
        /// MAC addresses and the interface and sampler names are strings, so they stay null until
        /// set.
        /// </summary>
        public string sourceMacAddress;
        public string postDestinationMacAddress;
        public ushort vlanId;
        public ushort postVlanId;
        public byte ipVersion;
        public byte flowDirection;
        public byte[] ipNextHopIPv6Address;
        public byte[] bgpNexthopIPv6Address;
        public uint ipv6ExtensionHeaders;
        public uint RESERVED65;
        public uint RESERVED66;
        public uint RESERVED67;
        public uint RESERVED68;
        public uint RESERVED69;
        public byte[] mplsTopLabelStackSection;
        public byte[] mplsLabelStackSection2;
        public byte[] mplsLabelStackSection3;
        public byte[] mplsLabelStackSection4;
        public byte[] mplsLabelStackSection5;
        public byte[] mplsLabelStackSection6;
        public byte[] mplsLabelStackSection7;
        public byte[] mplsLabelStackSection8;
        public byte[] mplsLabelStackSection9;
        public byte[] mplsLabelStackSection10;
        public string destinationMacAddress;
        public string postSourceMacAddress;
        public string v9_IfName;
        public string v9_IfDesc;
        public string v9_SamplerName;
        public uint octetTotalCount;
        public uint packetTotalCount;
        public uint RESERVED87;
        public ushort fragmentOffset;
        public byte v9_ForwardingStatus;
        public byte[] mplsVpnRouteDistinguisher;
        public byte[] RESERVED91;
        public byte[] RESERVED92;
        public byte[] RESERVED93;
        public byte[] RESERVED94;
        public byte[] RESERVED95;
        public byte[] RESERVED96;
        public byte[] RESERVED97;
        public byte[] RESERVED98;
        public byte[] RESERVED99;
        public byte[] RESERVED100;
        public byte[] RESERVED101;
        public byte[] RESERVED102;
        public byte[] RESERVED103;
        public byte[] RESERVED104;
        public byte[] RESERVED105;
        public byte[] RESERVED106;
        public byte[] RESERVED107;
        public byte[] RESERVED108;
        public byte[] RESERVED109;
        public byte[] RESERVED110;
        public byte[] RESERVED111;
        public byte[] RESERVED112;
        public byte[] RESERVED113;
        public byte[] RESERVED114;
        public byte[] RESERVED115;
        public byte[] RESERVED116;
        public byte[] RESERVED117;
        public byte[] RESERVED118;
        public byte[] RESERVED119;
        public byte[] RESERVED120;
        public byte[] RESERVED121;
        public byte[] RESERVED122;
        public byte[] RESERVED123;
        public byte[] RESERVED124;
        public byte[] RESERVED125;
        public byte[] RESERVED126;
        public byte[] RESERVED127;
        public uint bgpNextAdjacentAsNumber;
        public uint bgpPrevAdjacentAsNumber;
        public uint exporterIPv4Address;
        public byte[] exporterIPv6Address;
        public uint droppedOctetDeltaCount;
        public uint droppedPacketDeltaCount;
        public uint droppedOctetTotalCount;
        public uint droppedPacketTotalCount;
        public byte flowEndReason;
        public uint commonPropertiesId;
        public uint observationPointId;
        public ushort icmpTypeCodeIPv6;
        public byte[] mplsTopLabelIPv6Address;
        public uint lineCardId;
        public uint portId;
        public uint meteringProcessId;
        public uint exportingProcessId;
        /// <summary>
        /// A ushort, so template IDs range from 0 to 65535.
        /// </summary>
        public ushort templateId;
        public byte wlanChannelId;
        public string wlanSSID;
        public uint flowId;
        public uint observationDomainId;
        /// <summary>
        /// Times come in several units, each a separate uint, and this struct does no conversion
        /// between them.
        /// </summary>
        public uint flowStartSeconds;
        public uint flowEndSeconds;
        public uint flowStartMilliseconds;
        public uint flowEndMilliseconds;
        public uint flowStartMicroseconds;
        public uint flowEndMicroseconds;
        public uint flowStartNanoseconds;
        public uint flowEndNanoseconds;
        public uint flowStartDeltaMicroseconds;
        public uint flowEndDeltaMicroseconds;
        public uint systemInitTimeMilliseconds;
        public uint flowDurationMilliseconds;
        public uint flowDurationMicroseconds;
        public uint observedFlowTotalCount;
        public uint ignoredPacketTotalCount;
        public uint ignoredOctetTotalCount;
        public uint notSentFlowTotalCount;
        public uint notSentPacketTotalCount;
        public uint notSentOctetTotalCount;
        public byte[] destinationIPv6Prefix;
        public byte[] sourceIPv6Prefix;
        public uint postOctetTotalCount;
        public uint postPacketTotalCount;
        public uint flowKeyIndicator;
        public uint postMCastPacketTotalCount;
        public uint postMCastOctetTotalCount;
        public byte icmpTypeIPv4;
        public byte icmpCodeIPv4;
        public byte icmpTypeIPv6;
        public byte icmpCodeIPv6;
        /// <summary>
        /// TCP and UDP ports also have ushort fields of their own, apart from the transport ports
        /// above.
        /// </summary>
        public ushort udpSourcePort;
        public ushort udpDestinationPort;
        public ushort tcpSourcePort;
        public ushort tcpDestinationPort;
        public uint tcpSequenceNumber;
        public uint tcpAcknowledgementNumber;
        public ushort tcpWindowSize;
        public ushort tcpUrgentPointer;
        public byte tcpHeaderLength;
        public byte ipHeaderLength;
        public ushort totalLengthIPv4;
        public ushort payloadLengthIPv6;
        public byte ipTTL;
        public byte nextHeaderIPv6;
        public uint mplsPayloadLength;
        public byte ipDiffServCodePoint;
        public byte ipPrecedence;
        public byte fragmentFlags;
        public uint octetDeltaSumOfSquares;
        public uint octetTotalSumOfSquares;
        public byte mplsTopLabelTTL;
        public uint mplsLabelStackLength;
        public uint mplsLabelStackDepth;
        public byte mplsTopLabelExp;
        public uint ipPayloadLength;
        public ushort udpMessageLength;
        public byte isMulticast;
        public byte ipv4IHL;
        public uint ipv4Options;
        public uint tcpOptions;
        /// <summary>
        /// Byte-array fields such as this one carry no fixed size, so their length is set wherever
        /// they are filled.
        /// </summary>
        public byte[] paddingOctets;
        public uint collectorIPv4Address;
        public byte[] collectorIPv6Address;
        public uint exportInterface;
        public byte exportProtocolVersion;
        public byte exportTransportProtocol;
        public ushort collectorTransportPort;
        public ushort exporterTransportPort;
        public uint tcpSynTotalCount;
        public uint tcpFinTotalCount;
        public uint tcpRstTotalCount;
        public uint tcpPshTotalCount;
        public uint tcpAckTotalCount;
        public uint tcpUrgTotalCount;
        public uint ipTotalLength;
        public byte postMplsTopLabelExp;
        public ushort tcpWindowScale;
    }

    /// <summary>
    /// With no explicit values, NetFlowV5 is 0, NetFlowV9 is 1 and IPFIX is 2.
    /// </summary>
    public enum FlowExportFormat
    {
        NetFlowV5,
        NetFlowV9,
        IPFIX
    }
}
