using System;
using System.Runtime.InteropServices;

/// <summary>
/// NetFlow v5 packet header, 24 bytes as sent: version and count, then the export times, the
/// sequence and the engine and sampling fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct V5Header
{
    public netflow_header header;
    public UInt32 sysUptime;
    public UInt32 unix_secs;
    public UInt32 unix_nsecs;
    public UInt32 flow_sequence;
    public Byte engine_type;
    public Byte engine_id;
    public UInt16 sampling_interval;
}
