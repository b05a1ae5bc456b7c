namespace fsonar.common.Common
{
    public class RouteCache
    {
        /// <summary>
        /// Both tables are fetched lazily on first request and kept until ReloadTables clears them,
        /// so repeated lookups reuse one snapshot.
        /// </summary>
        private static RoutingTable.RouteTable ipv4Table = null;
        private static RoutingTable.RouteTable ipv6Table = null;
        static object lockObj = new object();

        public static RoutingTable.RouteTable GetRouteTableV4()
        {
            // The lock makes the null check, the fetch and the read one step, so concurrent first
            // callers fetch the table only once and a reload cannot clear it before it is returned.
            lock (lockObj)
            {
                if (ipv4Table == null)
                    ipv4Table = RoutingTable.RouteTableApi.GetRouteTable();
                return ipv4Table;
            }
        }

        public static RoutingTable.RouteTable GetRouteTableV6()
        {
            lock (lockObj)
            {
                if (ipv6Table == null)
                    ipv6Table = RoutingTable.RouteTableApi.GetRouteTableV6();
                return ipv6Table;
            }
        }


        /// <summary>
        /// Clearing both tables forces the next Get call to fetch a fresh copy from the system.
        /// </summary>
        public static void ReloadTables()
        {
            lock (lockObj)
            {
                ipv4Table = null;
                ipv6Table = null;
            }
        }
    }
}
