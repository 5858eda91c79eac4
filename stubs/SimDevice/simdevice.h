/* Stand-in for the network video device that the vendors' SDKs (dhnetsdk, dhplay, StreamConvertor, NetSdk, H264Play, libt2u) reach: one simulated device. */
#ifndef SIMDEVICE_H
#define SIMDEVICE_H

#include <stdint.h>

#ifdef __cplusplus
extern "C" {
#endif

#define SIM_EXPORT __attribute__((visibility("default")))

/* The device's configuration, read once from the environment:
   SIMDEVICE_ADDRESS (127.0.0.1), SIMDEVICE_PORT (37777), SIMDEVICE_USER (admin),
   SIMDEVICE_PASSWORD (admin123), SIMDEVICE_SERIAL (SIM0000000001), SIMDEVICE_CHANNELS (4),
   SIMDEVICE_ALARM_IN (4), SIMDEVICE_ALARM_OUT (2), SIMDEVICE_DISKS (1),
   SIMDEVICE_RECORDINGS (3: one-hour recordings per channel in the hours before the device started). */
typedef struct sim_config {
    char address[64];
    int port;
    char user[64];
    char password[64];
    char serial[64];
    int channels;
    int alarm_in;
    int alarm_out;
    int disks;
    int recordings;
} sim_config;

typedef struct sim_time {
    int year, month, day, hour, minute, second;
} sim_time;

typedef struct sim_ptz_cmd {
    int channel;
    int command;
    int param1, param2, param3;
    int stop;
} sim_ptz_cmd;

typedef struct sim_record {
    int channel;
    int type;          /* 0 regular, 1 alarm, 2 motion */
    int64_t start;     /* seconds since 1970, device time */
    int64_t end;
    int64_t size;      /* bytes of the stream between start and end */
    char name[128];
} sim_record;

/* Stream kinds. */
enum { SIM_STREAM_REAL = 0, SIM_STREAM_PLAYBACK = 1, SIM_STREAM_DOWNLOAD = 2 };

/* Bytes of a recording per second of video. */
#define SIM_BYTES_PER_SECOND 4096

typedef void (*sim_data_cb)(long stream, const unsigned char *data, int len, void *user);

SIM_EXPORT const sim_config *sim_get_config(void);

/* Last error of the calling thread, in the calling SDK's own codes. */
SIM_EXPORT void sim_set_last_error(int code);
SIM_EXPORT int sim_get_last_error(void);

/* Login: returns a handle (> 0) or 0 with *error set to bad_address (no device at address:port)
   or bad_password (user or password not the configured ones). */
SIM_EXPORT long sim_login(const char *address, int port, const char *user, const char *password,
                          int bad_password, int bad_address, int *error);
SIM_EXPORT int sim_logout(long handle);
SIM_EXPORT int sim_valid(long handle);
/* Number of logged-in handles. */
SIM_EXPORT int sim_sessions(void);

/* Config store: a value per (key, channel), from the start those of simdevice.tables. set returns 1; get
   returns the value's length (copying at most buflen bytes) or -1 when the device holds none. */
SIM_EXPORT int sim_config_set(long handle, const char *key, int channel, const void *data, int len);
SIM_EXPORT int sim_config_get(long handle, const char *key, int channel, void *buf, int buflen);

/* Device time. */
SIM_EXPORT int sim_time_set(long handle, const sim_time *t);
SIM_EXPORT int sim_time_get(long handle, sim_time *t);
SIM_EXPORT int64_t sim_now(void);
SIM_EXPORT int64_t sim_time_to_seconds(const sim_time *t);
SIM_EXPORT void sim_seconds_to_time(int64_t seconds, sim_time *t);

/* Alarm outputs and inputs. */
SIM_EXPORT int sim_alarm_out_set(long handle, int index, int state);
SIM_EXPORT int sim_alarm_out_get(int index);
SIM_EXPORT int sim_alarm_in_get(int index);

/* PTZ commands received, oldest first. */
SIM_EXPORT int sim_ptz(long handle, int channel, int command, int p1, int p2, int p3, int stop);
SIM_EXPORT int sim_ptz_count(void);
SIM_EXPORT int sim_ptz_get(int index, sim_ptz_cmd *out);

/* Recordings the device holds: those of the configuration and those added while it runs.
   find lists the ones of channel (-1: all) that overlap [from, to] and are of type (-1: all). */
SIM_EXPORT int sim_record_add(long handle, int channel, int type, int64_t start, int64_t end);
SIM_EXPORT int sim_record_find(long handle, int channel, int type, int64_t from, int64_t to,
                               sim_record *out, int max);

/* The device's stream bytes: deterministic for (channel, position). */
SIM_EXPORT void sim_stream_bytes(int channel, int64_t position, unsigned char *buf, int len);

/* Streams: a thread delivers the bytes of channel from position to position + total
   (total < 0: until stopped) through cb, and to the file set by sim_stream_save.
   Returns a stream id (> 0) or 0. */
SIM_EXPORT long sim_stream_start(long handle, int kind, int channel, int64_t position, int64_t total,
                                 sim_data_cb cb, void *user);
/* Like sim_stream_start, writing every byte to path from the first on. */
SIM_EXPORT long sim_stream_start_saving(long handle, int kind, int channel, int64_t position, int64_t total,
                                        const char *path, sim_data_cb cb, void *user);
SIM_EXPORT int sim_stream_save(long stream, const char *path);
SIM_EXPORT int sim_stream_stop_save(long stream);
SIM_EXPORT int sim_stream_pause(long stream, int pause);
SIM_EXPORT int sim_stream_progress(long stream, int64_t *sent, int64_t *total);
SIM_EXPORT int sim_stream_stop(long stream);
SIM_EXPORT int sim_stream_valid(long stream);

#ifdef __cplusplus
}
#endif
#endif
