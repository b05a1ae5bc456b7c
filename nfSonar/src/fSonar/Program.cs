using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Net.NetworkInformation;
using SharpPcap;
using SharpPcap.LibPcap;
using System.Diagnostics;
using Fenbelix.Sensor;

using Microsoft.Win32;
using QuataRo.Licensing;


namespace fSonar
{
    class nfSensor
    {
        static List<string> macaddresses = new List<string>();
        static readonly string pcapins = @"pcap library not installed. Please download pcap library at: http://www.winpcap.org/";
        /// <summary>
        /// The main entry point for the application.
        /// </summary>

        [STAThread]
        public static void Main(string[] args)
        {
            string profile = "default";
            if (args.Length != 0) //load a different profile
                profile = args[0];

            try
            {
                // Touching the device list is only a probe: if the pcap library cannot be loaded,
                // this throws, so the error is logged and the process ends before any service is
                // created.
                int ifcount = LibPcapLiveDeviceList.Instance.Count;

            }catch
            {
                LogWriter.WriteEvent(pcapins, EventLogEntryType.Error);
                return;
            }

            // The "debug" profile runs the service in the console instead of under the service
            // control manager; once the device menu is answered it waits for Enter before exiting.
            if (profile == "debug")
            {
                var service = new SensorService(profile);
                service.StartDebug().Wait();
                Console.ReadLine();
                Environment.Exit(0);
                
            }
            else
            {
                // Any other profile name is passed to the service, which reads its settings under
                // that name.
                ServiceBase.Run(new ServiceBase[] { new SensorService(profile) });
            }   
        }
    }
}
