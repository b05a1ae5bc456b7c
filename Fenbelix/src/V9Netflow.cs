using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

/// <summary>
/// NetFlow version 9 packet builder: the header, the template flowset, then one data flowset whose
/// records follow the template's fields, each taken from the FlowEntry field of that element
/// number.
/// </summary>
public class V9Netflow : Netflow
{
    private static DateTime UNIX_START_DATETIME = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    private static FieldInfo[] entryFields = typeof(FlowEntry).GetFields();

    /// <summary>
    /// Length on the wire of each element, from its FlowEntry field's type; byte arrays are IPv6
    /// addresses.
    /// </summary>
    public static Dictionary<FlowEntryItemType, UInt16> Fields = new Dictionary<FlowEntryItemType, UInt16>();

    static V9Netflow()
    {
        foreach (FlowEntryItemType type in Enum.GetValues(typeof(FlowEntryItemType)))
        {
            Type t = entryFields[(int)type - 1].FieldType;
            Fields[type] = (UInt16)(t == typeof(byte[]) ? 16 : Marshal.SizeOf(t));
        }
    }

    public V9Netflow(ushort version, uint sysuptime, uint id, uint initial_sequence) :
        base(version, sysuptime, id, initial_sequence)
    {
    }

    /// <summary>
    /// Returns the number of bytes written to packet.
    /// </summary>
    public UInt16 createPacket(List<FlowCacheEntry> flows, V9Template template)
    {
        V9Header v9header = new V9Header();
        v9header.header = header;
        // The count covers the template record and the data records.
        v9header.header.Count = FlowBuilderHelpers.reverseByteOrder((ushort)(flows.Count + 1));
        v9header.sysUptime = FlowBuilderHelpers.reverseByteOrder((uint)Environment.TickCount);
        v9header.unix_secs = FlowBuilderHelpers.reverseByteOrder((uint)DateTime.UtcNow.Subtract(UNIX_START_DATETIME).TotalSeconds);
        v9header.flow_sequence = FlowBuilderHelpers.reverseByteOrder(this.sequence++);
        v9header.src_id = eng_src_id;
        int offset = Write(v9header, 0);

        V9TemplateHeader templateHeader = new V9TemplateHeader();
        templateHeader.flowsetHeader.flowsetLength = FlowBuilderHelpers.reverseByteOrder(template.FlowsetLength);
        templateHeader.templateId = FlowBuilderHelpers.reverseByteOrder(template.TemplateId);
        templateHeader.fieldCount = FlowBuilderHelpers.reverseByteOrder(template.FieldCount);
        offset = Write(templateHeader, offset);
        foreach (V9TemplateField field in template.GetFields())
        {
            V9TemplateField swapped = new V9TemplateField();
            swapped.Type = (FlowEntryItemType)FlowBuilderHelpers.reverseByteOrder((ushort)field.Type);
            swapped.Length = FlowBuilderHelpers.reverseByteOrder(field.Length);
            offset = Write(swapped, offset);
        }

        // The data flowset's length includes its header and the padding to a multiple of 4.
        int dataLength = (4 + flows.Count * template.PduSize + 3) / 4 * 4;
        V9FlowsetHeader dataHeader = new V9FlowsetHeader();
        dataHeader.flowsetType = FlowBuilderHelpers.reverseByteOrder(template.TemplateId);
        dataHeader.flowsetLength = FlowBuilderHelpers.reverseByteOrder((ushort)dataLength);
        int end = offset + dataLength;
        // Records that would not fit the buffer are not written; the size tells the sender to
        // drop the packet.
        if (end > packet.Length)
            return (UInt16)end;
        offset = Write(dataHeader, offset);

        foreach (FlowCacheEntry flow in flows)
        {
            foreach (V9TemplateField field in template.GetFields())
            {
                FieldInfo info = entryFields[(int)field.Type - 1];
                object value = info.GetValue(flow.flowEntry);
                // Byte arrays and IPv4 addresses already hold network order; numbers go big-endian.
                byte[] bytes = value as byte[] ?? BitConverter.GetBytes(Convert.ToUInt64(value));
                bool raw = value is byte[] || info.Name.EndsWith("IPv4Address") || info.Name.EndsWith("IPv4Prefix");
                for (int i = 0; i < field.Length; i++)
                {
                    int j = raw ? i : field.Length - 1 - i;
                    packet[offset + i] = j < bytes.Length ? bytes[j] : (byte)0;
                }
                offset += field.Length;
            }
        }

        Array.Clear(packet, offset, end - offset);
        return (UInt16)end;
    }

    private int Write(object structure, int offset)
    {
        int size = Marshal.SizeOf(structure);
        IntPtr ptr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(structure, ptr, false);
        Marshal.Copy(ptr, this.packet, offset, size);
        Marshal.FreeHGlobal(ptr);
        return offset + size;
    }
}
