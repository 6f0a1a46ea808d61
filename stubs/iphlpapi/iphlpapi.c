/*
 * Stand-in for Windows' IP Helper API (iphlpapi.dll), used off Windows by vApp2Service (clsVappRoute): built into
 * libiphlpapi.so beside vApp2Service.exe, where Mono's DllImport("iphlpapi") finds it. Only the two calls the service
 * makes:
 * - GetIpForwardTable: the IPv4 routes of this machine (/proc/net/route) as a MIB_IPFORWARDTABLE, with the size
 *   protocol of the real call; addresses in network byte order, interface indexes as the kernel numbers them.
 * - CreateIpForwardEntry: checks the row as the real call does and records the route, one line per call, in
 *   $VAPP2_STUB_DIR/routes.log (VAPP2_STUB_DIR defaults to ~/.vapp2-stubs). It does not change this machine's routing.
 */
#include <errno.h>
#include <net/if.h>
#include <net/route.h>
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

typedef uint32_t DWORD;
typedef uint32_t ULONG;
typedef int32_t BOOL;

#define NO_ERROR 0
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_DATA 232
#define ERROR_CAN_NOT_COMPLETE 1003

#define MIB_IPROUTE_TYPE_DIRECT 3
#define MIB_IPROUTE_TYPE_INDIRECT 4
#define MIB_IPPROTO_LOCAL 2
#define MIB_IPPROTO_NETMGMT 3
#define MIB_IPROUTE_METRIC_UNUSED ((DWORD)-1)

typedef struct {
    DWORD dwForwardDest;
    DWORD dwForwardMask;
    DWORD dwForwardPolicy;
    DWORD dwForwardNextHop;
    DWORD dwForwardIfIndex;
    DWORD dwForwardType;
    DWORD dwForwardProto;
    DWORD dwForwardAge;
    DWORD dwForwardNextHopAS;
    DWORD dwForwardMetric1;
    DWORD dwForwardMetric2;
    DWORD dwForwardMetric3;
    DWORD dwForwardMetric4;
    DWORD dwForwardMetric5;
} MIB_IPFORWARDROW, *PMIB_IPFORWARDROW;

typedef struct {
    DWORD dwNumEntries;
    MIB_IPFORWARDROW table[1];
} MIB_IPFORWARDTABLE, *PMIB_IPFORWARDTABLE;

/* Reads the kernel's IPv4 routes that are up. Returns the row count (rows malloc'd in *out), or -1. */
static int read_routes(MIB_IPFORWARDROW **out)
{
    FILE *f = fopen("/proc/net/route", "r");
    if (f == NULL) return -1;

    int count = 0, capacity = 16;
    MIB_IPFORWARDROW *rows = malloc(capacity * sizeof *rows);
    char line[512];
    if (rows == NULL || fgets(line, sizeof line, f) == NULL) { /* header line */
        free(rows);
        fclose(f);
        return -1;
    }
    while (fgets(line, sizeof line, f) != NULL) {
        char iface[IF_NAMESIZE + 1];
        unsigned int dest, gateway, flags, refcnt, use, metric, mask;
        if (sscanf(line, "%16s %x %x %x %u %u %u %x", iface, &dest, &gateway, &flags, &refcnt, &use, &metric, &mask) != 8)
            continue;
        if (!(flags & RTF_UP)) continue;
        if (count == capacity) {
            MIB_IPFORWARDROW *more = realloc(rows, 2 * capacity * sizeof *rows);
            if (more == NULL) { free(rows); fclose(f); return -1; }
            rows = more;
            capacity *= 2;
        }
        /* /proc/net/route prints each address as the native-endian view of its network-order bytes: stored as
           read, the bytes in memory are in network order, as Windows gives them. */
        MIB_IPFORWARDROW *r = &rows[count++];
        memset(r, 0, sizeof *r);
        r->dwForwardDest = dest;
        r->dwForwardMask = mask;
        r->dwForwardNextHop = gateway;
        r->dwForwardIfIndex = if_nametoindex(iface);
        r->dwForwardType = (flags & RTF_GATEWAY) ? MIB_IPROUTE_TYPE_INDIRECT : MIB_IPROUTE_TYPE_DIRECT;
        r->dwForwardProto = (flags & RTF_GATEWAY) ? MIB_IPPROTO_NETMGMT : MIB_IPPROTO_LOCAL;
        r->dwForwardMetric1 = metric;
        r->dwForwardMetric2 = r->dwForwardMetric3 = r->dwForwardMetric4 = r->dwForwardMetric5 = MIB_IPROUTE_METRIC_UNUSED;
    }
    fclose(f);
    *out = rows;
    return count;
}

static int compare_u32(DWORD a, DWORD b) { return a < b ? -1 : a > b; }

/* The order of the real call's bOrder: destination, mask, protocol, policy, next hop. */
static int compare_rows(const void *pa, const void *pb)
{
    const MIB_IPFORWARDROW *a = pa, *b = pb;
    int c;
    if ((c = compare_u32(ntohl(a->dwForwardDest), ntohl(b->dwForwardDest))) != 0) return c;
    if ((c = compare_u32(ntohl(a->dwForwardMask), ntohl(b->dwForwardMask))) != 0) return c;
    if ((c = compare_u32(a->dwForwardProto, b->dwForwardProto)) != 0) return c;
    if ((c = compare_u32(a->dwForwardPolicy, b->dwForwardPolicy)) != 0) return c;
    return compare_u32(ntohl(a->dwForwardNextHop), ntohl(b->dwForwardNextHop));
}

DWORD GetIpForwardTable(PMIB_IPFORWARDTABLE pIpForwardTable, ULONG *pdwSize, BOOL bOrder)
{
    if (pdwSize == NULL) return ERROR_INVALID_PARAMETER;

    MIB_IPFORWARDROW *rows = NULL;
    int count = read_routes(&rows);
    if (count < 0) return ERROR_NOT_SUPPORTED;
    if (count == 0) {
        free(rows);
        return ERROR_NO_DATA;
    }

    ULONG needed = sizeof(DWORD) + count * sizeof(MIB_IPFORWARDROW);
    if (pIpForwardTable == NULL || *pdwSize < needed) {
        *pdwSize = needed;
        free(rows);
        return ERROR_INSUFFICIENT_BUFFER;
    }
    if (bOrder) qsort(rows, count, sizeof *rows, compare_rows);
    pIpForwardTable->dwNumEntries = count;
    memcpy(pIpForwardTable->table, rows, count * sizeof *rows);
    free(rows);
    return NO_ERROR;
}

/* mkdir -p */
static int make_dirs(const char *path)
{
    char buf[4096];
    if (snprintf(buf, sizeof buf, "%s", path) >= (int)sizeof buf) return -1;
    for (char *p = buf + 1; *p; p++) {
        if (*p != '/') continue;
        *p = '\0';
        if (mkdir(buf, 0755) != 0 && errno != EEXIST) return -1;
        *p = '/';
    }
    return (mkdir(buf, 0755) != 0 && errno != EEXIST) ? -1 : 0;
}

DWORD CreateIpForwardEntry(PMIB_IPFORWARDROW pRoute)
{
    if (pRoute == NULL) return ERROR_INVALID_PARAMETER;

    /* As the real call: only network-management routes, a contiguous mask, no host bits outside the mask, and an
       interface that exists. */
    DWORD mask = ntohl(pRoute->dwForwardMask);
    char ifname[IF_NAMESIZE];
    if (pRoute->dwForwardProto != MIB_IPPROTO_NETMGMT ||
        (~mask & (~mask + 1)) != 0 ||
        (pRoute->dwForwardDest & ~pRoute->dwForwardMask) != 0 ||
        if_indextoname(pRoute->dwForwardIfIndex, ifname) == NULL)
        return ERROR_INVALID_PARAMETER;

    char dir[4096], file[4200];
    const char *stub_dir = getenv("VAPP2_STUB_DIR");
    const char *home = getenv("HOME");
    if (stub_dir != NULL && *stub_dir) snprintf(dir, sizeof dir, "%s", stub_dir);
    else snprintf(dir, sizeof dir, "%s/.vapp2-stubs", home ? home : "");
    if (make_dirs(dir) != 0) return ERROR_CAN_NOT_COMPLETE;
    snprintf(file, sizeof file, "%s/routes.log", dir);

    char dest[INET_ADDRSTRLEN], maskText[INET_ADDRSTRLEN], nextHop[INET_ADDRSTRLEN];
    inet_ntop(AF_INET, &pRoute->dwForwardDest, dest, sizeof dest);
    inet_ntop(AF_INET, &pRoute->dwForwardMask, maskText, sizeof maskText);
    inet_ntop(AF_INET, &pRoute->dwForwardNextHop, nextHop, sizeof nextHop);

    char when[32];
    time_t now = time(NULL);
    strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", localtime(&now));

    FILE *f = fopen(file, "a");
    if (f == NULL) return ERROR_CAN_NOT_COMPLETE;
    fprintf(f, "%s dest=%s mask=%s nexthop=%s ifindex=%u ifname=%s metric=%u\n",
            when, dest, maskText, nextHop, pRoute->dwForwardIfIndex, ifname, pRoute->dwForwardMetric1);
    return fclose(f) == 0 ? NO_ERROR : ERROR_CAN_NOT_COMPLETE;
}
