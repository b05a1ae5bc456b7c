/*
 * Captures packets from one pcap device in promiscuous mode and turns the IP traffic into flow
 * records that a FlowExporter sends over UDP. The pcap arrival handler only appends raw captures
 * to a shared list under QueueLock. A background poller thread swaps that list for an empty one,
 * then parses each packet outside the lock, works out its direction and hands it to the exporter.
 * StopCapture closes the device first, then signals the poller and joins it. When
 * ShowDroppedPackets is set, a timer prints the device's drop counters every five seconds.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

using SharpPcap;
using SharpPcap.LibPcap;
using PacketDotNet;

using Fenbelix.Sensor.Export;
using Fenbelix.Sensor.Aggregation;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;

namespace Fenbelix.Sensor
{
    internal class PacketCapture : IDisposable
    {
        private readonly DateTime startunixtime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        private Settings settings;

        /// <summary>
        /// Supplies the capture filter, the incoming and outgoing switches, and the PhysicalAddress
        /// string that ProcessPacket compares source MACs against.
        /// </summary>
        public InterfaceSettings ActiveDeviceSettings;
        public SharpPcap.LibPcap.PcapDevice ActiveDevice;

        //Send NETFLOW
        private UDPSender udpsender;
        //Flow exporter
        private FlowExporter exporter;

        //Queue processor
        private int QueueSizeLimit = 20000;
        /// <summary>
        /// Guards both the contents of PacketQueue and the reference itself, because the arrival
        /// handler and the poller each replace the list; every read, add or swap must hold it.
        /// </summary>
        private object QueueLock = new object();
        private List<RawCapture> PacketQueue = new List<RawCapture>();

        private bool BackgroundStop = false;
        private Thread thrPacketProcessor;

        /// <summary>
        /// Interval is 5000 ms; it is started only by StartCapture, and only when
        /// ShowDroppedPackets is set.
        /// </summary>
        private System.Timers.Timer statTimer = new System.Timers.Timer(5000);

        private static DateTime lasttime = DateTime.Now;

        public PacketCapture(Settings CaptureSettings, SharpPcap.LibPcap.PcapDevice CaptureDevice, InterfaceSettings devicesettings)
        {
            this.settings = CaptureSettings;
            this.ActiveDevice = CaptureDevice;
            this.ActiveDeviceSettings = devicesettings;

            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);

            //UDP Sender
            try
            {
                // The configured port is narrowed to 16 bits before the sender is built.
                this.udpsender = new UDPSender(0, (UInt16)settings.RemotePort, settings.RemoteHost);

            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            //Exporter
            settings.FlowExport.DetectNextHop = settings.DetectNextHopAddress;

            // DetectNextHop is copied into settings.FlowExport before this call, so the exporter
            // is built with that flag and with the sender it writes records through.
            exporter = new FlowExporter(ActiveDeviceSettings, settings.FlowCache, settings.AggregationScheme, settings.FlowExport, udpsender);

        }

        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
        }

        public void StartCapture()
        {
            // A device that is already open makes the whole call a no-op, so a second StartCapture
            // cannot start a second poller.
            if (ActiveDevice.Opened == false)
            {
                BackgroundStop = false;
                // The poller starts before the handler is registered and the device is opened, so
                // it is already draining the queue when the first packet arrives. As a background
                // thread it does not keep the process alive.
                thrPacketProcessor = new Thread(PacketQueuePoller);
                thrPacketProcessor.Name = "Packet queue poller";
                thrPacketProcessor.IsBackground = true;
                thrPacketProcessor.Start();
                //Register our device handler function to handle each captured packet
                ActiveDevice.OnPacketArrival += new PacketArrivalEventHandler(NewPacketArrival);
                //Open device
                ActiveDevice.Open(SharpPcap.DeviceModes.Promiscuous);
                if (!string.IsNullOrEmpty(ActiveDeviceSettings.CaptureFilter))
                {
                    // The filter needs the open device, and an empty or null filter leaves the
                    // device capturing everything.
                    ActiveDevice.Filter = ActiveDeviceSettings.CaptureFilter;
                }
                //Start capture
                ActiveDevice.StartCapture();

                // The statistics timer is only wired up when configured; StopCapture takes the
                // Elapsed handler off again, as closing the device does the packet handler.
                if (settings.ShowDroppedPackets)
                {
                    statTimer.Elapsed += new ElapsedEventHandler(tmrDroppedPacketsStatistics);
                    statTimer.Start();
                }
            }
        }

        /// <summary>
        /// The order matters: stopping and closing the device ends new arrivals, and only then is
        /// the poller told to stop. Join waits for its current batch to finish. Packets still
        /// queued after that are not processed.
        /// </summary>
        public void StopCapture()
        {
            //Stop capturing packets
            ActiveDevice.StopCapture();
            //Close network device
            ActiveDevice.Close();

            statTimer.Stop();
            statTimer.Elapsed -= tmrDroppedPacketsStatistics;

            if (thrPacketProcessor != null && thrPacketProcessor.IsAlive)
            {
                BackgroundStop = true;
                thrPacketProcessor.Join();
            }
        }

        void tmrDroppedPacketsStatistics(object sender, ElapsedEventArgs e)
        {
            // The counters are cumulative for the open device. The handler runs on a timer thread,
            // not on the capture thread.
            ICaptureStatistics stats = ActiveDevice.Statistics;
            Console.WriteLine("{0}  ***Statistics: receive/drop/inf drop:  {1}/{2}/{3}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), stats.ReceivedPackets, stats.DroppedPackets, stats.InterfaceDroppedPackets);

        }

        /// <summary>
        /// Runs on the pcap capture thread and does only the copy into the queue; parsing is left
        /// to the poller.
        /// </summary>
        private void NewPacketArrival(Object sender, SharpPcap.PacketCapture e)
        {
            try
            {
                //Add packet to the queue (it will be processed by packetqueuepoller)
                lock (QueueLock)
                {
                    PacketQueue.Add(e.GetPacket());
                    // When an add brings Count to QueueSizeLimit (20000), the whole list is
                    // replaced by an empty one and its packets are never processed. At most 19,999
                    // packets wait between polls.
                    if (PacketQueue.Count >= QueueSizeLimit)
                    {
                        PacketQueue = new List<RawCapture>();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure here loses only this packet; it is logged as a warning and capture
                // continues.
                LogWriter.WriteEvent("Exception:" + ex.Message, EventLogEntryType.Warning);

            }
        }

        private void ProcessPacket(RawCapture p)
        {
            try
            {
                //Convert from RawCapture to packet
                Packet packet = PacketDotNet.Packet.ParsePacket(p.LinkLayerType, p.Data);


                bool OutFlag = false;


                // Only Ethernet frames can be outgoing. Any other link type keeps OutFlag false
                // and is treated as incoming.
                if (packet is EthernetPacket eth)
                {
                    //Determing packet direction
                    if (eth.SourceHardwareAddress.ToString() == ActiveDeviceSettings.PhysicalAddress)
                    {
                        OutFlag = true;
                    }

                }

                //Handle packet depending on the collection settings
                if ((ActiveDeviceSettings.CaptureIncoming && (OutFlag == false)) ||
                    (ActiveDeviceSettings.CaptureOutgoing && (OutFlag == true)))
                {
                    //Extract IP packet
                    if (packet.Extract<IPPacket>() != null)
                    {
                        //Process packet (create bidirectional session, update flow)
                        exporter.ProcessIPPacket(packet, p.Timeval);
                    }
                }

            } // try

            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Loops until BackgroundStop is set. It sleeps 250 ms when the queue is empty; otherwise
        /// it takes the whole list in one swap, so the lock is held only for the reference exchange
        /// and not while packets are processed.
        /// </summary>
        private void PacketQueuePoller()
        {

            try
            {
                while (BackgroundStop == false)
                {
                    bool queueEmpty;

                    // Emptiness is checked under one lock and the swap happens under a second. In
                    // between the list can grow or be reset by the size limit, so PacketList may
                    // turn out empty, which the foreach handles.
                    lock (QueueLock)
                    {
                        queueEmpty = true;

                        if (PacketQueue.Count > 0)
                        {
                            queueEmpty = false;
                        }
                    }

                    if (queueEmpty)
                        Thread.Sleep(250);
                    else
                    {
                        //If queue is not empty take all packets in the queue
                        List<RawCapture> PacketList;
                        lock (QueueLock)
                        {
                            PacketList = PacketQueue;
                            PacketQueue = new List<RawCapture>();
                        }

                        //Process packets
                        foreach (RawCapture p in PacketList)
                        {
                            try
                            {
                                //Process packet
                                this.ProcessPacket(p);
                            }
                            catch (ThreadAbortException ex)
                            {
                                // A thread abort is passed to the outer catch, which logs it and
                                // ends the loop. Any other per-packet failure is ignored so the
                                // rest of the batch is still processed.
                                throw ex;
                            }
                            catch
                            {
                            }

                        }

                    }

                }
            } // try outer
            catch (System.Exception ex)
            {
                LogWriter.WriteEvent(ex.Message, EventLogEntryType.Error);
            }

        }

        /// <summary>
        /// Only the timer and the network change handler are released here; the device and the
        /// poller are left to StopCapture.
        /// </summary>
        public void Dispose()
        {
            try
            {
                NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                statTimer.Dispose();
            }
            catch (System.Exception ex)
            {
                LogWriter.WriteEvent(ex.Message, EventLogEntryType.Error);
            }
        }
    }
}
