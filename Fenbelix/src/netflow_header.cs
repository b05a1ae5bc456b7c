/*
 * Holds a two-field 16-bit header, Version and Count, four bytes together.
 */
using System;

using Fenbelix.Sensor.Export;

public struct netflow_header
{
    public UInt16 Version;
    public UInt16 Count;
}
