/*
 * Stand-in for Windows' sensapi.dll (IsNetworkAlive). This is a stand-in: it answers from the
 * machine's interfaces (getifaddrs): alive, as a LAN connection, when an interface is up and
 * running with an IP address. Loopback counts, because the servers this setup talks to are
 * stand-ins on 127.0.0.1. Built into libsensapi.so by stubs/native/Native.targets and reached
 * through a <dllmap dll="sensapi.dll"> in the calling assembly's .config.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <sys/socket.h>

#define NETWORK_ALIVE_LAN 0x1

int IsNetworkAlive(int *flags)
{
    struct ifaddrs *list, *i;
    int alive = 0;
    if (getifaddrs(&list) == 0) {
        for (i = list; i; i = i->ifa_next)
            if (i->ifa_addr && (i->ifa_addr->sa_family == AF_INET || i->ifa_addr->sa_family == AF_INET6)
                && (i->ifa_flags & IFF_UP) && (i->ifa_flags & IFF_RUNNING))
                alive = 1;
        freeifaddrs(list);
    }
    if (flags) *flags = alive ? NETWORK_ALIVE_LAN : 0;
    return alive;
}
