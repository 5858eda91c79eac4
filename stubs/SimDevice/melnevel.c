/* Stand-in for the Melnevel SDK's NetSdk (H264_DVR_*) and H264Play (H264_PLAY_*) libraries that 001's NetSDKClass and PlaySDKClass bind, over the simulated device. */
#include "simdevice.h"
#include <stdio.h>
#include <string.h>

/* SDK_RET_CODE values of 001's ReturnCodesAndConfigs.cs. */
#define INVALID_HANDLE -10003
#define PASSWORD_NOT_VALID -10025
#define CONNECT_DEVICE_ERROR -10031
#define SDK_NOTFOUND -10050
#define MAX_HANDLES 256
/* SDK_CONFIG_TYPE values of 001's ReturnCodesAndConfigs.cs that the device answers itself. */
#define CONFIG_SYS_TIME 10
#define CONFIG_ALARM_OUT 24
#define MAX_PORTS 501

typedef int (*real_data_cb)(long handle, long type, const unsigned char *buf, long len, long user);
typedef void (*pos_cb)(long handle, long total, long done, long user);
typedef void (*disconnect_cb)(long login, const char *ip, long port, long user);

/* The leading fields of H264_DVR_DEVICEINFO, H264_DVR_FINDINFO and H264_DVR_FILE_DATA in their
   managed sequential layout (char arrays are ANSI, one byte a char). */
typedef struct { int year, month, day, wday, hour, minute, second, isdst; } system_time;
typedef struct { int year, month, day, hour, minute, second; } dvr_time;
typedef struct {
    char software[64], hardware[64], encrypt[64];
    system_time build;
    char serial[64];
    int channels, video_out, alarm_in, alarm_out, talk_in, talk_out, extra, audio_in, combine, digital;
} device_info;
typedef struct { int channel, file_type; dvr_time start, end; char name[32]; void *wnd; int stream_type; } find_info;
typedef struct { int channel, size; char name[108]; system_time begin, end; void *wnd; int stream_type; } file_data;
typedef struct { int channel, stream, mode, com_type; void *wnd; } client_info;

static disconnect_cb on_disconnect;
static real_data_cb data_cbs[MAX_HANDLES];
static long data_users[MAX_HANDLES];

int t2u_sim_remote_port(int local);

static int fail(int code) { sim_set_last_error(code); return 0; }

static void deliver(long stream, const unsigned char *data, int len, void *user)
{
    real_data_cb cb = data_cbs[stream % MAX_HANDLES];
    if (cb && data) cb(stream, 0, data, len, data_users[stream % MAX_HANDLES]);
}

static void to_system_time(int64_t seconds, system_time *out)
{
    sim_time t;
    sim_seconds_to_time(seconds, &t);
    *out = (system_time){ t.year, t.month, t.day, 0, t.hour, t.minute, t.second, 0 };
}

static int64_t dvr_seconds(const dvr_time *d)
{
    sim_time t = { d->year, d->month, d->day, d->hour, d->minute, d->second };
    return sim_time_to_seconds(&t);
}

SIM_EXPORT int H264_DVR_Init(disconnect_cb cb, long user) { on_disconnect = cb; sim_get_config(); return 1; }
SIM_EXPORT int H264_DVR_Cleanup(void) { return 1; }
SIM_EXPORT long H264_DVR_GetLastError(void) { return sim_get_last_error(); }
SIM_EXPORT int H264_DVR_SetConnectTime(long wait, long tries) { return 1; }

SIM_EXPORT long H264_DVR_Login(const char *ip, unsigned short port, const char *user, const char *password,
                               device_info *info, int *error)
{
    int remote = t2u_sim_remote_port(port);
    if (remote != port && ip && strcmp(ip, "127.0.0.1") == 0) /* through a P2P tunnel (t2u.c) */
        ip = sim_get_config()->address;
    long login = sim_login(ip, remote, user, password, PASSWORD_NOT_VALID, CONNECT_DEVICE_ERROR, error);
    sim_set_last_error(*error);
    if (login && info) {
        const sim_config *c = sim_get_config();
        snprintf(info->serial, sizeof info->serial, "%s", c->serial);
        info->channels = c->channels;
        info->alarm_in = c->alarm_in;
        info->alarm_out = c->alarm_out;
    }
    return login;
}

SIM_EXPORT int H264_DVR_Logout(long login) { return sim_logout(login) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_SetDVRMessCallBack(void *cb, long user) { return 1; }
SIM_EXPORT int H264_DVR_SetupAlarmChan(long login) { return sim_valid(login) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_CloseAlarmChan(long login) { return sim_valid(login) || fail(INVALID_HANDLE); }

/* Configs live in the device's store under "netsdk/<command>"; one never set reads as zeros. The
   time config is the device clock, and the alarm-out config's entries ({type, status} each) carry
   the outputs' states. */
SIM_EXPORT int H264_DVR_GetDevConfig(long login, unsigned command, int channel, void *buf, unsigned size,
                                     unsigned *returned, int wait)
{
    char key[32];
    snprintf(key, sizeof key, "netsdk/%u", command);
    if (!sim_valid(login)) return fail(INVALID_HANDLE);
    memset(buf, 0, size);
    int len = sim_config_get(login, key, channel, buf, (int)size);
    *returned = len < 0 ? size : (unsigned)len;
    if (command == CONFIG_SYS_TIME && size >= sizeof(system_time))
        to_system_time(sim_now(), buf);
    for (int i = 0; command == CONFIG_ALARM_OUT && i < sim_get_config()->alarm_out && (i + 1) * 8 <= (int)size; i++)
        ((int *)buf)[i * 2 + 1] = sim_alarm_out_get(i);
    return 1;
}

SIM_EXPORT int H264_DVR_SetDevConfig(long login, unsigned command, int channel, const void *buf, unsigned size, int wait)
{
    char key[32];
    snprintf(key, sizeof key, "netsdk/%u", command);
    for (int i = 0; command == CONFIG_ALARM_OUT && i < sim_get_config()->alarm_out && (i + 1) * 8 <= (int)size; i++)
        sim_alarm_out_set(login, i, ((const int *)buf)[i * 2 + 1]);
    return sim_config_set(login, key, channel, buf, (int)size) || fail(INVALID_HANDLE);
}

/* The register server devices connect to; one listens at a time, under handle 1. The device's own
   active-registration config is kept like any other config, by its command. */
static int listening;

SIM_EXPORT long H264_DVR_StartListenServer(const char *ip, unsigned short port)
{
    if (listening || port < 1024) return fail(CONNECT_DEVICE_ERROR);
    listening = 1;
    return 1;
}

SIM_EXPORT int H264_DVR_StopListenServer(long handle)
{
    if (!listening || handle != 1) return fail(INVALID_HANDLE);
    listening = 0;
    return 1;
}

SIM_EXPORT int H264_DVR_SetSystemDateTime(long login, const system_time *t)
{
    sim_time st = { t->year, t->month, t->day, t->hour, t->minute, t->second };
    return sim_time_set(login, &st) || fail(INVALID_HANDLE);
}

SIM_EXPORT int H264_DVR_PTZControl(long login, int channel, int command, int stop, long speed)
{
    return sim_ptz(login, channel, command, (int)speed, 0, 0, stop) || fail(INVALID_HANDLE);
}

SIM_EXPORT int H264_DVR_PTZControlEx(long login, int channel, int command, long p1, long p2, long p3, int stop)
{
    return sim_ptz(login, channel, command, (int)p1, (int)p2, (int)p3, stop) || fail(INVALID_HANDLE);
}

SIM_EXPORT long H264_DVR_RealPlay(long login, const client_info *info)
{
    long stream = sim_stream_start(login, SIM_STREAM_REAL, info->channel, 0, -1, deliver, NULL);
    return stream ? stream : fail(INVALID_HANDLE);
}

SIM_EXPORT int H264_DVR_SetRealDataCallBack(long stream, real_data_cb cb, long user)
{
    if (!sim_stream_valid(stream)) return fail(INVALID_HANDLE);
    data_users[stream % MAX_HANDLES] = user;
    data_cbs[stream % MAX_HANDLES] = cb;
    return 1;
}

SIM_EXPORT int H264_DVR_DelRealDataCallBack(long stream, real_data_cb cb, long user) { return H264_DVR_SetRealDataCallBack(stream, NULL, 0); }
SIM_EXPORT int H264_DVR_StopRealPlay(long stream, void *wnd) { data_cbs[stream % MAX_HANDLES] = NULL; return sim_stream_stop(stream) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_StartLocalRecord(long stream, const char *path, long type) { return sim_stream_save(stream, path) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_StopLocalRecord(long stream) { return sim_stream_stop_save(stream) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_PauseRealPlay(long stream, int pause) { return sim_stream_pause(stream, pause) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_StopPlayBack(long stream) { return H264_DVR_StopRealPlay(stream, NULL); }

/* Recording kinds: all, alarm, detect and regular map to the device's -1, 1, 2 and 0; manual and
   key recordings the device has none of. */
SIM_EXPORT long H264_DVR_FindFile(long login, const find_info *find, file_data *out, int max, int *count, int wait)
{
    static const int kinds[] = { -1, 1, 2, 0 };
    sim_record records[64];
    *count = 0;
    if (!sim_valid(login)) return fail(INVALID_HANDLE);
    if (find->file_type < 0 || find->file_type > 3) return 1;
    int n = sim_record_find(login, find->channel, kinds[find->file_type], dvr_seconds(&find->start),
                            dvr_seconds(&find->end), records, max < 64 ? max : 64);
    for (int i = 0; i < n; i++) {
        memset(&out[i], 0, sizeof out[i]);
        out[i].channel = records[i].channel;
        out[i].size = (int)(records[i].size / 1024);
        snprintf(out[i].name, sizeof out[i].name, "%s", records[i].name);
        to_system_time(records[i].start, &out[i].begin);
        to_system_time(records[i].end, &out[i].end);
        out[i].stream_type = find->stream_type;
    }
    *count = n;
    return 1;
}

/* Streams the named recording from its begin time to its end. */
SIM_EXPORT long H264_DVR_PlayBackByName(long login, const file_data *file, pos_cb pos, real_data_cb data, long user)
{
    sim_record records[64];
    int n = sim_record_find(login, file->channel, -1, 0, INT64_MAX, records, 64);
    for (int i = 0; i < n; i++) {
        if (strncmp(records[i].name, file->name, sizeof file->name)) continue;
        sim_time t = { file->begin.year, file->begin.month, file->begin.day, file->begin.hour, file->begin.minute, file->begin.second };
        int64_t from = (sim_time_to_seconds(&t) - records[i].start) * SIM_BYTES_PER_SECOND;
        if (from < 0 || from > records[i].size) from = 0;
        long stream = sim_stream_start(login, SIM_STREAM_PLAYBACK, file->channel, from, records[i].size - from, deliver, NULL);
        if (stream) H264_DVR_SetRealDataCallBack(stream, data, user);
        return stream ? stream : fail(INVALID_HANDLE);
    }
    return fail(sim_valid(login) ? SDK_NOTFOUND : INVALID_HANDLE);
}

/* Talk: the device accepts the talk session on the login and ignores the audio. */
SIM_EXPORT int H264_DVR_SetTalkMode(long login, const void *mode) { return sim_valid(login) || fail(INVALID_HANDLE); }
SIM_EXPORT long H264_DVR_StartVoiceCom_MR(long login, void *cb, long user) { return sim_valid(login) ? login : fail(INVALID_HANDLE); }
SIM_EXPORT long H264_DVR_StartLocalVoiceCom(long login) { return sim_valid(login) || fail(INVALID_HANDLE); }
SIM_EXPORT int H264_DVR_VoiceComSendData(long talk, const void *buf, long len) { return 0; }
SIM_EXPORT int H264_DVR_StopVoiceCom(long talk) { return 1; }
SIM_EXPORT int H264_DVR_StopDevTalk(long talk, int channel, int wait) { return 1; }

/* H264Play: play ports that take the stream bytes; the "picture" is 640x360. */
typedef struct { int used, open, playing; int64_t bytes; long color[4]; short volume; } play_port;
static play_port ports[MAX_PORTS];
static int play_error;

static int play_fail(int code) { play_error = code; return 0; }
static play_port *port_of(long port) { return port >= 0 && port < MAX_PORTS && ports[port].used ? &ports[port] : NULL; }
#define PORT(p) play_port *pp = port_of(p); if (!pp) return play_fail(1 /* H264_PLAY_PARA_OVER */)

SIM_EXPORT int H264_PLAY_GetPort(int *port)
{
    for (long p = 0; p < MAX_PORTS - 2; p++)
        if (!ports[p].used) {
            ports[p] = (play_port){ .used = 1, .color = { 0x40, 0x40, 0x40, 0x40 } };
            *port = p;
            return 1;
        }
    return play_fail(8 /* H264_PLAY_CREATE_OBJ_ERROR */);
}

SIM_EXPORT int H264_PLAY_FreePort(long port) { PORT(port); pp->used = 0; return 1; }
SIM_EXPORT int H264_PLAY_GetLastError(long port) { return play_error; }
SIM_EXPORT int H264_PLAY_SetStreamOpenMode(long port, int mode) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_OpenStream(long port, void *head, int size, int pool) { PORT(port); pp->open = 1; return 1; }
SIM_EXPORT int H264_PLAY_CloseStream(long port) { PORT(port); pp->open = 0; return 1; }
SIM_EXPORT int H264_PLAY_OpenFile(long port, const char *name)
{
    PORT(port);
    FILE *f = fopen(name, "rb");
    if (!f) return play_fail(7 /* H264_PLAY_OPEN_FILE_ERROR */);
    fclose(f);
    pp->open = 1;
    return 1;
}
SIM_EXPORT int H264_PLAY_CloseFile(long port) { return H264_PLAY_CloseStream(port); }
SIM_EXPORT int H264_PLAY_InputData(long port, const void *buf, int size) { PORT(port); pp->bytes += size; return pp->open || play_fail(2 /* H264_PLAY_ORDER_ERROR */); }
SIM_EXPORT int H264_PLAY_Play(long port, void *wnd) { PORT(port); pp->playing = 1; return 1; }
SIM_EXPORT int H264_PLAY_Stop(long port) { PORT(port); pp->playing = 0; return 1; }
SIM_EXPORT int H264_PLAY_Pause(long port, int pause) { PORT(port); pp->playing = !pause; return 1; }
SIM_EXPORT int H264_PLAY_GetPlayedTime(long port) { PORT(port); return (int)(pp->bytes / SIM_BYTES_PER_SECOND); }
SIM_EXPORT int H264_PLAY_GetPictureSize(long port, long *width, long *height) { PORT(port); *width = 640; *height = 360; return 1; }
SIM_EXPORT int H264_PLAY_SetColor(long port, int region, long b, long c, long s, long h)
{
    PORT(port);
    pp->color[0] = b; pp->color[1] = c; pp->color[2] = s; pp->color[3] = h;
    return 1;
}
SIM_EXPORT int H264_PLAY_GetColor(long port, int region, long *b, long *c, long *s, long *h)
{
    PORT(port);
    *b = pp->color[0]; *c = pp->color[1]; *s = pp->color[2]; *h = pp->color[3];
    return 1;
}
SIM_EXPORT short H264_PLAY_GetVolume(long port) { play_port *pp = port_of(port); return pp ? pp->volume : 0; }
SIM_EXPORT int H264_PLAY_SetVolume(long port, short volume) { PORT(port); pp->volume = volume; return 1; }
SIM_EXPORT int H264_PLAY_PlaySound(long port) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_StopSound(void) { return 1; }
SIM_EXPORT int H264_PLAY_RigisterDrawFun(long port, void *cb, long user) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_SetDisplayCallBack(long port, void *cb, long user) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_SetDisplayRegion(long port, int region, void *rect, void *wnd, int enable) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_SetFileEndCallBack(long port, void *cb, long user) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_SetPlayFPS(long port, long fps) { PORT(port); return 1; }
SIM_EXPORT int H264_PLAY_SetPlayPos(long port, float pos) { PORT(port); return 1; }

/* A snapshot is a 640x360 24-bit BMP of the stream bytes at the played position. */
enum { BMP_W = 640, BMP_H = 360, BMP_SIZE = 54 + BMP_W * BMP_H * 3 };

static void make_bmp(int channel, int64_t position, unsigned char *bmp)
{
    unsigned char head[54] = { 'B', 'M' };
    int v[] = { BMP_SIZE, 0, 54, 40, BMP_W, BMP_H };
    memcpy(head + 2, v, sizeof v);
    head[26] = 1; head[28] = 24;
    memcpy(bmp, head, 54);
    sim_stream_bytes(channel, position, bmp + 54, BMP_W * BMP_H * 3);
}

static int write_bmp(const char *name, int channel, int64_t position)
{
    static unsigned char bmp[BMP_SIZE];
    make_bmp(channel, position, bmp);
    FILE *f = fopen(name, "wb");
    if (!f) return 0;
    fwrite(bmp, 1, BMP_SIZE, f);
    fclose(f);
    return 1;
}

SIM_EXPORT int H264_PLAY_CatchPic(long port, const char *name, long type)
{
    PORT(port);
    return write_bmp(name, 0, pp->bytes) || play_fail(7 /* H264_PLAY_OPEN_FILE_ERROR */);
}

/* Device-side snapshots: of a real-play stream at its position, or of a channel into a buffer. */
SIM_EXPORT int H264_DVR_CatchPic(long stream, const char *name)
{
    int64_t sent;
    if (!sim_stream_progress(stream, &sent, NULL)) return fail(INVALID_HANDLE);
    return write_bmp(name, 0, sent) || fail(SDK_NOTFOUND);
}

SIM_EXPORT int H264_DVR_CatchPicInBuffer(long login, int channel, unsigned char *buf, int size, int *len)
{
    *len = 0;
    if (!sim_valid(login)) return fail(INVALID_HANDLE);
    if (size < BMP_SIZE) return fail(SDK_NOTFOUND);
    make_bmp(channel, 0, buf);
    *len = BMP_SIZE;
    return 1;
}
