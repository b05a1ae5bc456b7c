/*
 * A plain stand-in for the Windows IP Helper API (Iphlpapi.dll / IpHlpApi.dll) on Linux.
 * GetIpForwardTable and GetBestRoute answer from this machine's IPv4 routing table
 * (/proc/net/route) in the MIB_IPFORWARDTABLE / MIB_IPFORWARDROW layout: a 4-byte row count,
 * then 56-byte rows. /proc/net/route prints each address as its network-order bytes read into a
 * host uint, which is how the rows hold addresses too. GetIpForwardTable2 is not given.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <net/if.h>
#include <arpa/inet.h>

typedef struct {
    uint32_t dest, mask, policy, next_hop, if_index, type, proto, age, next_hop_as;
    int32_t metric1, metric2, metric3, metric4, metric5;
} MIB_IPFORWARDROW;

#define NO_ERROR 0
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NOT_FOUND 1168
#define MAX_ROWS 4096

/* Reads the routes into rows (MAX_ROWS entries, allocated by the caller) and returns their count. */
static int read_routes(MIB_IPFORWARDROW *rows)
{
    char line[512], iface[64];
    unsigned dest, gw, flags, refcnt, use, metric, mask;
    int n = 0;
    FILE *f = fopen("/proc/net/route", "r");
    if (!f)
        return 0;
    fgets(line, sizeof line, f); /* header */
    while (n < MAX_ROWS && fgets(line, sizeof line, f))
    {
        if (sscanf(line, "%63s %x %x %x %u %u %u %x", iface, &dest, &gw, &flags, &refcnt, &use, &metric, &mask) != 8)
            continue;
        MIB_IPFORWARDROW *r = &rows[n++];
        memset(r, 0, sizeof *r);
        r->dest = dest;
        r->mask = mask;
        r->next_hop = gw;
        r->if_index = if_nametoindex(iface);
        r->type = gw ? 4 : 3;   /* MIB_IPROUTE_TYPE_INDIRECT : MIB_IPROUTE_TYPE_DIRECT */
        r->proto = 3;           /* MIB_IPPROTO_NETMGMT */
        r->metric1 = (int32_t)metric;
        r->metric2 = r->metric3 = r->metric4 = r->metric5 = -1;
    }
    fclose(f);
    return n;
}

/* Windows orders the table by destination, then mask, then next hop. */
static int compare_rows(const void *a, const void *b)
{
    const MIB_IPFORWARDROW *x = a, *y = b;
    uint32_t k1[3] = { ntohl(x->dest), ntohl(x->mask), ntohl(x->next_hop) };
    uint32_t k2[3] = { ntohl(y->dest), ntohl(y->mask), ntohl(y->next_hop) };
    for (int i = 0; i < 3; i++)
        if (k1[i] != k2[i])
            return k1[i] < k2[i] ? -1 : 1;
    return 0;
}

uint32_t GetIpForwardTable(void *table, uint32_t *size, int order)
{
    MIB_IPFORWARDROW *rows = malloc(MAX_ROWS * sizeof *rows);
    int n = read_routes(rows);
    uint32_t needed = 4 + n * (uint32_t)sizeof(MIB_IPFORWARDROW);
    if (table == NULL || *size < needed)
    {
        *size = needed;
        free(rows);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    if (order)
        qsort(rows, n, sizeof(MIB_IPFORWARDROW), compare_rows);
    *(uint32_t *)table = (uint32_t)n;
    memcpy((char *)table + 4, rows, n * sizeof(MIB_IPFORWARDROW));
    *size = needed;
    free(rows);
    return NO_ERROR;
}

/* The route with the longest prefix covering dest, then the lowest metric. */
uint32_t GetBestRoute(uint32_t dest, uint32_t src, MIB_IPFORWARDROW *best)
{
    MIB_IPFORWARDROW *rows = malloc(MAX_ROWS * sizeof *rows);
    int n = read_routes(rows), found = -1;
    for (int i = 0; i < n; i++)
    {
        if ((dest & rows[i].mask) != rows[i].dest)
            continue;
        if (found < 0 || ntohl(rows[i].mask) > ntohl(rows[found].mask)
            || (rows[i].mask == rows[found].mask && rows[i].metric1 < rows[found].metric1))
            found = i;
    }
    if (found >= 0)
        *best = rows[found];
    free(rows);
    return found >= 0 ? NO_ERROR : ERROR_NOT_FOUND;
}
