/*
 * Declares NetFlow v9 header, template and field structures as plain sequential fields.
 */
using System;
using System.Runtime.InteropServices;

using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Common
{
    [Serializable]
    public struct V9FlowsetHeader
    {
        public UInt16 flowsetType;
        public UInt16 flowsetLength;
    }

    [Serializable]
    public struct V9TemplateHeader
    {
        public V9FlowsetHeader flowsetHeader;
        public UInt16 templateId;
        public UInt16 fieldCount;
    }

    [Serializable]
    public struct V9TemplateField
    {
        public FlowEntryItemType Type;
        public UInt16 Length;
    }

    /// <summary>
    /// Pack = 1 removes padding, so the nested 4-byte netflow_header plus four uints marshal to 20
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct V9Header
    {
        public netflow_header header;
        public uint sysUptime;
        public uint unix_secs;
        public uint flow_sequence;
        public uint src_id;
    }
}
