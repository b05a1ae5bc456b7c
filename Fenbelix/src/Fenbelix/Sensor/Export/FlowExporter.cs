using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;

using PacketDotNet;
using SharpPcap;

using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Aggregation;
using Fenbelix.Sensor.Aggregation.Schemes;

namespace Fenbelix.Sensor.Export
{
  /// <summary>
  /// Tracks captured packets as flows and, on a timer, exports the expired ones, passing them
  /// through an aggregation scheme when one is configured.
  /// </summary>
  public class FlowExporter
  {
    private InterfaceSettings interfaceSettings;
    private FlowCacheOptions cacheOptions = new FlowCacheOptions();
    private AggregationSchemeOptions schemeOptions = new AggregationSchemeOptions();
    private FlowExportSender sender;
    private FlowCache flowCache;
    private Timer tmrFlowsBufferSender;
    private FlowExportOptions exportOptions;
    private IFlowAggregationScheme aggregationScheme = new NoneAggregationScheme();

    public FlowExporter(InterfaceSettings ifSettings , FlowCacheOptions cacheOpts, 
      AggregationSchemeOptions schemeOpts, FlowExportOptions exportOpts , UDPSender udpsender)
    {
      interfaceSettings = ifSettings;

      cacheOptions = cacheOpts;
      flowCache = new FlowCache(ifSettings.PhysicalAddress.ToString() , cacheOpts);
      // First run is 2 s after construction, then every CacheRevisionInterval seconds. The
      // callback uses sender and aggregationScheme, which are assigned below, so it relies on the
      // 2 s delay outlasting the rest of the constructor.
      tmrFlowsBufferSender = new Timer(new TimerCallback(SendExpiredEntries), null, 2000, cacheOptions.CacheRevisionInterval * 1000);

      schemeOptions = schemeOpts;
      aggregationScheme = AggregationSchemeFactory.GetAggregationScheme(schemeOptions.SchemeType, schemeOptions);

      exportOptions = exportOpts;
      // A scheme that aggregates writes its records by its own template; otherwise the default one.
      sender = FlowExportSender.GetExporter(new FlowExportOptions { ExportEngine = exportOptions.ExportEngine, DetectNextHop = exportOptions.DetectNextHop,
        DefaultTemplate = aggregationScheme.FlowSetTemplate ?? exportOptions.DefaultTemplate }, udpsender);

    }

    public void ProcessIPPacket(Packet packet, PosixTimeval Timeval)
    {
      flowCache.UpdateCache(packet, Timeval);
    }

    /// <summary>
    /// Sends the expired cache entries. When an aggregation scheme is in use
    /// the entries are passed through it first, otherwise they are sent directly.
    /// </summary>
    /// <param name="state"></param>
    private void SendExpiredEntries(object state)
    {
      // A pool thread keeps the name it was given by an earlier run, and naming it again throws.
      if (Thread.CurrentThread.Name == null)
        Thread.CurrentThread.Name = "Entries to send lookup";

      List<FlowCacheEntry> entriesToSend = flowCache.GetExpired();
      if (entriesToSend.Count > 0)
      {
        // Aggregated entries are not necessarily sent in this run. Only what the scheme hands back
        // from GetEntriesToExport goes out, so it may hold flows over to later runs.
        if (aggregationScheme.SchemeType != AggregationSchemeType.Default)
        {
          for (int i = 0; i < entriesToSend.Count; i++)
          {
            aggregationScheme.AddFlowCacheEntry(entriesToSend[i]);
          }
          SendAggregatedFlows();
        }
        else
          sender.SendFlows(entriesToSend);
      }
    }

    private void SendAggregatedFlows()
    {
      List<FlowCacheEntry> entriesToSend = aggregationScheme.GetEntriesToExport();
      if (entriesToSend.Count > 0)
        sender.SendFlows(entriesToSend);
    }
  }
}
