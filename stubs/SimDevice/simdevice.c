/* Stand-in for the network video device that the vendors' SDKs (dhnetsdk, dhplay, StreamConvertor, NetSdk, H264Play, libt2u) reach: one simulated device. */
#define _GNU_SOURCE
#include "simdevice.h"
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MAX_SESSIONS 64
#define MAX_STREAMS 256
#define MAX_ALARMS 64

static pthread_once_t once = PTHREAD_ONCE_INIT;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static sim_config config;
static __thread int last_error;

static long sessions[MAX_SESSIONS];
static long next_handle = 1000;
static int64_t time_offset;
static int alarm_out[MAX_ALARMS];

typedef struct entry { struct entry *next; char *key; int channel; int len; unsigned char *data; } entry;
static entry *store;

static sim_ptz_cmd *ptz_log;
static int ptz_len, ptz_cap;

static sim_record *records;
static int record_len, record_cap;

typedef struct stream {
    long id, handle;
    int kind, channel;
    int64_t position, total, sent;
    sim_data_cb cb;
    void *user;
    FILE *file;
    volatile int stop, pause;
    pthread_t thread;
    pthread_mutex_t mutex;
} stream;
static stream *streams[MAX_STREAMS];
static long next_stream = 1;

static void env_str(char *dst, size_t size, const char *name, const char *def)
{
    const char *v = getenv(name);
    snprintf(dst, size, "%s", v && *v ? v : def);
}

static int env_int(const char *name, int def)
{
    const char *v = getenv(name);
    return v && *v ? atoi(v) : def;
}

static void add_record(int channel, int type, int64_t start, int64_t end)
{
    if (record_len == record_cap) {
        record_cap = record_cap ? record_cap * 2 : 16;
        records = realloc(records, sizeof(sim_record) * record_cap);
    }
    sim_record *r = &records[record_len++];
    sim_time t;
    sim_seconds_to_time(start, &t);
    r->channel = channel;
    r->type = type;
    r->start = start;
    r->end = end;
    r->size = (end - start) * SIM_BYTES_PER_SECOND;
    snprintf(r->name, sizeof r->name, "/mnt/sd/ch%02d/%04d%02d%02d_%02d%02d%02d.dav",
             channel, t.year, t.month, t.day, t.hour, t.minute, t.second);
}

static void put_entry(const char *key, int channel, const void *data, int len);

/* The tables a device of its kind holds from its start: simdevice.tables beside this library, a line
   "<key> <where> <table>" each, where is a channel number (-1: the device's) or channel or alarm_in for
   one table each of those; $ADDRESS, $PORT and $CHANNEL in a table are the device's. */
static void load_tables(void)
{
    Dl_info so;
    char path[4096], line[16384], text[16384], key[64], where[16];
    if (!dladdr((void *)load_tables, &so) || !so.dli_fname) return;
    snprintf(path, sizeof path, "%s", so.dli_fname);
    char *name = strrchr(path, '/');
    name = name ? name + 1 : path;
    snprintf(name, sizeof path - (size_t)(name - path), "simdevice.tables");
    FILE *f = fopen(path, "r");
    while (f && fgets(line, sizeof line, f)) {
        int at = 0;
        if (line[0] == '#' || sscanf(line, "%63s %15s %n", key, where, &at) < 2) continue;
        line[strcspn(line, "\r\n")] = 0;
        int count = !strcmp(where, "channel") ? config.channels : !strcmp(where, "alarm_in") ? config.alarm_in : -1;
        for (int c = count < 0 ? atoi(where) : 0; count < 0 ? c == atoi(where) : c < count; c++) {
            char number[16], port[16];
            snprintf(number, sizeof number, "%d", c);
            snprintf(port, sizeof port, "%d", config.port);
            const char *names[] = { "$ADDRESS", "$PORT", "$CHANNEL" }, *values[] = { config.address, port, number };
            size_t n = 0;
            for (const char *p = line + at; *p && n < sizeof text - 64; ) {
                int k = 0;
                while (k < 3 && strncmp(p, names[k], strlen(names[k]))) k++;
                if (k < 3) { n += (size_t)snprintf(text + n, sizeof text - n, "%.63s", values[k]); p += strlen(names[k]); }
                else text[n++] = *p++;
            }
            text[n] = 0;
            put_entry(key, c, text, (int)n);
        }
    }
    if (f) fclose(f);
}

static void init(void)
{
    env_str(config.address, sizeof config.address, "SIMDEVICE_ADDRESS", "127.0.0.1");
    config.port = env_int("SIMDEVICE_PORT", 37777);
    env_str(config.user, sizeof config.user, "SIMDEVICE_USER", "admin");
    env_str(config.password, sizeof config.password, "SIMDEVICE_PASSWORD", "admin123");
    env_str(config.serial, sizeof config.serial, "SIMDEVICE_SERIAL", "SIM0000000001");
    config.channels = env_int("SIMDEVICE_CHANNELS", 4);
    config.alarm_in = env_int("SIMDEVICE_ALARM_IN", 4);
    config.alarm_out = env_int("SIMDEVICE_ALARM_OUT", 2);
    config.disks = env_int("SIMDEVICE_DISKS", 1);
    config.recordings = env_int("SIMDEVICE_RECORDINGS", 3);
    int64_t hour = sim_now() / 3600 * 3600;
    for (int c = 0; c < config.channels; c++) {
        /* A device that records on motion too: a five-minute motion recording a day before it started. */
        add_record(c, 2, hour - 86400, hour - 86400 + 300);
        for (int k = config.recordings; k >= 1; k--)
            add_record(c, 0, hour - 3600 * k, hour - 3600 * (k - 1));
    }
    load_tables();
}

const sim_config *sim_get_config(void)
{
    pthread_once(&once, init);
    return &config;
}

void sim_set_last_error(int code) { last_error = code; }
int sim_get_last_error(void) { return last_error; }

static int session_index(long handle)
{
    for (int i = 0; i < MAX_SESSIONS; i++)
        if (handle && sessions[i] == handle)
            return i;
    return -1;
}

long sim_login(const char *address, int port, const char *user, const char *password,
               int bad_password, int bad_address, int *error)
{
    sim_get_config();
    int here = address && (strcmp(address, config.address) == 0 ||
                           (strcmp(address, "localhost") == 0 && strcmp(config.address, "127.0.0.1") == 0));
    if (!here || port != config.port) {
        if (error) *error = bad_address;
        return 0;
    }
    if (!user || !password || strcmp(user, config.user) || strcmp(password, config.password)) {
        if (error) *error = bad_password;
        return 0;
    }
    pthread_mutex_lock(&lock);
    long handle = 0;
    for (int i = 0; i < MAX_SESSIONS; i++)
        if (!sessions[i]) {
            handle = sessions[i] = next_handle++;
            break;
        }
    pthread_mutex_unlock(&lock);
    if (error) *error = 0;
    return handle;
}

int sim_logout(long handle)
{
    pthread_mutex_lock(&lock);
    int i = session_index(handle);
    if (i >= 0) sessions[i] = 0;
    pthread_mutex_unlock(&lock);
    if (i < 0) return 0;
    for (long s = 0; s < MAX_STREAMS; s++) {
        stream *st = streams[s];
        if (st && st->handle == handle) sim_stream_stop(st->id);
    }
    return 1;
}

int sim_valid(long handle)
{
    pthread_mutex_lock(&lock);
    int ok = session_index(handle) >= 0;
    pthread_mutex_unlock(&lock);
    return ok;
}

int sim_sessions(void)
{
    int n = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_SESSIONS; i++)
        n += sessions[i] != 0;
    pthread_mutex_unlock(&lock);
    return n;
}

static entry *find_entry(const char *key, int channel)
{
    for (entry *e = store; e; e = e->next)
        if (e->channel == channel && strcmp(e->key, key) == 0)
            return e;
    return NULL;
}

static void put_entry(const char *key, int channel, const void *data, int len)
{
    entry *e = find_entry(key, channel);
    if (!e) {
        e = calloc(1, sizeof *e);
        e->key = strdup(key);
        e->channel = channel;
        e->next = store;
        store = e;
    }
    free(e->data);
    e->data = malloc(len ? len : 1);
    if (len) memcpy(e->data, data, len);
    e->len = len;
}

int sim_config_set(long handle, const char *key, int channel, const void *data, int len)
{
    if (!sim_valid(handle) || !key || len < 0) return 0;
    pthread_mutex_lock(&lock);
    put_entry(key, channel, data, len);
    pthread_mutex_unlock(&lock);
    return 1;
}

int sim_config_get(long handle, const char *key, int channel, void *buf, int buflen)
{
    if (!sim_valid(handle) || !key) return -1;
    pthread_mutex_lock(&lock);
    entry *e = find_entry(key, channel);
    int len = e ? e->len : -1;
    if (e && buf && buflen > 0) memcpy(buf, e->data, e->len < buflen ? e->len : buflen);
    pthread_mutex_unlock(&lock);
    return len;
}

int64_t sim_time_to_seconds(const sim_time *t)
{
    struct tm tm = {0};
    tm.tm_year = t->year - 1900;
    tm.tm_mon = t->month - 1;
    tm.tm_mday = t->day;
    tm.tm_hour = t->hour;
    tm.tm_min = t->minute;
    tm.tm_sec = t->second;
    return (int64_t)timegm(&tm);
}

void sim_seconds_to_time(int64_t seconds, sim_time *t)
{
    time_t s = (time_t)seconds;
    struct tm tm;
    gmtime_r(&s, &tm);
    t->year = tm.tm_year + 1900;
    t->month = tm.tm_mon + 1;
    t->day = tm.tm_mday;
    t->hour = tm.tm_hour;
    t->minute = tm.tm_min;
    t->second = tm.tm_sec;
}

/* Device time counts like the local wall clock (its fields are local time), offset by what was set. */
int64_t sim_now(void)
{
    time_t now = time(NULL);
    struct tm tm;
    localtime_r(&now, &tm);
    return (int64_t)timegm(&tm) + time_offset;
}

int sim_time_set(long handle, const sim_time *t)
{
    if (!sim_valid(handle) || !t) return 0;
    time_offset += sim_time_to_seconds(t) - sim_now();
    return 1;
}

int sim_time_get(long handle, sim_time *t)
{
    if (!sim_valid(handle) || !t) return 0;
    sim_seconds_to_time(sim_now(), t);
    return 1;
}

int sim_alarm_out_set(long handle, int index, int state)
{
    sim_get_config();
    if (!sim_valid(handle) || index < 0 || index >= config.alarm_out || index >= MAX_ALARMS) return 0;
    alarm_out[index] = state;
    return 1;
}

int sim_alarm_out_get(int index)
{
    return index >= 0 && index < MAX_ALARMS ? alarm_out[index] : -1;
}

int sim_alarm_in_get(int index)
{
    sim_get_config();
    return index >= 0 && index < config.alarm_in ? 0 : -1;
}

int sim_ptz(long handle, int channel, int command, int p1, int p2, int p3, int stop)
{
    sim_get_config();
    if (!sim_valid(handle) || channel < 0 || channel >= config.channels) return 0;
    pthread_mutex_lock(&lock);
    if (ptz_len == ptz_cap) {
        ptz_cap = ptz_cap ? ptz_cap * 2 : 16;
        ptz_log = realloc(ptz_log, sizeof(sim_ptz_cmd) * ptz_cap);
    }
    ptz_log[ptz_len++] = (sim_ptz_cmd){ channel, command, p1, p2, p3, stop };
    pthread_mutex_unlock(&lock);
    return 1;
}

int sim_ptz_count(void) { return ptz_len; }

int sim_ptz_get(int index, sim_ptz_cmd *out)
{
    pthread_mutex_lock(&lock);
    int ok = index >= 0 && index < ptz_len && out;
    if (ok) *out = ptz_log[index];
    pthread_mutex_unlock(&lock);
    return ok;
}

int sim_record_add(long handle, int channel, int type, int64_t start, int64_t end)
{
    sim_get_config();
    if (!sim_valid(handle) || channel < 0 || channel >= config.channels || end <= start) return 0;
    pthread_mutex_lock(&lock);
    add_record(channel, type, start, end);
    pthread_mutex_unlock(&lock);
    return 1;
}

int sim_record_find(long handle, int channel, int type, int64_t from, int64_t to, sim_record *out, int max)
{
    sim_get_config();
    if (!sim_valid(handle)) return -1;
    int n = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < record_len && n < max; i++) {
        sim_record *r = &records[i];
        if ((channel < 0 || r->channel == channel) && (type < 0 || r->type == type) && r->start < to && r->end > from)
            out[n++] = *r;
    }
    pthread_mutex_unlock(&lock);
    return n;
}

void sim_stream_bytes(int channel, int64_t position, unsigned char *buf, int len)
{
    for (int i = 0; i < len; i++) {
        uint64_t p = (uint64_t)(position + i);
        buf[i] = (unsigned char)((p * 31) ^ (p >> 9) ^ (uint64_t)(channel * 67 + 0x5a));
    }
}

static stream *get_stream(long id)
{
    if (id <= 0) return NULL;
    stream *st = streams[id % MAX_STREAMS];
    return st && st->id == id ? st : NULL;
}

static void *stream_run(void *arg)
{
    stream *st = arg;
    unsigned char buf[4096];
    int chunk = st->kind == SIM_STREAM_REAL ? 1024 : (int)sizeof buf;
    useconds_t pace = st->kind == SIM_STREAM_REAL ? 40000 : 1000;
    while (!st->stop && (st->total < 0 || st->sent < st->total)) {
        if (st->pause) { usleep(10000); continue; }
        int len = chunk;
        if (st->total >= 0 && st->total - st->sent < len) len = (int)(st->total - st->sent);
        sim_stream_bytes(st->channel, st->position + st->sent, buf, len);
        pthread_mutex_lock(&st->mutex);
        if (st->file) fwrite(buf, 1, len, st->file);
        st->sent += len;
        pthread_mutex_unlock(&st->mutex);
        if (st->cb) st->cb(st->id, buf, len, st->user);
        usleep(pace);
    }
    if (!st->stop && st->cb) st->cb(st->id, NULL, 0, st->user);
    return NULL;
}

static long stream_start(long handle, int kind, int channel, int64_t position, int64_t total, FILE *file, sim_data_cb cb, void *user)
{
    sim_get_config();
    if (!sim_valid(handle) || channel < 0 || channel >= config.channels) {
        if (file) fclose(file);
        return 0;
    }
    stream *st = calloc(1, sizeof *st);
    st->file = file;
    st->handle = handle;
    st->kind = kind;
    st->channel = channel;
    st->position = position;
    st->total = total;
    st->cb = cb;
    st->user = user;
    pthread_mutex_init(&st->mutex, NULL);
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_STREAMS && !st->id; i++, next_stream++)
        if (!streams[next_stream % MAX_STREAMS]) {
            st->id = next_stream;
            streams[next_stream % MAX_STREAMS] = st;
        }
    pthread_mutex_unlock(&lock);
    if (!st->id || pthread_create(&st->thread, NULL, stream_run, st)) {
        if (st->id) streams[st->id % MAX_STREAMS] = NULL;
        if (st->file) fclose(st->file);
        free(st);
        return 0;
    }
    return st->id;
}

long sim_stream_start(long handle, int kind, int channel, int64_t position, int64_t total, sim_data_cb cb, void *user)
{
    return stream_start(handle, kind, channel, position, total, NULL, cb, user);
}

long sim_stream_start_saving(long handle, int kind, int channel, int64_t position, int64_t total, const char *path,
                             sim_data_cb cb, void *user)
{
    FILE *f = path ? fopen(path, "wb") : NULL;
    return f ? stream_start(handle, kind, channel, position, total, f, cb, user) : 0;
}

int sim_stream_save(long id, const char *path)
{
    stream *st = get_stream(id);
    if (!st || !path) return 0;
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    pthread_mutex_lock(&st->mutex);
    if (st->file) fclose(st->file);
    st->file = f;
    pthread_mutex_unlock(&st->mutex);
    return 1;
}

int sim_stream_stop_save(long id)
{
    stream *st = get_stream(id);
    if (!st) return 0;
    pthread_mutex_lock(&st->mutex);
    int had = st->file != NULL;
    if (st->file) fclose(st->file);
    st->file = NULL;
    pthread_mutex_unlock(&st->mutex);
    return had;
}

int sim_stream_pause(long id, int pause)
{
    stream *st = get_stream(id);
    if (!st) return 0;
    st->pause = pause;
    return 1;
}

int sim_stream_progress(long id, int64_t *sent, int64_t *total)
{
    stream *st = get_stream(id);
    if (!st) return 0;
    if (sent) *sent = st->sent;
    if (total) *total = st->total;
    return 1;
}

int sim_stream_valid(long id) { return get_stream(id) != NULL; }

int sim_stream_stop(long id)
{
    pthread_mutex_lock(&lock);
    stream *st = get_stream(id);
    if (st) streams[id % MAX_STREAMS] = NULL;
    pthread_mutex_unlock(&lock);
    if (!st) return 0;
    st->stop = 1;
    if (pthread_equal(st->thread, pthread_self())) {
        pthread_detach(st->thread);
    } else {
        pthread_join(st->thread, NULL);
    }
    if (st->file) fclose(st->file);
    pthread_mutex_destroy(&st->mutex);
    if (!pthread_equal(st->thread, pthread_self())) free(st);
    return 1;
}
