namespace RoutingTable
{
    /// <summary>
    /// Values match the route types found in routing table rows.
    /// </summary>
    public enum ForwardType
    {
        /// <summary>
        /// this will never help us identify direct gateway.
        /// </summary>
        MIB_IPROUTE_TYPE_OTHER = 1,

        /// <summary>
        /// Its an invalid path. This could happen when you access a disconnected network.
        /// </summary>
        MIB_IPROUTE_TYPE_INVALID = 2,

        /// <summary>
        /// Next hop is the destination itself, on a directly attached network.
        /// </summary>
        MIB_IPROUTE_TYPE_DIRECT = 3,
        /// <summary>
        /// Destination is reached through a gateway.
        /// </summary>
        MIB_IPROUTE_TYPE_INDIRECT = 4
    }
}
