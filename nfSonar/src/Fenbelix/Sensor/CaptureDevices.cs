/*
 * Starts packet capture on a background task. Each attempt builds a fresh CaptureDevices, picks
 * interfaces and starts a PacketCapture per interface. On failure it logs the error, waits and
 * tries again until it succeeds or is cancelled, then logs which interfaces are captured.
 * Interfaces come from the settings: all devices, or only those named in the profile. Under a
 * debug profile the user picks one device at the console instead. Errors and status go to the
 * Windows event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Management;

using SharpPcap;
using SharpPcap.LibPcap;

using PacketDotNet;
using PacketDotNet.Utils;

using System.Threading;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace Fenbelix.Sensor
{
    class CaptureDevicesManager
    {

        /// <summary>
        /// Returns the running task, and the started devices reach the caller through the started
        /// callback.
        /// </summary>
        public static Task Initilize(CaptureDevices devcap, Settings settings, CancellationToken ct, Action<CaptureDevices> started)
        { 
            try{ 
                 return Task.Run(() =>     
                { 
                    while (!ct.IsCancellationRequested)
                    {  
                        try{
                               // The started devices are handed back through started, so the
                               // caller's field holds the running capture.
                               devcap = new CaptureDevices(settings);
                               devcap.ChooseInterfaces();
                               devcap.StartCapture();
                               started(devcap);
                        }catch(Exception ex)
                        {
                            LogWriter.WriteEvent(ex.Message, EventLogEntryType.Error);
                            // Retries every 30 seconds until a start succeeds or cancellation is
                            // requested.
                            Thread.Sleep(30 * 1000); // Wait before trying again
                            continue;
                        } 
                        
                        break;
                    } 

                    var ifaces = String.Empty; 
                    // Each description gets ",\n" appended, so "A" and "B" give "A,\nB,\n" before
                    // the trim below.
                    foreach (var cap in devcap.CaptureEngines)
                    {
                        ifaces += cap.ActiveDevice.Description + ",\n";
                    }
                    // An empty string means no capture engines were created, so the task logs and
                    // ends without the summary.
                    if (String.IsNullOrEmpty(ifaces))
                    {
                        LogWriter.WriteEvent(String.Format("fSonar started, but no interfaces to capture configured.", settings.RemoteHost, ifaces), EventLogEntryType.Information);
                        return;
                    }
                    
                    // Drops the final ",\n", so "A,\nB,\n" becomes "A,\nB".
                    ifaces =  ifaces.Substring(0, ifaces.Length - 2);
                    LogWriter.WriteEvent(String.Format("fSonar sending flows to:{0} \nCapturing interfaces: {1}", settings.RemoteHost, ifaces), EventLogEntryType.Information);

                });
            }catch(Exception e)
            {
                LogWriter.WriteEvent("fSonar failed to start capture: " + e.Message, EventLogEntryType.Error);
                Environment.Exit(0);
            } 
            // Reached only through the catch block above.
            return null;
        }
    }

    class LogWriter
    {
        /// <summary>
        /// Creates the "nfSonar" source in a log of the same name on first use, and swallows any
        /// exception from the event log so that logging never throws to the caller.
        /// </summary>
        internal static void WriteEvent(string EventText, EventLogEntryType EventType)
        {
            try
            {
                if (!EventLog.SourceExists("nfSonar"))
                    EventLog.CreateEventSource("nfSonar", "nfSonar");

                EventLog.WriteEntry("nfSonar", EventText, EventType);
            }
            catch
            {
            }
        }
    }

    class CaptureDevices
    {
        private const int AF_INET6 = 23;

        List<PcapDevice> ActiveDevices = new List<PcapDevice>();
        List<NetworkInterface> ActiveInterfaces = new List<NetworkInterface>();
        public List<PacketCapture> CaptureEngines = new List<PacketCapture>();
        private Settings settings;

        public CaptureDevices(Settings CaptureSettings)
        {
            settings = CaptureSettings;
        }

        /// <summary>
        /// The device's own physical address and index, with the capture filter and directions
        /// that the profile holds for it, if any.
        /// </summary>
        private InterfaceSettings DeviceSettings(LibPcapLiveDevice netInterface, int index)
        {
            // The device's own data forms the base, and profile values override only the filter
            // and the two direction flags.
            var deviceSettings = new InterfaceSettings(netInterface, index);
            InterfaceSettings profiled;
            if (settings.Interfaces.TryGetValue(netInterface.Name, out profiled))
            {
                deviceSettings.CaptureFilter = profiled.CaptureFilter;
                deviceSettings.CaptureIncoming = profiled.CaptureIncoming;
                deviceSettings.CaptureOutgoing = profiled.CaptureOutgoing;
            }
            return deviceSettings;
        }

        private bool InterfacesFromProfile()
        {
            var cdlist = LibPcapLiveDeviceList.Instance;

            // CaptureAll takes every device, and otherwise only devices whose Name is a key in
            // settings.Interfaces are taken.
            if (settings.CaptureAll)
            {
                foreach (LibPcapLiveDevice netInterface in cdlist)
                {
                    ActiveDevices.Add(netInterface);
                    // The device's position in the live list serves as its interface index.
                    CaptureEngines.Add(new PacketCapture(settings, netInterface, DeviceSettings(netInterface, cdlist.IndexOf(netInterface))));
                }
            }
            else
            {
                foreach (LibPcapLiveDevice netInterface in cdlist)
                {
                    if (settings.Interfaces.ContainsKey(netInterface.Name))
                    {
                        ActiveDevices.Add(netInterface);
                        CaptureEngines.Add(new PacketCapture(settings, netInterface, DeviceSettings(netInterface, cdlist.IndexOf(netInterface))));
                    }
                }
            }
            // Always returns true, even when no device matched.
            return true;
        }

        /// <summary>
        /// Shows WinPcap devices in current computer
        /// </summary>
        /// <returns>Returns False if there has any error</returns>
        /// 
        public bool ChooseInterfaces()
        {
            ActiveDevices.Clear();

            //if runing under "debug" then ask which interface to sniff...
            if (!settings.IsDebugProfile())      //not running under debug...
            {
                // Outside a debug profile the interfaces come from the settings without any
                // console interaction.
                return InterfacesFromProfile(); // we are not done yet, but do some common work     
            }
            
            
            var cdlist = LibPcapLiveDeviceList.Instance;
            
            string version = System.Reflection.Assembly.GetAssembly(typeof(SharpPcap.Pcap)).GetName().Version.ToString();
            
            Console.WriteLine("fSonar version {0}, SharpPcap version {1}", version, SharpPcap.Pcap.SharpPcapVersion);
            Console.WriteLine("fSonar will send flows to {0} {1}", settings.RemoteHost, settings.RemotePort );

            if (cdlist.Count < 1)
            {
                Console.WriteLine("No devices found on this machine");
                return false;
            }

            Console.WriteLine();
            Console.WriteLine("The following devices are available on this machine:");
            Console.WriteLine("----------------------------------------------------");
            Console.WriteLine();

            int i = 0;

            // Print out the available devices
            foreach (LibPcapLiveDevice dev in cdlist)
            {
                var addr = String.Empty;
                foreach (var a in dev.Interface.Addresses)
                {
                    // IPv6 addresses are skipped, so each line shows the device's first other
                    // address, or nothing.
                    if (a.Addr.sa_family == AF_INET6)
                        continue;
                    
                    addr = a.Addr.ToString();
                    break;
                } 

                Console.WriteLine("{0}) {1} IP:{2}", i, dev.Description, addr);
                i++;
            }
            Console.WriteLine();

            Console.Write("-- Please choose a device to capture: ");
            string clientInput = Console.ReadLine();

            if (!string.IsNullOrEmpty(clientInput))
            {
                // Input that is not a number falls back to the profile's interfaces, and a parsed
                // number replaces the loop counter i.
                if (!int.TryParse(clientInput, out i))     // something wrong with the input? continue 
                    return InterfacesFromProfile(); // we are not done yet, but do some common work     

                LibPcapLiveDevice NetInterface = cdlist[i];
                ActiveDevices.Add(NetInterface);                
                // A device chosen at the console gets only its own address and index, without the
                // profile's filter or directions.
                CaptureEngines.Add(new PacketCapture(settings, NetInterface, new InterfaceSettings(NetInterface, i)));
            }
            else
            {
                // Pressing Enter with no input uses the profile's interfaces.
                return InterfacesFromProfile();             // use the capture settings from the profile
            }
            return true;
        }

        public bool StartCapture()
        {
            // Starts every engine in turn and always returns true.
            foreach (PacketCapture captureAgent in CaptureEngines)
            {
                captureAgent.StartCapture();
            }
            return true;
        }

        public bool StopCapture()
        {
            // Stops every engine in turn and always returns true.
            foreach (PacketCapture captureAgent in CaptureEngines)
            {
                captureAgent.StopCapture();
            }
            return true;
        }
    }
}
