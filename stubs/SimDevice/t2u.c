/* Stand-in for libt2u, the P2P tunnel library that 008's Libt2u binds: the simulated device is the one peer, reached by its serial number. */
#include "simdevice.h"
#include <pthread.h>
#include <stdio.h>
#include <string.h>

#define MAX_TUNNELS 64

typedef struct { unsigned short local, remote; } tunnel;
typedef struct { void (*on_connect)(unsigned short port, int usetime); void (*on_disconnect)(unsigned short port, int usetime); } callbacks;
typedef struct { char ip[20]; int port, proxy; float lost_rate; int bandwidth, remote_nattype, local_nattype; } net_stat;
typedef struct { int64_t total_recv, total_send; float rates[6]; int time_sec; } net_rate;

static pthread_mutex_t tunnel_lock = PTHREAD_MUTEX_INITIALIZER;
static tunnel tunnels[MAX_TUNNELS];
static callbacks cbs;
static int started;

static int is_device(const char *uuid) { return uuid && strcmp(uuid, sim_get_config()->serial) == 0; }

static int find_tunnel(unsigned short local)
{
    for (int i = 0; i < MAX_TUNNELS; i++)
        if (local && tunnels[i].local == local)
            return i;
    return -1;
}

SIM_EXPORT void t2u_init(const char *addr, unsigned short port, const char *key) { started = 1; }
SIM_EXPORT void t2u_init_v2(const char *addr, unsigned short port, const char *key, const char *log) { started = 1; }
SIM_EXPORT void t2u_set_callback(const callbacks *c) { if (c) cbs = *c; }
SIM_EXPORT int t2u_status(void) { return started ? 1 : -1; }
SIM_EXPORT void t2u_exit(void) { started = 0; memset(tunnels, 0, sizeof tunnels); }
SIM_EXPORT int t2u_query(const char *uuid) { return started ? is_device(uuid) : -1; }

/* A tunnel from local_port to the device's remote_port; 0 is the tunnel's priority. */
SIM_EXPORT int t2u_add_port(const char *uuid, unsigned short remote_port, unsigned short local_port)
{
    if (!started || !is_device(uuid) || !local_port) return -1;
    pthread_mutex_lock(&tunnel_lock);
    int i = find_tunnel(local_port);
    for (int k = 0; i < 0 && k < MAX_TUNNELS; k++)
        if (!tunnels[k].local) i = k;
    if (i >= 0) tunnels[i] = (tunnel){ local_port, remote_port };
    pthread_mutex_unlock(&tunnel_lock);
    if (i >= 0 && cbs.on_connect) cbs.on_connect(local_port, 0);
    return i >= 0 ? 0 : -1;
}

SIM_EXPORT int t2u_add_port_ex(const char *uuid, const char *ip, unsigned short remote_port, unsigned short local_port) { return t2u_add_port(uuid, remote_port, local_port); }
SIM_EXPORT int t2u_add_port_v3(const char *uuid, const char *pw, const char *ip, unsigned short remote_port, unsigned short local_port) { return t2u_add_port(uuid, remote_port, local_port); }

SIM_EXPORT void t2u_del_port(unsigned short port)
{
    pthread_mutex_lock(&tunnel_lock);
    int i = find_tunnel(port);
    if (i >= 0) tunnels[i].local = 0;
    pthread_mutex_unlock(&tunnel_lock);
    if (i >= 0 && cbs.on_disconnect) cbs.on_disconnect(port, 0);
}

/* 1: the port is a direct P2P tunnel; -1: no tunnel on that port. */
SIM_EXPORT int t2u_port_status(unsigned short port, net_stat *stat)
{
    if (find_tunnel(port) < 0) return -1;
    memset(stat, 0, sizeof *stat);
    snprintf(stat->ip, sizeof stat->ip, "%.19s", sim_get_config()->address);
    stat->port = sim_get_config()->port;
    return 1;
}

SIM_EXPORT int t2u_get_rate(unsigned short port, net_rate *rate)
{
    memset(rate, 0, sizeof *rate);
    return find_tunnel(port) < 0 ? -1 : 0;
}

SIM_EXPORT int t2u_query_ex(const char *uuid, char *buf, int size, char *ip, int ipsize)
{
    if (!is_device(uuid)) return 0;
    const sim_config *c = sim_get_config();
    if (buf && size > 0) snprintf(buf, size, "ip=%s,port=%d,nat=0,speed=0,cons=1,lost=0\r\n", c->address, c->port);
    if (ip && ipsize > 0) snprintf(ip, ipsize, "%s", c->address);
    return 1;
}

SIM_EXPORT int t2u_search(char *buf, int size) { return t2u_query_ex(sim_get_config()->serial, buf, size, NULL, 0); }
SIM_EXPORT int t2u_search_dvr(const char *uuid, char *buf, int size)
{
    if (buf && size > 0) snprintf(buf, size, "[{\"uuid\":\"%s\"}]", sim_get_config()->serial);
    return 1;
}

/* The device port a local tunnel port leads to, or the port itself when it is no tunnel. */
int t2u_sim_remote_port(int local)
{
    pthread_mutex_lock(&tunnel_lock);
    int i = find_tunnel((unsigned short)local);
    int remote = i < 0 ? local : tunnels[i].remote;
    pthread_mutex_unlock(&tunnel_lock);
    return remote;
}
