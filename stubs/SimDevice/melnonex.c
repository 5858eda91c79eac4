/* Stand-in for the Melnonex native libraries dhnetsdk, dhplay and StreamConvertor: their entry points over the simulated device. */
#include "simdevice.h"
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef long LLONG;

/* Error codes of CLIENT_GetLastError (NetSDKErrorClass). */
#define NET_NOERROR 0
#define NET_INVALID_HANDLE ((int)0x80000004)
#define NET_ILLEGAL_PARAM ((int)0x80000007)
#define NET_RETURN_DATA_ERROR ((int)0x80000017)
#define NET_UNSUPPORTED ((int)0x8000004F)
#define NET_LOGIN_ERROR_PASSWORD ((int)0x80000064)
#define NET_LOGIN_ERROR_CONNECT ((int)0x80000067)
/* Login errors as ConnectionStatusMap reads them. */
#define LOGIN_TIMEOUT 1
#define LOGIN_WRONG_PASSWORD 5

/* EM_CtrlType, EM_QUERY_RECORD_TYPE values the device acts on. */
#define CTRL_REBOOT 0
#define CTRL_TRIGGER_ALARM_OUT 1
#define CTRL_DISK 2
/* CLIENT_QueryDevState type of the disks; the disk controls (format, read-write, read-only); the size of each disk (MB). */
#define DEVSTATE_DISK 4
enum { DISK_FORMAT, DISK_READ_WRITE, DISK_READ_ONLY };
#define DISK_VOLUME 953869

typedef struct { unsigned int dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond; } NET_TIME;

typedef struct {
    char sSerialNumber[48];
    int nAlarmInPortNum, nAlarmOutPortNum, nDiskNum, nChanNum;
} NET_DEVICEINFO_Ex;

typedef struct {
    unsigned int dwSize;
    char szIP[64];
    int nPort;
    char szUserName[64];
    char szPassword[64];
    int emSpecCap;
    void *pCapParam;
} NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY;

typedef struct {
    unsigned int dwSize;
    NET_DEVICEINFO_Ex stuDeviceInfo;
    int nError;
} NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY;

typedef struct {
    unsigned int ch;
    char filename[124];
    unsigned int framenum, size;
    NET_TIME starttime, endtime;
    unsigned int driveno, startcluster;
    unsigned char nRecordFileType, bImportantRecID, bHint, bRecType;
} NET_RECORDFILE_INFO;

typedef void (*fDownLoadPosCallBack)(LLONG h, unsigned int total, unsigned int done, void *user);
typedef int (*fDataCallBack)(LLONG h, unsigned int type, const unsigned char *buf, unsigned int len, void *user);
typedef void (*fTimeDownLoadPosCallBack)(LLONG h, unsigned int total, unsigned int done, int index, NET_RECORDFILE_INFO info, void *user);
typedef void (*fRealDataCallBackEx2)(LLONG h, unsigned int type, const unsigned char *buf, unsigned int len, void *param, void *user);

typedef struct {
    NET_TIME stStartTime, stStopTime;
    void *hWnd;
    fDownLoadPosCallBack cbDownLoadPos;
    void *dwPosUser;
    fDataCallBack fDownLoadDataCallBack;
    void *dwDataUser;
    int nPlayDirection, nWaittime;
    unsigned char bReserved[1024];
} NET_IN_PLAY_BACK_BY_TIME_INFO;

typedef struct { unsigned int dwSize; int nAlarmNo; int nAction; } ALARMCTRL_PARAM;
/* dwStatus: the disk's state (1 active) in the low nibble, its type (0 read-write, 1 read-only) in the high one. */
typedef struct { unsigned char bDiskNum, dwStatus; unsigned int dwFreeSpace, dwVolume; } NET_DEV_DISKSTATE;
typedef struct { unsigned int dwDiskNum; NET_DEV_DISKSTATE stDisks[256]; } NET_HARDDISK_STATE;
typedef struct { unsigned int dwSize; int nIndex, ctrlType; NET_DEV_DISKSTATE stuDisk; } DISKCTRL_PARAM;
typedef struct { unsigned char flag[256]; } NET_RECORD_STATUS;
typedef struct { int emLogType; NET_TIME stuStartTime, stuEndTime; int nStartNum, nEndNum; } QUERY_DEVICE_LOG_PARAM;

/* ---- the SDK's own state: callbacks and the handles of streams, finds, listeners ---- */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

typedef struct stream_cb {
    long id;
    LLONG login;
    fRealDataCallBackEx2 real;
    void *real_user;
    fDataCallBack data;
    void *data_user;
    fDownLoadPosCallBack pos;
    void *pos_user;
    fTimeDownLoadPosCallBack time_pos;
    void *time_user;
    NET_RECORDFILE_INFO record;
    int64_t position, total;
    int paced;
    struct stream_cb *next;
} stream_cb;
static stream_cb *streams;
static long next_handle = 1;

static stream_cb *find_cb(long id)
{
    for (stream_cb *s = streams; s; s = s->next)
        if (s->id == id) return s;
    return NULL;
}

static void drop_cb(long id)
{
    pthread_mutex_lock(&lock);
    for (stream_cb **p = &streams; *p; p = &(*p)->next)
        if ((*p)->id == id) { stream_cb *s = *p; *p = s->next; free(s); break; }
    pthread_mutex_unlock(&lock);
}

static long new_handle(void)
{
    pthread_mutex_lock(&lock);
    long h = next_handle++;
    pthread_mutex_unlock(&lock);
    return h;
}

static BOOL fail(int code) { sim_set_last_error(code); return 0; }
static BOOL ok(void) { sim_set_last_error(NET_NOERROR); return 1; }
static BOOL valid(LLONG login) { return sim_valid(login) ? ok() : fail(NET_INVALID_HANDLE); }

static int64_t to_seconds(const NET_TIME *t)
{
    sim_time st = { (int)t->dwYear, (int)t->dwMonth, (int)t->dwDay, (int)t->dwHour, (int)t->dwMinute, (int)t->dwSecond };
    return sim_time_to_seconds(&st);
}

static NET_TIME from_seconds(int64_t s)
{
    sim_time t;
    sim_seconds_to_time(s, &t);
    NET_TIME n = { (unsigned)t.year, (unsigned)t.month, (unsigned)t.day, (unsigned)t.hour, (unsigned)t.minute, (unsigned)t.second };
    return n;
}

static NET_RECORDFILE_INFO record_info(const sim_record *r)
{
    NET_RECORDFILE_INFO info;
    memset(&info, 0, sizeof info);
    info.ch = (unsigned)r->channel;
    snprintf(info.filename, sizeof info.filename, "%.123s", r->name);
    info.size = (unsigned)(r->size / 1024);
    info.starttime = from_seconds(r->start);
    info.endtime = from_seconds(r->end);
    info.nRecordFileType = (unsigned char)r->type;
    return info;
}

/* The chunk being delivered on this thread and its stream position: the time of its bytes (see the player). */
static __thread const unsigned char *chunk_data;
static __thread int64_t chunk_position;
static void pace_playback(int64_t sent);

/* Data of a stream reaches the caller's callbacks here; len 0 marks the end of a finite stream. */
static void deliver(long id, const unsigned char *data, int len, void *user)
{
    (void)user;
    pthread_mutex_lock(&lock);
    stream_cb *s = find_cb(id);
    stream_cb c = s ? *s : (stream_cb){ 0 };
    pthread_mutex_unlock(&lock);
    if (!s) return;
    int64_t sent = 0, total = 0;
    sim_stream_progress(id, &sent, &total);
    if (len > 0) {
        if (c.paced) pace_playback(sent);
        chunk_data = data;
        chunk_position = c.position + sent - len;
        if (c.real) c.real(id, 0, data, (unsigned)len, NULL, c.real_user);
        if (c.data) c.data(id, 0, data, (unsigned)len, c.data_user);
    }
    unsigned int done = len > 0 ? (unsigned)(sent / 1024) : 0xFFFFFFFFu;
    if (c.pos) c.pos(id, (unsigned)(c.total / 1024), done, c.pos_user);
    if (c.time_pos) c.time_pos(id, (unsigned)(c.total / 1024), done, 0, c.record, c.time_user);
}

/* ---- dhnetsdk: SDK, login ---- */

typedef void (*fDisConnect)(LLONG login, char *ip, int port, void *user);
static fDisConnect disconnect_cb;
static void *disconnect_user, *reconnect_cb, *reconnect_user, *message_cb, *message_user, *snap_cb, *snap_user;

BOOL CLIENT_Init(fDisConnect cb, void *user) { disconnect_cb = cb; disconnect_user = user; sim_get_config(); return ok(); }
BOOL CLIENT_InitEx(fDisConnect cb, void *user, void *param) { (void)param; return CLIENT_Init(cb, user); }
void CLIENT_Cleanup(void) { }
void CLIENT_SetAutoReconnect(void *cb, void *user) { reconnect_cb = cb; reconnect_user = user; }
void CLIENT_SetDVRMessCallBack(void *cb, void *user) { message_cb = cb; message_user = user; }

/* An alarm report of the device (command and payload as the SDK names them, e.g. 8449 with one byte an
   alarm input) to a session that listens: the SDK hands it to the message callback. */
SIM_EXPORT BOOL sim_melnonex_alarm_report(LLONG login, int command, const char *payload, unsigned len)
{
    typedef BOOL (*fMessCallBack)(int, LLONG, char *, unsigned, char *, int, BOOL, int, void *);
    if (!valid(login) || !message_cb) return 0;
    return ((fMessCallBack)message_cb)(command, login, (char *)payload, len, "127.0.0.1", 37777, 0, 0, message_user);
}
void CLIENT_SetNetworkParam(void *param) { (void)param; }
int CLIENT_GetLastError(void) { return sim_get_last_error(); }
int CLIENT_GetSDKVersion(void) { return 0x00030001; }
BOOL CLIENT_LogOpen(void *info) { (void)info; return ok(); }
BOOL CLIENT_LogClose(void) { return ok(); }

static void fill_device_info(NET_DEVICEINFO_Ex *info)
{
    const sim_config *c = sim_get_config();
    memset(info, 0, sizeof *info);
    snprintf(info->sSerialNumber, sizeof info->sSerialNumber, "%.47s", c->serial);
    info->nAlarmInPortNum = c->alarm_in;
    info->nAlarmOutPortNum = c->alarm_out;
    info->nDiskNum = c->disks;
    info->nChanNum = c->channels;
}

static LLONG login(const char *ip, int port, const char *user, const char *password, NET_DEVICEINFO_Ex *info, int *error)
{
    int e = 0;
    LLONG h = sim_login(ip, port, user, password, LOGIN_WRONG_PASSWORD, LOGIN_TIMEOUT, &e);
    if (error) *error = e;
    if (!h) {
        sim_set_last_error(e == LOGIN_WRONG_PASSWORD ? NET_LOGIN_ERROR_PASSWORD : NET_LOGIN_ERROR_CONNECT);
        return 0;
    }
    if (info) fill_device_info(info);
    ok();
    return h;
}

LLONG CLIENT_LoginEx2(const char *ip, unsigned short port, const char *user, const char *password, int spec, void *cap,
                      NET_DEVICEINFO_Ex *info, int *error)
{
    (void)spec; (void)cap;
    return login(ip, port, user, password, info, error);
}

LLONG CLIENT_LoginWithHighLevelSecurity(NET_IN_LOGIN_WITH_HIGHLEVEL_SECURITY *in, NET_OUT_LOGIN_WITH_HIGHLEVEL_SECURITY *out)
{
    if (!in || !out) return fail(NET_ILLEGAL_PARAM);
    return login(in->szIP, in->nPort, in->szUserName, in->szPassword, &out->stuDeviceInfo, &out->nError);
}

BOOL CLIENT_Logout(LLONG h)
{
    return sim_logout(h) ? ok() : fail(NET_INVALID_HANDLE);
}

/* Registering devices and device searches: the simulated device never registers; it answers each device
   search at once with its address, port, MAC and model (those of its network and web tables). */
typedef struct {
    char szDetailType[128], szDeviceType[128];
    int nHttpPort, iIPVersion;
    char szIP[128], szMac[128];
    int nPort;
} NET_DEVICE_NET_INFO_EX;
typedef struct {
    unsigned int dwSize;
    void *pUserData;
    char szLocalIp[128];
    void (*cbSearchDevices)(LLONG h, NET_DEVICE_NET_INFO_EX *info, void *user);
} NET_IN_STARTSERACH_DEVICE;

LLONG CLIENT_ListenServer(const char *ip, unsigned short port, int timeout, void *cb, void *user)
{
    (void)port; (void)timeout; (void)cb; (void)user;
    return ip ? new_handle() : fail(NET_ILLEGAL_PARAM);
}
BOOL CLIENT_StopListenServer(LLONG h) { return h ? ok() : fail(NET_INVALID_HANDLE); }
BOOL CLIENT_StartListenEx(LLONG login) { return valid(login); }
BOOL CLIENT_StopListen(LLONG login) { return valid(login); }
LLONG CLIENT_StartSearchDevicesEx(NET_IN_STARTSERACH_DEVICE *in, void *out)
{
    (void)out;
    if (!in || !in->cbSearchDevices) return fail(NET_ILLEGAL_PARAM);
    const sim_config *c = sim_get_config();
    NET_DEVICE_NET_INFO_EX info = { "SIM-NVR", "NVR", 80, 4, "", "02:00:00:00:00:01", c->port };
    snprintf(info.szIP, sizeof info.szIP, "%s", c->address);
    LLONG h = new_handle();
    in->cbSearchDevices(h, &info, in->pUserData);
    return h;
}
BOOL CLIENT_StopSearchDevices(LLONG h) { return h ? ok() : fail(NET_INVALID_HANDLE); }
BOOL CLIENT_SetDeviceSearchParam(void *param) { (void)param; return ok(); }
LLONG CLIENT_RealLoadPictureEx(LLONG login, int ch, unsigned int type, BOOL pic, void *cb, void *user, void *reserved)
{
    (void)ch; (void)type; (void)pic; (void)cb; (void)user; (void)reserved;
    return sim_valid(login) ? new_handle() : fail(NET_INVALID_HANDLE);
}
BOOL CLIENT_StopLoadPic(LLONG h) { return h ? ok() : fail(NET_INVALID_HANDLE); }

/* ---- configuration ---- */

BOOL CLIENT_GetNewDevConfig(LLONG login, const char *cmd, int ch, char *out, unsigned int size, int *error, int wait)
{
    (void)wait;
    if (error) *error = 0;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!out || size == 0) return fail(NET_ILLEGAL_PARAM);
    int n = sim_config_get(login, cmd, ch, out, (int)size - 1);
    if (n < 0 || n >= (int)size) return fail(NET_RETURN_DATA_ERROR);
    out[n] = 0;
    /* A JSON table the device holds is answered inside the reply the client reads; the text of packed bytes as it is. */
    static const char head[] = "{\"result\":true,\"params\":{\"table\":";
    if ((out[0] && strchr("{[\"", out[0])) || strcmp(out, "true") == 0 || strcmp(out, "false") == 0) {
        if (n + sizeof head + 2 > size) return fail(NET_RETURN_DATA_ERROR);
        memmove(out + sizeof head - 1, out, (size_t)n + 1);
        memcpy(out, head, sizeof head - 1);
        strcat(out, "}}");
    }
    return ok();
}

/* Past the JSON object or list that starts at p. */
static const char *json_end(const char *p)
{
    int depth = 0, quoted = 0;
    for (; *p; p++) {
        if (quoted) { if (*p == '\\' && p[1]) p++; else if (*p == '"') quoted = 0; }
        else if (*p == '"') quoted = 1;
        else if (*p == '{' || *p == '[') depth++;
        else if ((*p == '}' || *p == ']') && --depth == 0) return p + 1;
    }
    return p;
}

BOOL CLIENT_SetNewDevConfig(LLONG login, const char *cmd, int ch, const char *in, unsigned int size, int *error, int *restart, int wait)
{
    (void)wait;
    if (error) *error = 0;
    if (restart) *restart = 0;
    if (!in) return fail(NET_ILLEGAL_PARAM);
    int len = (int)strnlen(in, size), held = 32 * 1024;
    /* A table written as its one entry (an object where the device holds a list of them) sets the list's first entry. */
    char *list = in[strspn(in, " \t\r\n")] == '{' ? calloc(1, (size_t)held + len + 2) : NULL;
    int n = list ? sim_config_get(login, cmd, ch, list, held) : -1;
    if (n > 0 && n < held && list[0] == '[') {
        const char *first = list + 1 + strspn(list + 1, " \t\r\n"), *rest = *first == '{' ? json_end(first) : first;
        if (*first == '{' || *first == ']') {
            memmove(list + 1 + len, rest, strlen(rest) + 1);
            memcpy(list + 1, in, (size_t)len);
            in = list;
            len = (int)strlen(list);
        }
    }
    BOOL set = sim_config_set(login, cmd, ch, in, len) ? ok() : fail(NET_INVALID_HANDLE);
    free(list);
    return set;
}

BOOL CLIENT_QueryNewSystemInfo(LLONG login, const char *cmd, int ch, char *out, unsigned int size, int *error, int wait)
{
    return CLIENT_GetNewDevConfig(login, cmd, ch, out, size, error, wait);
}

/* The device keeps a configuration as the text of its packed bytes (base64). */
static const char b64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

BOOL CLIENT_PacketData(const char *cmd, const unsigned char *in, unsigned int size, char *out, unsigned int outsize)
{
    (void)cmd;
    if (!in || !out || (size + 2) / 3 * 4 + 1 > outsize) return fail(NET_ILLEGAL_PARAM);
    unsigned int o = 0;
    for (unsigned int i = 0; i < size; i += 3) {
        unsigned int v = in[i] << 16 | (i + 1 < size ? in[i + 1] << 8 : 0) | (i + 2 < size ? in[i + 2] : 0);
        out[o++] = b64[v >> 18 & 63];
        out[o++] = b64[v >> 12 & 63];
        out[o++] = i + 1 < size ? b64[v >> 6 & 63] : '=';
        out[o++] = i + 2 < size ? b64[v & 63] : '=';
    }
    out[o] = 0;
    return ok();
}

BOOL CLIENT_ParseData(const char *cmd, const char *in, unsigned char *out, unsigned int outsize, void *reserved)
{
    (void)cmd; (void)reserved;
    if (!in || !out) return fail(NET_ILLEGAL_PARAM);
    unsigned int o = 0, bits = 0, v = 0;
    for (const char *p = in; *p && *p != '='; p++) {
        const char *q = strchr(b64, *p);
        if (!q) return fail(NET_RETURN_DATA_ERROR);
        v = v << 6 | (unsigned)(q - b64);
        bits += 6;
        if (bits >= 8) {
            bits -= 8;
            if (o < outsize) out[o] = (unsigned char)(v >> bits);
            o++;
        }
    }
    return o == outsize ? ok() : fail(NET_RETURN_DATA_ERROR);
}

BOOL CLIENT_GetDevConfig(LLONG login, unsigned int cmd, int ch, void *out, unsigned int size, unsigned int *ret, int wait)
{
    (void)wait;
    char key[32];
    snprintf(key, sizeof key, "devcfg:%u", cmd);
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    int n = sim_config_get(login, key, ch, out, (int)size);
    /* DEV_ENCODER_CFG not set: its nChannels are the device's channels. */
    if (n < 0 && cmd == 64 && out && size >= sizeof(int)) n = (int)sizeof(int), *(int *)out = sim_get_config()->channels;
    if (n < 0 || n > (int)size) return fail(NET_RETURN_DATA_ERROR);
    if (ret) *ret = (unsigned)n;
    return ok();
}

/* The disks as the device last held them (state 4); from its start SIMDEVICE_DISKS disks, active, read-write and empty. */
static void disk_state(LLONG login, NET_HARDDISK_STATE *s)
{
    if (sim_config_get(login, "state:4", -1, s, sizeof *s) == (int)sizeof *s) return;
    memset(s, 0, sizeof *s);
    for (int i = 0; i < sim_get_config()->disks && i < 256; i++, s->dwDiskNum++)
        s->stDisks[i] = (NET_DEV_DISKSTATE){ (unsigned char)i, 1, DISK_VOLUME, DISK_VOLUME };
}

BOOL CLIENT_QueryDevState(LLONG login, int type, void *buf, int len, int *ret, int wait)
{
    (void)wait;
    char key[32];
    snprintf(key, sizeof key, "state:%d", type);
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (type == DEVSTATE_DISK) {
        NET_HARDDISK_STATE disks;
        disk_state(login, &disks);
        sim_config_set(login, key, -1, &disks, sizeof disks);
    }
    int n = sim_config_get(login, key, -1, buf, len);
    if (n < 0 || n > len) return fail(NET_RETURN_DATA_ERROR);
    if (ret) *ret = n;
    return ok();
}

BOOL CLIENT_SetDeviceMode(LLONG login, int mode, void *value)
{
    char key[32];
    snprintf(key, sizeof key, "mode:%d", mode);
    return value && sim_config_set(login, key, -1, value, sizeof(int)) ? ok() : fail(sim_valid(login) ? NET_ILLEGAL_PARAM : NET_INVALID_HANDLE);
}

/* Channel names: 32 bytes per channel. */
BOOL CLIENT_QueryChannelName(LLONG login, char *buf, int maxlen, int *count, int wait)
{
    (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    int need = sim_get_config()->channels * 32;
    if (!buf || maxlen < need) return fail(NET_ILLEGAL_PARAM);
    memset(buf, 0, (size_t)maxlen);
    sim_config_get(login, "ChannelName", -1, buf, need);
    if (count) *count = sim_get_config()->channels;
    return ok();
}

BOOL CLIENT_SetupChannelName(LLONG login, const char *buf, int len)
{
    if (!buf || len <= 0) return fail(NET_ILLEGAL_PARAM);
    return sim_config_set(login, "ChannelName", -1, buf, len) ? ok() : fail(NET_INVALID_HANDLE);
}

BOOL CLIENT_QueryDeviceTime(LLONG login, NET_TIME *t, int wait)
{
    (void)wait;
    sim_time st;
    if (!t || !sim_time_get(login, &st)) return fail(NET_INVALID_HANDLE);
    *t = from_seconds(sim_time_to_seconds(&st));
    return ok();
}

BOOL CLIENT_SetupDeviceTime(LLONG login, const NET_TIME *t)
{
    if (!t) return fail(NET_ILLEGAL_PARAM);
    sim_time st = { (int)t->dwYear, (int)t->dwMonth, (int)t->dwDay, (int)t->dwHour, (int)t->dwMinute, (int)t->dwSecond };
    return sim_time_set(login, &st) ? ok() : fail(NET_INVALID_HANDLE);
}

/* ---- control ---- */

BOOL CLIENT_DHPTZControlEx2(LLONG login, int ch, unsigned int cmd, int p1, int p2, int p3, BOOL stop, void *p4)
{
    (void)p4;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    return sim_ptz(login, ch, (int)cmd, p1, p2, p3, stop != 0) ? ok() : fail(NET_ILLEGAL_PARAM);
}

BOOL CLIENT_ControlDevice(LLONG login, int type, void *param, int wait)
{
    (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (type == CTRL_REBOOT) return ok();
    if (type == CTRL_TRIGGER_ALARM_OUT) {
        ALARMCTRL_PARAM *p = param;
        return p && sim_alarm_out_set(login, p->nAlarmNo, p->nAction) ? ok() : fail(NET_ILLEGAL_PARAM);
    }
    if (type == CTRL_DISK) {
        /* A disk control: formatting empties the disk, the others set its type. */
        DISKCTRL_PARAM *p = param;
        NET_HARDDISK_STATE disks;
        disk_state(login, &disks);
        if (!p || p->nIndex < 0 || p->nIndex >= (int)disks.dwDiskNum || p->ctrlType < DISK_FORMAT || p->ctrlType > DISK_READ_ONLY)
            return fail(NET_ILLEGAL_PARAM);
        NET_DEV_DISKSTATE *d = &disks.stDisks[p->nIndex];
        if (p->ctrlType == DISK_FORMAT) d->dwFreeSpace = d->dwVolume;
        else d->dwStatus = (unsigned char)((d->dwStatus & 0x0F) | (p->ctrlType == DISK_READ_ONLY) << 4);
        return sim_config_set(login, "state:4", -1, &disks, sizeof disks) ? ok() : fail(NET_INVALID_HANDLE);
    }
    return fail(NET_UNSUPPORTED);
}

/* ---- recordings ---- */

BOOL CLIENT_QueryRecordFile(LLONG login, int ch, int type, const NET_TIME *start, const NET_TIME *end, const char *card,
                            NET_RECORDFILE_INFO *out, int maxlen, int *count, int wait, BOOL btime)
{
    (void)type; (void)card; (void)wait; (void)btime;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!start || !end || !out || !count) return fail(NET_ILLEGAL_PARAM);
    int max = maxlen / (int)sizeof(NET_RECORDFILE_INFO);
    sim_record *found = calloc((size_t)(max > 0 ? max : 1), sizeof *found);
    int n = sim_record_find(login, ch, -1, to_seconds(start), to_seconds(end), found, max);
    for (int i = 0; i < n; i++) out[i] = record_info(&found[i]);
    free(found);
    *count = n < 0 ? 0 : n;
    return ok();
}

BOOL CLIENT_QueryRecordStatus(LLONG login, int ch, int type, NET_TIME month, const char *card, NET_RECORD_STATUS *status, int wait)
{
    (void)type; (void)card; (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!status) return fail(NET_ILLEGAL_PARAM);
    memset(status, 0, sizeof *status);
    sim_record r;
    for (unsigned d = 1; d <= 31; d++) {
        NET_TIME day = { month.dwYear, month.dwMonth, d, 0, 0, 0 };
        int64_t from = to_seconds(&day);
        if (from_seconds(from).dwMonth != month.dwMonth) break;
        status->flag[d - 1] = sim_record_find(login, ch, -1, from, from + 86400, &r, 1) > 0;
    }
    return ok();
}

BOOL CLIENT_QueryDeviceLog(LLONG login, QUERY_DEVICE_LOG_PARAM *param, void *buf, int len, int *count, int wait)
{
    (void)param; (void)buf; (void)len; (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (count) *count = 0;
    return ok();
}

/* ---- streams: live, playback, download ---- */

/* Starts a stream whose callbacks are those of tmpl; file (if any) gets every byte. */
static LLONG start_stream(LLONG login, int kind, int ch, int64_t position, int64_t total, const char *file, const stream_cb *tmpl)
{
    stream_cb *s = calloc(1, sizeof *s);
    if (tmpl) *s = *tmpl;
    s->login = login;
    s->position = position;
    s->total = total;
    pthread_mutex_lock(&lock);
    long id = file ? sim_stream_start_saving(login, kind, ch, position, total, file, deliver, NULL)
                   : sim_stream_start(login, kind, ch, position, total, deliver, NULL);
    if (id) {
        s->id = id;
        s->next = streams;
        streams = s;
    }
    pthread_mutex_unlock(&lock);
    if (!id) {
        free(s);
        return fail(sim_valid(login) ? NET_ILLEGAL_PARAM : NET_INVALID_HANDLE);
    }
    ok();
    return id;
}

static BOOL stop_stream(LLONG h)
{
    if (!sim_stream_stop(h)) return fail(NET_INVALID_HANDLE);
    drop_cb(h);
    return ok();
}

LLONG CLIENT_RealPlayEx(LLONG login, int ch, void *hwnd, int type)
{
    (void)hwnd; (void)type;
    return start_stream(login, SIM_STREAM_REAL, ch, sim_now() * SIM_BYTES_PER_SECOND, -1, NULL, NULL);
}

BOOL CLIENT_StopRealPlayEx(LLONG h) { return stop_stream(h); }

BOOL CLIENT_SetRealDataCallBackEx2(LLONG h, fRealDataCallBackEx2 cb, void *user, unsigned int flag)
{
    (void)flag;
    pthread_mutex_lock(&lock);
    stream_cb *s = find_cb(h);
    if (s) { s->real = cb; s->real_user = user; }
    pthread_mutex_unlock(&lock);
    return s ? ok() : fail(NET_INVALID_HANDLE);
}

BOOL CLIENT_SaveRealData(LLONG h, const char *file) { return sim_stream_save(h, file) ? ok() : fail(NET_ILLEGAL_PARAM); }
BOOL CLIENT_StopSaveRealData(LLONG h) { return sim_stream_stop_save(h) ? ok() : fail(NET_INVALID_HANDLE); }

/* A picture of a stream is one second of its bytes from where it is now. */
BOOL CLIENT_CapturePictureEx(LLONG h, const char *file, int format)
{
    (void)format;
    int64_t sent = 0;
    if (!sim_stream_progress(h, &sent, NULL)) return fail(NET_INVALID_HANDLE);
    FILE *f = file ? fopen(file, "wb") : NULL;
    if (!f) return fail(NET_ILLEGAL_PARAM);
    unsigned char buf[SIM_BYTES_PER_SECOND];
    sim_stream_bytes(0, sent, buf, sizeof buf);
    fwrite(buf, 1, sizeof buf, f);
    fclose(f);
    return ok();
}

LLONG CLIENT_GetStatiscFlux(LLONG login, LLONG h)
{
    int64_t sent = 0;
    if (!sim_valid(login) || !sim_stream_progress(h, &sent, NULL)) return fail(NET_INVALID_HANDLE);
    return (LLONG)sent;
}

LLONG CLIENT_PlayBackByTimeEx2(LLONG login, int ch, NET_IN_PLAY_BACK_BY_TIME_INFO *in, void *out)
{
    (void)out;
    if (!in) return fail(NET_ILLEGAL_PARAM);
    int64_t from = to_seconds(&in->stStartTime), to = to_seconds(&in->stStopTime);
    if (to <= from) return fail(NET_ILLEGAL_PARAM);
    stream_cb c = { 0 };
    c.data = in->fDownLoadDataCallBack; c.data_user = in->dwDataUser;
    c.pos = in->cbDownLoadPos; c.pos_user = in->dwPosUser;
    c.paced = 1;
    return start_stream(login, SIM_STREAM_PLAYBACK, ch, from * SIM_BYTES_PER_SECOND, (to - from) * SIM_BYTES_PER_SECOND, NULL, &c);
}

BOOL CLIENT_PausePlayBack(LLONG h, BOOL pause) { return sim_stream_pause(h, pause != 0) ? ok() : fail(NET_INVALID_HANDLE); }
BOOL CLIENT_StopPlayBack(LLONG h) { return stop_stream(h); }
BOOL CLIENT_FastPlayBack(LLONG h) { return sim_stream_valid(h) ? ok() : fail(NET_INVALID_HANDLE); }
BOOL CLIENT_SlowPlayBack(LLONG h) { return sim_stream_valid(h) ? ok() : fail(NET_INVALID_HANDLE); }

static LLONG download(LLONG login, int ch, int64_t from, int64_t to, const char *file, fTimeDownLoadPosCallBack time_pos, fDownLoadPosCallBack pos, void *user)
{
    sim_record r;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!file || to <= from || sim_record_find(login, ch, -1, from, to, &r, 1) <= 0) return fail(NET_RETURN_DATA_ERROR);
    if (from < r.start) from = r.start;
    stream_cb c = { 0 };
    c.record = record_info(&r);
    c.time_pos = time_pos; c.time_user = user;
    c.pos = pos; c.pos_user = user;
    return start_stream(login, SIM_STREAM_DOWNLOAD, ch, from * SIM_BYTES_PER_SECOND, (to - from) * SIM_BYTES_PER_SECOND, file, &c);
}

LLONG CLIENT_DownloadByTimeEx(LLONG login, int ch, int type, const NET_TIME *start, const NET_TIME *end, const char *file,
                              fTimeDownLoadPosCallBack cb, void *user, fDataCallBack data, void *data_user, void *reserved)
{
    (void)type; (void)data; (void)data_user; (void)reserved;
    if (!start || !end) return fail(NET_ILLEGAL_PARAM);
    return download(login, ch, to_seconds(start), to_seconds(end), file, cb, NULL, user);
}

LLONG CLIENT_DownloadByRecordFile(LLONG login, const NET_RECORDFILE_INFO *record, const char *file, fDownLoadPosCallBack cb, void *user)
{
    if (!record) return fail(NET_ILLEGAL_PARAM);
    return download(login, (int)record->ch, to_seconds(&record->starttime), to_seconds(&record->endtime), file, NULL, cb, user);
}

BOOL CLIENT_StopDownload(LLONG h) { return stop_stream(h); }

/* ---- media files (pictures of events): the simulated device holds none ---- */

LLONG CLIENT_FindFileEx(LLONG login, int type, void *cond, void *reserved, int wait)
{
    (void)type; (void)cond; (void)reserved; (void)wait;
    return sim_valid(login) ? new_handle() : fail(NET_INVALID_HANDLE);
}
int CLIENT_FindNextFileEx(LLONG h, int count, void *info, int maxlen, void *reserved, int wait)
{
    (void)count; (void)info; (void)maxlen; (void)reserved; (void)wait;
    return h ? 0 : -1;
}
BOOL CLIENT_GetTotalFileCount(LLONG h, int *count, void *reserved, int wait)
{
    (void)reserved; (void)wait;
    if (count) *count = 0;
    return h ? ok() : fail(NET_INVALID_HANDLE);
}
BOOL CLIENT_FindCloseEx(LLONG h) { return h ? ok() : fail(NET_INVALID_HANDLE); }
LLONG CLIENT_DownloadMediaFile(LLONG login, int type, void *info, const char *file, void *cb, void *user, void *reserved)
{
    (void)login; (void)type; (void)info; (void)file; (void)cb; (void)user; (void)reserved;
    return fail(NET_RETURN_DATA_ERROR);
}
BOOL CLIENT_StopDownloadMediaFile(LLONG h) { return stop_stream(h); }

/* ---- face library ---- */

typedef struct {
    unsigned int dwSize;
    char szGroupId[128], szGroupName[128], szGroupRemarks[128];
    int nGroupSize;
    unsigned int nFeatureState[4];
    int nRetChnCount;
    int nChannel[1024], nSimilarity[1024];
    int emFaceDBType;
} NET_FACERECONGNITION_GROUP_INFO;
typedef struct { unsigned int dwSize; char szGroupId[128]; } NET_IN_FIND_GROUP_INFO;
typedef struct { unsigned int dwSize; int nMaxGroupNum; NET_FACERECONGNITION_GROUP_INFO *pGroupInfos; int nRetGroupNum; } NET_OUT_FIND_GROUP_INFO;

/* The device's face groups come from SIMDEVICE_FACE_GROUPS, "name:size" pairs split by commas
   (default "Funcionarios:3,Visitantes:1"); group n (from 1) has the id "n". */
BOOL CLIENT_FindGroupInfo(LLONG login, NET_IN_FIND_GROUP_INFO *in, NET_OUT_FIND_GROUP_INFO *out, int wait)
{
    (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!in || !out || !out->pGroupInfos) return fail(NET_ILLEGAL_PARAM);
    const char *env = getenv("SIMDEVICE_FACE_GROUPS");
    char list[1024];
    snprintf(list, sizeof list, "%s", env ? env : "Funcionarios:3,Visitantes:1");
    out->nRetGroupNum = 0;
    int id = 0;
    for (char *save = NULL, *item = strtok_r(list, ",", &save); item && out->nRetGroupNum < out->nMaxGroupNum; item = strtok_r(NULL, ",", &save)) {
        char groupId[16];
        snprintf(groupId, sizeof groupId, "%d", ++id);
        if (in->szGroupId[0] && strcmp(in->szGroupId, groupId) != 0) continue;
        NET_FACERECONGNITION_GROUP_INFO *g = &out->pGroupInfos[out->nRetGroupNum++];
        memset(g, 0, sizeof *g);
        g->dwSize = sizeof *g;
        char *size = strchr(item, ':');
        if (size) *size++ = 0;
        snprintf(g->szGroupId, sizeof g->szGroupId, "%s", groupId);
        snprintf(g->szGroupName, sizeof g->szGroupName, "%s", item);
        g->nGroupSize = size ? atoi(size) : 0;
    }
    return ok();
}

/* ---- remote cameras of a recorder: the device keeps the camera list it is given ---- */

typedef struct {
    unsigned int dwSize;
    int bEnable;
    char szIp[16], szUser[8], szPwd[8];
    int nPort, nDefinition, emProtocol;
    char szDevName[64];
    int nVideoInputChannels, nAudioInputChannels;
    char szDevClass[32], szDevType[32];
    int nHttpPort, nMaxVideoInputCount, nRetVideoInputCount;
    void *pstuVideoInputs;
    char szMachineAddress[256], szSerialNo[48];
    int nRtspPort;
    char szUserEx[32], szPwdEx[32];
} DH_REMOTE_DEVICE;
typedef struct {
    unsigned int dwSize;
    char szName[128], szDevID[128], szControlID[128];
    int nChannelID, nUniqueChannel, bRemoteDevice;
    DH_REMOTE_DEVICE stuRemoteDevice;
    int emStreamType, emChannelType;
} DH_MATRIX_CAMERA_INFO;
typedef struct { unsigned int dwSize; } DH_IN_MATRIX_CAMERAS;
typedef struct { unsigned int dwSize; DH_MATRIX_CAMERA_INFO *pstuCameras; int nMaxCameraCount, nRetCameraCount; } DH_OUT_MATRIX_CAMERAS;
#define MATRIX_CAMERAS "MatrixCameras"

/* Fills up to nMaxCameraCount of the caller's entries; the video inputs of an entry stay the caller's, none filled. */
BOOL CLIENT_MatrixGetCameras(LLONG login, DH_IN_MATRIX_CAMERAS *in, DH_OUT_MATRIX_CAMERAS *out, int wait)
{
    (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!in || !out || (out->nMaxCameraCount > 0 && !out->pstuCameras)) return fail(NET_ILLEGAL_PARAM);
    int len = sim_config_get(login, MATRIX_CAMERAS, -1, NULL, 0);
    int count = len > 0 ? len / (int)sizeof(DH_MATRIX_CAMERA_INFO) : 0;
    DH_MATRIX_CAMERA_INFO *held = calloc((size_t)(count ? count : 1), sizeof *held);
    sim_config_get(login, MATRIX_CAMERAS, -1, held, count * (int)sizeof *held);
    for (int i = 0; i < count && i < out->nMaxCameraCount; i++) {
        DH_REMOTE_DEVICE mine = out->pstuCameras[i].stuRemoteDevice;
        out->pstuCameras[i] = held[i];
        out->pstuCameras[i].stuRemoteDevice.pstuVideoInputs = mine.pstuVideoInputs;
        out->pstuCameras[i].stuRemoteDevice.nMaxVideoInputCount = mine.nMaxVideoInputCount;
        out->pstuCameras[i].stuRemoteDevice.nRetVideoInputCount = 0;
    }
    out->nRetCameraCount = count;
    free(held);
    return ok();
}

/* Keeps the cameras the caller hands in the list it reads them into: nRetCameraCount of them, at most nMaxCameraCount. */
BOOL CLIENT_MatrixSetCameras(LLONG login, DH_IN_MATRIX_CAMERAS *in, DH_OUT_MATRIX_CAMERAS *cameras, int wait)
{
    (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    int count = cameras ? (cameras->nRetCameraCount < cameras->nMaxCameraCount ? cameras->nRetCameraCount : cameras->nMaxCameraCount) : -1;
    if (!in || count < 0 || (count > 0 && !cameras->pstuCameras)) return fail(NET_ILLEGAL_PARAM);
    return sim_config_set(login, MATRIX_CAMERAS, -1, cameras->pstuCameras, count * (int)sizeof(DH_MATRIX_CAMERA_INFO)) ? ok() : fail(NET_INVALID_HANDLE);
}

/* ---- firmware upgrade: the file sent is kept whole as the device's "Upgrade" config entry ---- */

static long upgrade_id;
static LLONG upgrade_login;
static char upgrade_file[1024];

LLONG CLIENT_StartUpgradeEx(LLONG l, int t, const char *f, void *cb, void *u)
{
    (void)t; (void)cb; (void)u;
    if (!sim_valid(l)) return fail(NET_INVALID_HANDLE);
    if (!f || strlen(f) >= sizeof upgrade_file) return fail(NET_ILLEGAL_PARAM);
    long id = new_handle();
    pthread_mutex_lock(&lock);
    upgrade_id = id;
    upgrade_login = l;
    strcpy(upgrade_file, f);
    pthread_mutex_unlock(&lock);
    ok();
    return id;
}

BOOL CLIENT_SendUpgrade(LLONG h)
{
    if (h == 0 || h != upgrade_id) return fail(NET_INVALID_HANDLE);
    FILE *file = fopen(upgrade_file, "rb");
    if (!file) return fail(NET_ILLEGAL_PARAM);
    fseek(file, 0, SEEK_END);
    long len = ftell(file);
    fseek(file, 0, SEEK_SET);
    unsigned char *data = malloc(len ? len : 1);
    int read = (int)fread(data, 1, len, file) == len;
    fclose(file);
    int stored = read && sim_config_set(upgrade_login, "Upgrade", -1, data, (int)len);
    free(data);
    return stored ? ok() : fail(NET_RETURN_DATA_ERROR);
}

BOOL CLIENT_StopUpgrade(LLONG h)
{
    if (h == 0 || h != upgrade_id) return fail(NET_INVALID_HANDLE);
    upgrade_id = 0;
    return ok();
}

/* ---- device users and groups (CLIENT_QueryUserInfoNew, CLIENT_OperateUserInfoNew) ----
   The device starts with its configured user in the group "admin", both holding every right it has;
   users and groups added, changed and deleted stay for the life of the process. Login still checks
   the configured user and password (sim_login), so a changed password here locks no one out. */

#define NET_LOGIN_ERROR_USER ((int)0x80000065)
#define MAX_RIGHTS 1024
#define MAX_GROUPS 20
#define MAX_USERS 200

typedef struct { unsigned int dwSize, dwID; char name[32]; } OPR_RIGHT_NEW;
typedef struct {
    unsigned int dwSize, dwID, dwRightNum;
    char name[128], memo[32];
    unsigned int rights[MAX_RIGHTS];
} USER_GROUP_INFO_NEW;
typedef struct {
    unsigned int dwSize, dwID, dwGroupID, dwFouctionMask;
    unsigned char byIsAnonymous, byReserve[7];
    unsigned int dwRightNum;
    char name[128], passWord[128], memo[32];
    unsigned int rights[MAX_RIGHTS];
    NET_TIME stuTime;
} USER_INFO_NEW;
typedef struct { unsigned int dwSize; } USER_GROUP_INFO_EX2;
typedef struct {
    unsigned int dwSize;
    OPR_RIGHT_NEW rightList[MAX_RIGHTS];
    USER_GROUP_INFO_NEW groupList[MAX_GROUPS];
    USER_INFO_NEW userList[MAX_USERS];
    USER_GROUP_INFO_EX2 groupListEx[MAX_GROUPS];
} USER_MANAGE_INFO_NEW;
_Static_assert(sizeof(USER_GROUP_INFO_NEW) == 4268 && sizeof(USER_INFO_NEW) == 4436 && sizeof(USER_MANAGE_INFO_NEW) == 1013604,
               "the layouts the adapter marshals");

/* EM_USEROPERATE_TYPE as the adapter numbers it. */
enum { DELETE_GROUP_EX, ADD_USER_EX, MODIFY_USER_EX, MODIFY_USER_PWD_EX, DELETE_USER_EX, ADD_GROUP_EX, MODIFY_GROUP_EX };

static const char *const right_names[] = { "Live", "Playback", "Backup", "Setup", "Device Settings" };
#define RIGHTS ((int)(sizeof right_names / sizeof right_names[0]))
static USER_GROUP_INFO_NEW groups_held[MAX_GROUPS];
static USER_INFO_NEW users_held[MAX_USERS];
static int groups_count, users_count, accounts_ready;

static void accounts_start(void)
{
    if (accounts_ready) return;
    accounts_ready = 1;
    const sim_config *c = sim_get_config();
    USER_GROUP_INFO_NEW *g = &groups_held[groups_count++];
    USER_INFO_NEW *u = &users_held[users_count++];
    g->dwID = u->dwID = u->dwGroupID = 1;
    snprintf(g->name, sizeof g->name, "admin");
    snprintf(u->name, sizeof u->name, "%.127s", c->user);
    snprintf(u->passWord, sizeof u->passWord, "%.127s", c->password);
    for (int i = 0; i < RIGHTS; i++) g->rights[i] = u->rights[i] = (unsigned)i + 1;
    g->dwRightNum = u->dwRightNum = RIGHTS;
    u->stuTime = from_seconds(sim_now());
}

static int group_named(const char *name)
{
    for (int i = 0; i < groups_count; i++)
        if (strncmp(groups_held[i].name, name, sizeof groups_held[i].name) == 0) return i;
    return -1;
}

static int group_id(unsigned int id)
{
    for (int i = 0; i < groups_count; i++)
        if (groups_held[i].dwID == id) return i;
    return -1;
}

static int user_named(const char *name)
{
    for (int i = 0; i < users_count; i++)
        if (strncmp(users_held[i].name, name, sizeof users_held[i].name) == 0) return i;
    return -1;
}

static unsigned int next_id(int group)
{
    unsigned int id = 0;
    int n = group ? groups_count : users_count;
    for (int i = 0; i < n; i++) {
        unsigned int held = group ? groups_held[i].dwID : users_held[i].dwID;
        if (held > id) id = held;
    }
    return id + 1;
}

/* Fields of a group or user as given, the id and (for a user) the password kept. */
static void group_take(USER_GROUP_INFO_NEW *held, const USER_GROUP_INFO_NEW *in)
{
    unsigned int id = held->dwID;
    *held = *in;
    held->dwID = id;
    held->name[sizeof held->name - 1] = held->memo[sizeof held->memo - 1] = 0;
    if (held->dwRightNum > MAX_RIGHTS) held->dwRightNum = MAX_RIGHTS;
}

static void user_take(USER_INFO_NEW *held, const USER_INFO_NEW *in)
{
    unsigned int id = held->dwID;
    char password[sizeof held->passWord];
    memcpy(password, held->passWord, sizeof password);
    *held = *in;
    held->dwID = id;
    memcpy(held->passWord, password, sizeof password);
    held->name[sizeof held->name - 1] = held->memo[sizeof held->memo - 1] = 0;
    if (held->dwRightNum > MAX_RIGHTS) held->dwRightNum = MAX_RIGHTS;
}

static int user_operate(int type, const void *op, const void *sub)
{
    const USER_GROUP_INFO_NEW *group = op, *old_group = sub;
    const USER_INFO_NEW *user = op, *old_user = sub;
    int i, other;
    switch (type) {
    case ADD_GROUP_EX:
        if (!group->name[0] || group_named(group->name) >= 0 || groups_count == MAX_GROUPS) return NET_ILLEGAL_PARAM;
        groups_held[groups_count].dwID = next_id(1);
        group_take(&groups_held[groups_count++], group);
        return NET_NOERROR;
    case MODIFY_GROUP_EX:
        if (!old_group || (i = group_named(old_group->name)) < 0) return NET_ILLEGAL_PARAM;
        other = group_named(group->name);
        if (!group->name[0] || (other >= 0 && other != i)) return NET_ILLEGAL_PARAM;
        group_take(&groups_held[i], group);
        return NET_NOERROR;
    case DELETE_GROUP_EX:
        if ((i = group_named(group->name)) < 0) return NET_ILLEGAL_PARAM;
        for (int u = 0; u < users_count; u++)
            if (users_held[u].dwGroupID == groups_held[i].dwID) return NET_ILLEGAL_PARAM;
        groups_held[i] = groups_held[--groups_count];
        return NET_NOERROR;
    case ADD_USER_EX:
        if (!user->name[0] || !user->passWord[0] || user_named(user->name) >= 0 || group_id(user->dwGroupID) < 0 || users_count == MAX_USERS)
            return NET_ILLEGAL_PARAM;
        i = users_count++;
        users_held[i].dwID = next_id(0);
        snprintf(users_held[i].passWord, sizeof users_held[i].passWord, "%.127s", user->passWord);
        user_take(&users_held[i], user);
        return NET_NOERROR;
    case MODIFY_USER_EX:
        if (!old_user || (i = user_named(old_user->name)) < 0) return NET_LOGIN_ERROR_USER;
        other = user_named(user->name);
        if (!user->name[0] || (other >= 0 && other != i) || group_id(user->dwGroupID) < 0) return NET_ILLEGAL_PARAM;
        user_take(&users_held[i], user);
        return NET_NOERROR;
    case MODIFY_USER_PWD_EX:
        if (!old_user || (i = user_named(old_user->name)) < 0) return NET_LOGIN_ERROR_USER;
        if (strncmp(users_held[i].passWord, old_user->passWord, sizeof old_user->passWord) != 0) return NET_LOGIN_ERROR_PASSWORD;
        if (!user->passWord[0]) return NET_ILLEGAL_PARAM;
        snprintf(users_held[i].passWord, sizeof users_held[i].passWord, "%.127s", user->passWord);
        return NET_NOERROR;
    case DELETE_USER_EX:
        if ((i = user_named(user->name)) < 0) return NET_LOGIN_ERROR_USER;
        users_held[i] = users_held[--users_count];
        return NET_NOERROR;
    }
    return NET_UNSUPPORTED;
}

BOOL CLIENT_OperateUserInfoNew(LLONG login, int type, void *op, void *sub, void *ret, int wait)
{
    (void)ret; (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!op) return fail(NET_ILLEGAL_PARAM);
    pthread_mutex_lock(&lock);
    accounts_start();
    int error = user_operate(type, op, sub);
    pthread_mutex_unlock(&lock);
    return error == NET_NOERROR ? ok() : fail(error);
}

BOOL CLIENT_QueryUserInfoNew(LLONG login, USER_MANAGE_INFO_NEW *info, void *reserved, int wait)
{
    (void)reserved; (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!info) return fail(NET_ILLEGAL_PARAM);
    memset(info->rightList, 0, sizeof info->rightList);
    memset(info->groupList, 0, sizeof info->groupList);
    memset(info->userList, 0, sizeof info->userList);
    for (int i = 0; i < MAX_RIGHTS; i++) info->rightList[i].dwSize = sizeof info->rightList[i];
    for (int i = 0; i < RIGHTS; i++) {
        info->rightList[i].dwID = (unsigned)i + 1;
        snprintf(info->rightList[i].name, sizeof info->rightList[i].name, "%s", right_names[i]);
    }
    pthread_mutex_lock(&lock);
    accounts_start();
    for (int i = 0; i < MAX_GROUPS; i++) {
        if (i < groups_count) info->groupList[i] = groups_held[i];
        info->groupList[i].dwSize = sizeof info->groupList[i];
    }
    for (int i = 0; i < MAX_USERS; i++) {
        if (i < users_count) info->userList[i] = users_held[i];
        info->userList[i].dwSize = sizeof info->userList[i];
    }
    pthread_mutex_unlock(&lock);
    return ok();
}

/* ---- functions the simulated device does not have ---- */

#define UNSUPPORTED(name, params) BOOL name params { return fail(NET_UNSUPPORTED); }
#define UNSUPPORTED_HANDLE(name, params) LLONG name params { return fail(NET_UNSUPPORTED); }
UNSUPPORTED(CLIENT_TransmitInfoForWeb, (LLONG l, void *a, unsigned b, void *c, unsigned d, void *e, int w))
UNSUPPORTED(CLIENT_GetDevCaps, (LLONG l, int t, void *a, void *b, int w))
UNSUPPORTED(CLIENT_ControlDeviceEx, (LLONG l, int t, void *a, void *b, int w))
UNSUPPORTED(CLIENT_CheckCloudUpgrader, (LLONG l, void *a, void *b, int w))
UNSUPPORTED(CLIENT_OperateFaceRecognitionGroup, (LLONG l, void *a, void *b, int w))
UNSUPPORTED(CLIENT_StartFindFaceRecognition, (LLONG l, void *a, void *b, int w))
UNSUPPORTED(CLIENT_StopFindFaceInfo, (LLONG l))
UNSUPPORTED_HANDLE(CLIENT_AttachFaceFindState, (LLONG l, void *a, void *b, int w))
UNSUPPORTED(CLIENT_DetachFaceFindState, (LLONG h))
UNSUPPORTED(CLIENT_DoFindFaceRecognition, (void *a, void *b, int w))
UNSUPPORTED(CLIENT_DownloadRemoteFile, (LLONG l, void *a, void *b, int w))
UNSUPPORTED(CLIENT_SnapPictureEx, (LLONG l, void *a, void *r))
UNSUPPORTED_HANDLE(CLIENT_StartTalkEx, (LLONG l, void *cb, void *u))
UNSUPPORTED(CLIENT_StopTalkEx, (LLONG h))
UNSUPPORTED(CLIENT_RecordStartEx, (LLONG l))
UNSUPPORTED(CLIENT_RecordStopEx, (LLONG l))
int CLIENT_TalkSendData(LLONG h, void *buf, unsigned int len) { (void)h; (void)buf; (void)len; fail(NET_UNSUPPORTED); return -1; }
void CLIENT_AudioDec(void *buf, unsigned int len) { (void)buf; (void)len; }
void CLIENT_SetSnapRevCallBack(void *cb, void *user) { snap_cb = cb; snap_user = user; }

/* ---- dhplay: play ports; there is no screen here, so a port keeps what it is given ---- */

#define PLAY_PORTS 500
typedef struct { int used, open, playing, paused, error; unsigned int volume; int64_t input; float speed; } play_port;
static play_port ports[PLAY_PORTS];
static int play_error;

static play_port *port(int n)
{
    if (n < 0 || n >= PLAY_PORTS || !ports[n].used) { play_error = 1; return NULL; }
    return &ports[n];
}
#define PORT_OK(n) (port(n) != NULL)

BOOL PLAY_GetFreePort(int *n)
{
    pthread_mutex_lock(&lock);
    for (int i = 1; i < PLAY_PORTS; i++)
        if (!ports[i].used) {
            memset(&ports[i], 0, sizeof ports[i]);
            ports[i].used = 1;
            ports[i].speed = 1;
            *n = i;
            pthread_mutex_unlock(&lock);
            return 1;
        }
    pthread_mutex_unlock(&lock);
    play_error = 6;
    return 0;
}
BOOL PLAY_ReleasePort(int n) { play_port *p = port(n); if (p) p->used = 0; return p != NULL; }
BOOL PLAY_SetStreamOpenMode(int n, unsigned int mode) { (void)mode; return PORT_OK(n); }
BOOL PLAY_OpenStream(int n, void *head, unsigned int size, unsigned int pool) { (void)head; (void)size; (void)pool; play_port *p = port(n); if (p) p->open = 1; return p != NULL; }
BOOL PLAY_CloseStream(int n) { play_port *p = port(n); if (p) p->open = 0; return p != NULL; }
BOOL PLAY_CloseFile(int n) { return PLAY_CloseStream(n); }
BOOL PLAY_GetColor(int n, unsigned int r, int *b, int *c, int *s, int *h) { (void)r; (void)b; (void)c; (void)s; (void)h; return PORT_OK(n); }
BOOL PLAY_SetColor(int n, unsigned int r, int b, int c, int s, int h) { (void)r; (void)b; (void)c; (void)s; (void)h; return PORT_OK(n); }
BOOL PLAY_SetDisplayRegion(int n, unsigned int r, void *rect, void *hwnd, BOOL e) { (void)r; (void)rect; (void)hwnd; (void)e; return PORT_OK(n); }
unsigned int PLAY_GetLastError(int n) { return n >= 0 && n < PLAY_PORTS ? (unsigned)ports[n].error : 1; }
unsigned int PLAY_GetLastErrorEx(void) { return (unsigned)play_error; }
BOOL PLAY_GetPictureSize(int n, int *w, int *h) { (void)w; (void)h; if (port(n)) ports[n].error = 16; return 0; }
BOOL PLAY_SetPlayDirection(int n, unsigned int d) { (void)d; return PORT_OK(n); }
BOOL PLAY_OneByOne(int n) { return PORT_OK(n); }
BOOL PLAY_OneByOneBack(int n) { return PORT_OK(n); }
BOOL PLAY_CatchPic(int n, const char *file) { (void)file; if (port(n)) ports[n].error = 16; return 0; }
BOOL PLAY_CatchPicEx(int n, const char *file, int fmt) { (void)fmt; return PLAY_CatchPic(n, file); }
BOOL PLAY_PlaySound(int n) { return PORT_OK(n); }
BOOL PLAY_StopSound(void) { return 1; }
BOOL PLAY_SetVolume(int n, unsigned int v) { play_port *p = port(n); if (p) p->volume = v; return p != NULL; }
unsigned short PLAY_GetVolume(int n) { play_port *p = port(n); return p ? (unsigned short)p->volume : 0; }
BOOL PLAY_SetCacheMode(int n, int mode) { (void)mode; return PORT_OK(n); }
BOOL PLAY_SetEngine(int n, int decode, int render) { (void)decode; (void)render; return PORT_OK(n); }
BOOL PLAY_RenderPrivateData(int n, BOOL on, unsigned int r) { (void)on; (void)r; return PORT_OK(n); }
BOOL PLAY_SetIvsEnable(int n, int type, BOOL on) { (void)type; (void)on; return PORT_OK(n); }
BOOL PLAY_RigisterDrawFunEx(int n, int region, void *cb, int user) { (void)region; (void)cb; (void)user; return PORT_OK(n); }
BOOL PLAY_SetDisplayCallBack(int n, void *cb, int user) { (void)cb; (void)user; return PORT_OK(n); }
BOOL PLAY_SetFileEndCallBack(int n, void *cb, int user) { (void)cb; (void)user; return PORT_OK(n); }
BOOL PLAY_SetFishEyeInfoCallBack(int n, void *cb, int user) { (void)cb; (void)user; return PORT_OK(n); }
/* The simulated device's streams are not fisheye streams. */
BOOL PLAY_StartFisheye(int n) { if (port(n)) ports[n].error = 16; return 0; }
BOOL PLAY_StopFisheye(int n) { if (port(n)) ports[n].error = 16; return 0; }
BOOL PLAY_OptFisheyeParams(int n, int op, void *param) { (void)op; (void)param; if (port(n)) ports[n].error = 16; return 0; }
BOOL PLAY_FisheyeEptzUpdate(int n, void *param, BOOL second) { (void)param; (void)second; if (port(n)) ports[n].error = 16; return 0; }
BOOL PLAY_StopAVIConvert(int n) { return PORT_OK(n); }
BOOL PLAY_SetPrintLogLevel(int level) { (void)level; return 1; }
BOOL PLAY_SetTranslateString(const char *s) { return s != NULL; }

typedef struct { int used; int ports[PLAY_PORTS]; int paused; float speed; int direction; } play_group;
#define PLAY_GROUPS 16
static play_group groups[PLAY_GROUPS];
static play_group *group(void *g)
{
    long i = (long)g;
    return i > 0 && i <= PLAY_GROUPS && groups[i - 1].used ? &groups[i - 1] : NULL;
}
void *PLAY_OpenPlayGroup(void)
{
    for (long i = 0; i < PLAY_GROUPS; i++)
        if (!groups[i].used) { memset(&groups[i], 0, sizeof groups[i]); groups[i].used = 1; return (void *)(i + 1); }
    return NULL;
}
BOOL PLAY_AddToPlayGroup(void *g, long n) { play_group *p = group(g); if (p && PORT_OK((int)n)) p->ports[n] = 1; return p && PORT_OK((int)n); }
BOOL PLAY_DelFromPlayGroup(void *g, long n) { play_group *p = group(g); if (p && n >= 0 && n < PLAY_PORTS) p->ports[n] = 0; return p != NULL; }
BOOL PLAY_PausePlayGroup(void *g, BOOL pause) { play_group *p = group(g); if (p) p->paused = pause != 0; return p != NULL; }
BOOL PLAY_StepPlayGroup(void *g) { return group(g) != NULL; }
BOOL PLAY_SetPlayGroupSpeed(void *g, float speed) { play_group *p = group(g); if (p) p->speed = speed; return p != NULL; }
BOOL PLAY_SetPlayGroupDirection(void *g, int d) { play_group *p = group(g); if (p) p->direction = d; return p != NULL; }
BOOL PLAY_ClosePlayGroup(void *g) { play_group *p = group(g); if (p) p->used = 0; return p != NULL; }

/* ---- StreamConvertor: writes the stream it is given into the file ---- */

#define SC_FILES 64
static FILE *sc_files[SC_FILES];

int SC_OpenFile(int type, const char *file, int len, int *handle)
{
    (void)type; (void)len;
    for (int i = 1; i < SC_FILES; i++)
        if (!sc_files[i]) {
            sc_files[i] = file ? fopen(file, "wb") : NULL;
            if (!sc_files[i]) return -1;
            *handle = i;
            return 0;
        }
    return -1;
}
int SC_InputData(int h, const unsigned char *data, int len)
{
    if (h <= 0 || h >= SC_FILES || !sc_files[h] || len < 0) return -1;
    return fwrite(data, 1, (size_t)len, sc_files[h]) == (size_t)len ? 0 : -1;
}
int SC_EndInput(int h) { return h > 0 && h < SC_FILES && sc_files[h] && fflush(sc_files[h]) == 0 ? 0 : -1; }
int SC_Close(int h)
{
    if (h <= 0 || h >= SC_FILES || !sc_files[h]) return -1;
    fclose(sc_files[h]);
    sc_files[h] = NULL;
    return 0;
}

/* ==== Playback: the frame search of motion and the player's clock ==== */
#include <time.h>
#include <unistd.h>

/* ---- frame search: the motion frames of a record file ----
   For every second of the record file asked that a motion recording (type 2) of its channel covers,
   the device reports one motion frame (wFameType 1) when the mask asks for motion (bit 0). Its motion
   grid is the 22 by 18 blocks of 32 pixels of its 704x576 picture, and what moves is in the top-left
   quarter (rows 0-8, columns 0-10); choosing the region is left to the client. */

#define MOTION_ROWS 18
#define MOTION_COLUMNS 22

typedef struct { unsigned int dwFramTypeMask, dwSize; NET_RECORDFILE_INFO stuRecordInfo; } NET_IN_FIND_FRAMEINFO_PRAM;
typedef struct { LLONG lFindHandle; unsigned int dwSize; } NET_OUT_FIND_FRAMEINFO_PRAM;
typedef struct { unsigned int dwSize; int nFramCount; } NET_IN_FINDNEXT_FRAMEINFO_PRAM;
typedef struct {
    int nChannelId;
    unsigned short wRecType, wFameType;
    void *pFramInfo;
    unsigned int dwSize;
    NET_TIME stuStartTime, stuEndTime;
} NET_FILE_FRAME_INFO;
typedef struct { unsigned int dwSize; int nMotionRow, nMotionCol; unsigned char byRegion[1024]; NET_TIME stuTime; } NET_MOTION_FRAME_INFO;
typedef struct { NET_FILE_FRAME_INFO *pFramInfos; int nRetFramCount, nMaxFramCount; unsigned int dwSize; } NET_OUT_FINDNEXT_FRAMEINFO_PRAM;

#define FRAME_FINDS 32
typedef struct { long id; LLONG login; int channel, motion; int64_t next, end; } frame_find;
static frame_find frame_finds[FRAME_FINDS];

static frame_find *get_frame_find(LLONG h)
{
    for (int i = 0; h && i < FRAME_FINDS; i++)
        if (frame_finds[i].id == h) return &frame_finds[i];
    return NULL;
}

BOOL CLIENT_FindFrameInfo(LLONG login, NET_IN_FIND_FRAMEINFO_PRAM *in, NET_OUT_FIND_FRAMEINFO_PRAM *out, int wait)
{
    (void)wait;
    if (!sim_valid(login)) return fail(NET_INVALID_HANDLE);
    if (!in || !out) return fail(NET_ILLEGAL_PARAM);
    long id = new_handle();
    pthread_mutex_lock(&lock);
    frame_find *f = NULL;
    for (int i = 0; i < FRAME_FINDS && !f; i++)
        if (!frame_finds[i].id) f = &frame_finds[i];
    if (f) *f = (frame_find){ id, login, (int)in->stuRecordInfo.ch, (in->dwFramTypeMask & 1) != 0,
                              to_seconds(&in->stuRecordInfo.starttime), to_seconds(&in->stuRecordInfo.endtime) };
    pthread_mutex_unlock(&lock);
    if (!f) return fail(NET_RETURN_DATA_ERROR);
    out->lFindHandle = id;
    return ok();
}

BOOL CLIENT_FindNextFrameInfo(LLONG h, NET_IN_FINDNEXT_FRAMEINFO_PRAM *in, NET_OUT_FINDNEXT_FRAMEINFO_PRAM *out, int wait)
{
    (void)in; (void)wait;
    pthread_mutex_lock(&lock);
    frame_find *found = get_frame_find(h), f = found ? *found : (frame_find){ 0 };
    pthread_mutex_unlock(&lock);
    if (!found) return fail(NET_INVALID_HANDLE);
    if (!out || !out->pFramInfos) return fail(NET_ILLEGAL_PARAM);
    sim_record motion[64];
    int n = f.motion ? sim_record_find(f.login, f.channel, 2, f.next, f.end, motion, 64) : 0, count = 0;
    for (; f.next < f.end && count < out->nMaxFramCount; f.next++) {
        int moving = 0;
        for (int i = 0; i < n && !moving; i++) moving = motion[i].start <= f.next && f.next < motion[i].end;
        if (!moving) continue;
        NET_FILE_FRAME_INFO *frame = &out->pFramInfos[count++];
        frame->nChannelId = f.channel;
        frame->wRecType = 2;
        frame->wFameType = 1;
        frame->stuStartTime = from_seconds(f.next);
        frame->stuEndTime = from_seconds(f.next + 1);
        NET_MOTION_FRAME_INFO *m = frame->pFramInfo;
        if (!m) continue;
        memset(m->byRegion, 0, sizeof m->byRegion);
        m->dwSize = sizeof *m;
        m->nMotionRow = MOTION_ROWS;
        m->nMotionCol = MOTION_COLUMNS;
        for (int r = 0; r < MOTION_ROWS / 2; r++)
            memset(&m->byRegion[r * 32], 1, MOTION_COLUMNS / 2);
        m->stuTime = frame->stuStartTime;
    }
    out->nRetFramCount = count;
    pthread_mutex_lock(&lock);
    if (get_frame_find(h)) get_frame_find(h)->next = f.next;
    pthread_mutex_unlock(&lock);
    return ok();
}

BOOL CLIENT_FindFrameInfoClose(LLONG h)
{
    pthread_mutex_lock(&lock);
    frame_find *f = get_frame_find(h);
    if (f) f->id = 0;
    pthread_mutex_unlock(&lock);
    return f ? ok() : fail(NET_INVALID_HANDLE);
}

/* A playback is sent at PLAYBACK_PACE times real time: its second n (from 1) leaves n / PLAYBACK_PACE
   seconds after the stream's first call here (on the stream's own thread). */
#define PLAYBACK_PACE 16
static __thread int64_t playback_started;
static int64_t wall_ms(void);

static void pace_playback(int64_t sent)
{
    if (sent <= SIM_BYTES_PER_SECOND) playback_started = wall_ms();
    int64_t wait = playback_started + sent * 1000 / SIM_BYTES_PER_SECOND / PLAYBACK_PACE - wall_ms();
    if (wait > 0) usleep((useconds_t)wait * 1000);
}

/* ---- the player's clock ----
   A port plays SIM_BYTES_PER_SECOND bytes of what it was given per second of video, at its speed,
   while it plays and is not paused, never past what it holds. The bytes of a device stream carry
   their time (their stream position / SIM_BYTES_PER_SECOND, device seconds), so a stream port knows
   the time it plays (PLAY_QueryInfo type 1, a NET_TIME); a file port knows only its played time. */

typedef struct { int64_t played, wall, start; int timed; } play_clock;   /* milliseconds */
static play_clock clocks[PLAY_PORTS];
static pthread_mutex_t clock_lock = PTHREAD_MUTEX_INITIALIZER;

static int64_t wall_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

static int64_t held_ms(const play_port *p) { return p->input * 1000 / SIM_BYTES_PER_SECOND; }

/* Locks the clock of port n, moved to now; NULL (unlocked) when n is no port. */
static play_clock *clock_now(int n, play_port **p)
{
    pthread_mutex_lock(&clock_lock);
    *p = port(n);
    if (!*p) { pthread_mutex_unlock(&clock_lock); return NULL; }
    play_clock *c = &clocks[n];
    int64_t now = wall_ms();
    if ((*p)->playing && !(*p)->paused) c->played += (int64_t)((now - c->wall) * (*p)->speed);
    if (c->played > held_ms(*p)) c->played = held_ms(*p);
    c->wall = now;
    return c;
}

static BOOL clock_done(BOOL result) { pthread_mutex_unlock(&clock_lock); return result; }

BOOL PLAY_InputData(int n, void *buf, unsigned int size)
{
    play_port *p;
    play_clock *c = clock_now(n, &p);
    if (!c) return 0;
    if (!p->open) return clock_done(0);
    if (p->input == 0) *c = (play_clock){ 0, wall_ms(), 0, 0 };
    if (buf == chunk_data && !c->timed) {
        c->start = chunk_position * 1000 / SIM_BYTES_PER_SECOND - held_ms(p);
        c->timed = 1;
    }
    p->input += size;
    return clock_done(1);
}

BOOL PLAY_OpenFile(int n, const char *file)
{
    play_port *p;
    play_clock *c = clock_now(n, &p);
    FILE *f = c && file ? fopen(file, "rb") : NULL;
    if (!f) { play_error = 7; if (p) p->error = 7; return c ? clock_done(0) : 0; }
    fseek(f, 0, SEEK_END);
    p->input = ftell(f);
    fclose(f);
    *c = (play_clock){ 0, wall_ms(), 0, 0 };
    p->open = 1;
    return clock_done(1);
}

BOOL PLAY_Play(int n, void *hwnd) { (void)hwnd; play_port *p; if (!clock_now(n, &p)) return 0; p->playing = 1; return clock_done(1); }
BOOL PLAY_Stop(int n) { play_port *p; if (!clock_now(n, &p)) return 0; p->playing = 0; return clock_done(1); }
BOOL PLAY_Pause(int n, unsigned int pause) { play_port *p; if (!clock_now(n, &p)) return 0; p->paused = pause != 0; return clock_done(1); }
BOOL PLAY_SetPlaySpeed(int n, float speed) { play_port *p; if (!clock_now(n, &p)) return 0; p->speed = speed; return clock_done(1); }

/* Seconds played. */
unsigned int PLAY_GetPlayedTime(int n)
{
    play_port *p;
    play_clock *c = clock_now(n, &p);
    if (!c) return 0;
    unsigned int played = (unsigned)(c->played / 1000);
    clock_done(1);
    return played;
}

/* pos: the fraction of what the port holds. */
BOOL PLAY_SetPlayPos(int n, float pos)
{
    play_port *p;
    play_clock *c = clock_now(n, &p);
    if (!c) return 0;
    if (pos < 0 || pos > 1) return clock_done(0);
    c->played = (int64_t)(pos * held_ms(p));
    return clock_done(1);
}

BOOL PLAY_QueryInfo(int n, int type, void *buf, int len, int *ret)
{
    play_port *p;
    play_clock *c = clock_now(n, &p);
    if (ret) *ret = 0;
    if (!c) return 0;
    if (type != 1 || !c->timed || p->input == 0 || !buf || len < (int)sizeof(NET_TIME)) { p->error = 16; return clock_done(0); }
    NET_TIME t = from_seconds((c->start + c->played) / 1000);
    memcpy(buf, &t, sizeof t);
    if (ret) *ret = sizeof t;
    return clock_done(1);
}
