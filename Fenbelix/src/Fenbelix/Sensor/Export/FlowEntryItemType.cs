namespace Fenbelix.Sensor.Export
{
    /// <summary>
    /// Template element types, numbered as in NetFlow v9 / IPFIX: element N is FlowEntry's N-th
    /// field. Only the elements the sensor fills or the schemes name are listed.
    /// </summary>
    public enum FlowEntryItemType : ushort
    {
        octetDeltaCount = 1,
        packetDeltaCount = 2,
        v9Flows = 3,
        protocolIdentifier = 4,
        ipClassOfService = 5,
        tcpControlBits = 6,
        sourceTransportPort = 7,
        sourceIPv4Address = 8,
        sourceIPv4PrefixLength = 9,
        ingressInterface = 10,
        destinationTransportPort = 11,
        destinationIPv4Address = 12,
        destinationIPv4PrefixLength = 13,
        egressInterface = 14,
        bgpSourceAsNumber = 16,
        bgpDestinationAsNumber = 17,
        flowEndSysUpTime = 21,
        flowStartSysUpTime = 22,
        sourceIPv6Address = 27,
        destinationIPv6Address = 28,
        icmpTypeCodeIPv4 = 32,
        sourceIPv4Prefix = 44,
        destinationIPv4Prefix = 45,
        ipVersion = 60,
        flowDirection = 61,
        icmpTypeCodeIPv6 = 139,
        tcpFinTotalCount = 219,
        tcpRstTotalCount = 220
    }
}
