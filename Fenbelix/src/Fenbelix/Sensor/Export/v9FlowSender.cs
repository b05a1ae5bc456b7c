/*
 * Sends flow cache entries as packets built by V9Netflow under one fixed template, splitting long
 * lists into batches that fit one packet and passing each packet to the inherited udpsender.
 */
using System;
using System.Collections.Generic;

using Fenbelix.Sensor.Common;

namespace Fenbelix.Sensor.Export
{
	public class v9FlowSender : FlowExportSender
	{
		private V9Netflow flowGenerator = new V9Netflow(9, (uint)Environment.TickCount, 0x1, 0x1);
		protected V9Template template;

    int MaxFlowsPossible = 0;

		public v9FlowSender(UDPSender udpsender, V9Template template) : base(udpsender)
		{
			this.template = template;
      // Records per packet, by integer division of the room under MAX_PACKET_SIZE; a template with
      // no fields has PduSize 0, so the division throws.
      MaxFlowsPossible = (Netflow.MAX_PACKET_SIZE - 100) / template.PduSize;
		}

		public override void SendFlows(List<FlowCacheEntry> flows)
		{
      if (flows.Count > MaxFlowsPossible)
      {
        List<FlowCacheEntry> smallBuffer = new List<FlowCacheEntry>();
        // With a limit of 3 and 7 flows, this sends batches of 3, then 3, then the last 1.
        for (int i = 0; i < flows.Count; i++)
        {
          smallBuffer.Add(flows[i]);
          if (smallBuffer.Count >= MaxFlowsPossible)
          {
            SendToCollector(smallBuffer, template);
            smallBuffer.Clear();
          }
        }

        if (smallBuffer.Count > 0)
        {
          SendToCollector(smallBuffer, template);
        }
      }
      else
        SendToCollector(flows, template);
		}

    private void SendToCollector(List<FlowCacheEntry> Flows, V9Template template)
    {
      UInt16 actualSize = flowGenerator.createPacket(Flows, template);
      // A packet whose reported size exceeds the buffer is not sent.
      if (actualSize <= flowGenerator.packet.Length)
        udpsender.Send(flowGenerator.packet,actualSize);
    }

	}
}
