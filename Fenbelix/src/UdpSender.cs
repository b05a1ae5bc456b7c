/*
 * Sends datagrams to one fixed endpoint. The constructor resolves the host, taking the first DNS
 * address when it is not a literal IP. It then binds an ephemeral local port of the matching
 * family and connects, so Send needs no address.
 */
using System;
using System.Net;
using System.Net.Sockets;

public class UDPSender
{
    private UdpClient client;

    public UDPSender(ushort LocalPort, ushort RemotePort, string RemoteHost)
    {
        IPAddress remote = null;

        if (!IPAddress.TryParse(RemoteHost, out remote))
        {
            // use dns
            remote = Dns.GetHostEntry(RemoteHost).AddressList[0];
        }

        IPEndPoint remoteEP = new IPEndPoint(remote, RemotePort);

        client = new UdpClient(new IPEndPoint(remoteEP.AddressFamily == AddressFamily.InterNetwork ? IPAddress.Any : IPAddress.IPv6Any, 0));

        client.Connect(remoteEP);
    }

    public void Send(byte[] Buffer, ushort len)
    {
        try
        {
            // Short sends and socket errors are both swallowed, so callers get no failure signal.
            if (client.Send(Buffer, len) != len)
            {
                throw new Exception("Packet send error - send length not equal to packet length");
            }
        }
        catch
        { }
    }

    public void Close()
    {
        client.Close();
    }
}
