namespace RoutingTable
{
    public interface IRouteAddresses
    {
        /// <summary>
        /// Tells whether a route covers the given address, taken either as a uint or as raw bytes.
        /// </summary>
        bool IsRouteValidForIP(uint ip);
        bool IsRouteValidForIP(byte[] ip);
       string ToString();
    }
}
