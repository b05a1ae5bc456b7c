/*
 * Holds one capture interface's settings: its name, whether incoming and outgoing traffic are
 * captured, a capture filter, and a physical address and index. Instances are built from either a
 * pcap device or a .NET NetworkInterface, and both paths turn on capture in both directions.
 */
using System;
using SharpPcap;
using System.Net.NetworkInformation;
using System.Reflection;
using SharpPcap.LibPcap;

namespace Fenbelix.Sensor
{
    [Serializable, Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class InterfaceSettings
    {
        public InterfaceSettings() { }
        /// <summary>
        /// Uses interface index 0.
        /// </summary>
        public InterfaceSettings(ICaptureDevice generaldev)
            : this(generaldev, 0)
        { }

        /// <summary>
        /// The physical address is taken from the first hardware address, and stays empty when the
        /// device has none.
        /// </summary>
        public InterfaceSettings(ICaptureDevice generaldev, int ifIndex)
        {
            // The cast throws InvalidCastException for a device that is not a PcapDevice.
            PcapDevice dev = (PcapDevice)generaldev;
            Name = dev.Name;
            CaptureIncoming = true;
            CaptureOutgoing = true;
            Index = ifIndex;
            PhysicalAddress = "";
            foreach (var v in dev.Interface.Addresses)
            {
                if (v.Addr.type == Sockaddr.AddressTypes.HARDWARE)
                {
                    PhysicalAddress = v.Addr.hardwareAddress.ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// The index is always 0 here, and the address string comes from the adapter's
        /// PhysicalAddress.
        /// </summary>
        public InterfaceSettings(NetworkInterface dev)
        {
            Name = dev.Name;
            CaptureIncoming = true;
            CaptureOutgoing = true;
            Index = 0;
            PhysicalAddress = dev.GetPhysicalAddress().ToString();
        }


        /// <summary>
        /// NonSerialized only affects runtime binary serialization. XmlSerializer ignores it and
        /// still writes public fields.
        /// </summary>
        [NonSerialized]
        public string PhysicalAddress;
        public string Name = String.Empty;
        [NonSerialized]
        public int Index = 0;

        public bool CaptureIncoming = true;
        public bool CaptureOutgoing = true;
        public string CaptureFilter = String.Empty;

        public override string ToString()
        {
            return Name;
        }
    }
}
