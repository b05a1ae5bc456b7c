/*
 * Lists route origins, numbered from zero in order, starting with NlroManual.
 */
namespace RoutingTable
{
    public enum NL_ROUTE_ORIGIN
    {
        NlroManual,
        NlroWellKnown,
        NlroDHCP,
        NlroRouterAdvertisement,
        Nlro6to4
    }
}
