/* Stand-in for SndUtilDLL.DLL (virtual device, see vdev.h); not the real library. Notifications go
 * to the callback set with SetParam("notify", <decimal address>) as UTF-16 text. */
#include "../SoundDevice/vdev.c"
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <unistd.h>
#include <strings.h>

enum { N_ENERGY = 0x4202, N_WAVEFORM = 0x4204, N_CURPLAYPOS = 0x4206, N_PLAYBEGIN = 0x4212, N_PLAYEND = 0x4214,
       N_RECORDBEGIN = 0x4216, N_RECORDEND = 0x4218, N_SCANBEGIN = 0x421A, N_SCANEND = 0x421C };
typedef void (*notify_fn)(int key, const uint16_t *value, void *user);
typedef void (*data_fn)(const void *buf, unsigned size, void *user);

static vdev dev = { PTHREAD_MUTEX_INITIALIZER, 0, 0, 0, VS_IDLE };
static notify_fn notify_cb; static data_fn data_cb;
static int notify_pos, notify_energy, notify_wave; static long play_vol = 65535, rec_vol = 65535;
static char cur_file[1024]; static long cur_ms;

static void notify(int key, const char *text)
{
    uint16_t w[1024]; int i;
    if (!notify_cb) return;
    for (i = 0; text[i] && i < 1023; i++) w[i] = (unsigned char)text[i];
    w[i] = 0;
    notify_cb(key, w, NULL);
}

static void on_data(void *owner, const void *buf, unsigned size) { if (data_cb) data_cb(buf, size, NULL); }
static void on_end(void *owner, int recording) { notify(recording ? N_RECORDEND : N_PLAYEND, "1"); }

static void *notifier(void *arg)
{
    char text[32];
    while (dev.state != VS_IDLE) {
        usleep(300000);
        if (notify_energy) { snprintf(text, sizeof text, "%d", (int)(dev.energy + 0.5f)); notify(N_ENERGY, text); }
        if (notify_pos && dev.state == VS_PLAYING && cur_ms) {
            snprintf(text, sizeof text, "%.3f", (double)vdev_pos_ms(&dev) / cur_ms); notify(N_CURPLAYPOS, text);
        }
    }
    return NULL;
}

static void start_notifier(void) { pthread_t t; pthread_create(&t, NULL, notifier, NULL); pthread_detach(t); }

static int play(const char *file, long from_ms, long to_ms)
{
    dev.on_end = on_end; dev.on_data = on_data;
    if (vdev_play(&dev, file, from_ms, to_ms)) return 0;
    notify(N_PLAYBEGIN, "1"); start_notifier();
    return 1;
}

static double json_num(const char *json, const char *key)
{
    const char *p = strstr(json, key);
    return p ? atof(p + strlen(key) + 3) : -1;     /* key":"value */
}

int SetParam(const char *key, const char *value)
{
    if (!strcmp(key, "notify")) notify_cb = (notify_fn)(intptr_t)atoll(value);
    else if (!strcmp(key, "datastream")) data_cb = (data_fn)(intptr_t)atoll(value);
    else if (!strcmp(key, "notify_curplaypos")) notify_pos = atoi(value);
    else if (!strcmp(key, "notify_energy")) notify_energy = atoi(value);
    else if (!strcmp(key, "notify_waveform")) notify_wave = atoi(value);
    else if (!strcmp(key, "set_playvol")) play_vol = atol(value);
    else if (!strcmp(key, "set_recvol")) rec_vol = atol(value);
    else if (!strcmp(key, "play_param") && strstr(value, "range_play")) {
        if (!*cur_file) return 0;
        return play(cur_file, (long)(json_num(value, "beginpos") * cur_ms), (long)(json_num(value, "endpos") * cur_ms));
    }
    return 1;
}

/* value: UTF-16 in (the request) and out (the answer); len: UTF-16 characters. 0 is success. */
int GetParam(const char *key, uint16_t *value, int *len)
{
    char req[256], text[32]; int i, n = 0;
    for (i = 0; value[i] && i < 255; i++) req[i] = (char)value[i];
    req[i] = 0;
    if (!strcmp(key, "play_param")) {
        int pause = strstr(req, "pause") != NULL, ok = pause ? dev.state == VS_PLAYING : dev.state == VS_PLAYPAUSED;
        if (ok) { if (pause) vdev_pause(&dev); else vdev_resume(&dev); }
        else for (i = 0; value[i]; i++) if (value[i] == '1') value[i] = '0';
        *len = (int)strlen(req);
        return 0;
    }
    if (!strcmp(key, "get_playvol")) snprintf(text, sizeof text, "%ld", play_vol);
    else if (!strcmp(key, "get_recvol")) snprintf(text, sizeof text, "%ld", rec_vol);
    else return -1;
    for (n = 0; text[n]; n++) value[n] = (unsigned char)text[n];
    *len = n;
    return 0;
}

int Play(const char *file, int *len, void *image)
{
    cur_ms = wav_len_ms(file); *len = (int)(cur_ms / 100);
    snprintf(cur_file, sizeof cur_file, "%s", file);
    return cur_ms < 0 ? 0 : play(file, 0, -1);
}

int SyncPlay(const char *file)
{
    long ms = wav_len_ms(file);
    if (ms < 0) return 0;
    usleep(ms * 1000);
    return 1;
}

/* len: tenths of a second. */
int Record(const char *file, int len, void *datafun)
{
    dev.on_end = on_end; dev.on_data = on_data;
    if (vdev_record(&dev, file, 16000, 16, 1, len * 100L)) return 0;
    notify(N_RECORDBEGIN, "1"); start_notifier();
    return 1;
}

int Stop(void)
{
    int was = dev.state;
    vdev_stop(&dev);
    if (was == VS_RECORDING || was == VS_RECPAUSED) notify(N_RECORDEND, "1");
    else if (was != VS_IDLE) notify(N_PLAYEND, "1");
    return 1;
}

int Scanfile(const char *file, int *len, void *image)
{
    wav_t w; char text[1024]; int n = 0; long i, step;
    if (!wav_load(file, &w)) return 0;
    *len = (int)(w.frames * 10 / w.rate);
    notify(N_SCANBEGIN, "1");
    step = w.frames / 100 + 1;
    for (i = 0; notify_wave && i < w.frames && n < 1000; i += step) n += snprintf(text + n, sizeof text - n, "%s%d", i ? "|" : "", w.pcm[i]);
    if (notify_wave) notify(N_WAVEFORM, text);
    notify(N_SCANEND, "1");
    free(w.pcm);
    return 1;
}

static int rewrite(const char *file, int *len, int how)
{
    wav_t w; long i; double mean = 0; int peak = 1; FILE *f;
    if (!wav_load(file, &w)) return 0;
    *len = (int)(w.frames * 10 / w.rate);
    for (i = 0; i < w.frames; i++) { mean += w.pcm[i]; if (abs(w.pcm[i]) > peak) peak = abs(w.pcm[i]); }
    mean = w.frames ? mean / w.frames : 0;
    for (i = 0; how && i < w.frames; i++) w.pcm[i] = how == 1 ? (short)(w.pcm[i] - mean) : (short)(w.pcm[i] * 29491L / peak);
    if (how && (f = wav_create(file, w.rate, 16, 1))) { fwrite(w.pcm, 2, w.frames, f); wav_close(f, w.frames * 2, w.rate, 16, 1); }
    free(w.pcm);
    return 1;
}

int Audiocheck(const char *file, int *len, void *p) { return rewrite(file, len, 0); }
int Autogain(const char *file, int *len, void *p) { return rewrite(file, len, 1); }
int Gainfile(const char *file, int *len, void *p) { return rewrite(file, len, 2); }

int Convertfile(const char *src, const char *dst)
{
    wav_t w; FILE *f; const char *ext = strrchr(dst, '.');
    if (!ext || strcasecmp(ext, ".wav") || !wav_load(src, &w)) return 0;
    if ((f = wav_create(dst, w.rate, 16, 1))) { fwrite(w.pcm, 2, w.frames, f); wav_close(f, w.frames * 2, w.rate, 16, 1); }
    free(w.pcm);
    return f != NULL;
}

int ConvertShortToPcm(const unsigned char *in, int n_in, unsigned char *out, int n_out)
{
    memcpy(out, in, n_in < n_out ? n_in : n_out);
    return 1;
}
