/* Stand-in core of the virtual sound device (see vdev.h): not the real device. Compiled into
 * each of the stand-in libraries PlayRecord, GainControl and SndUtil, which include this file. */
#include "vdev.h"
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <unistd.h>

static double now_s(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

int wav_load(const char *path, wav_t *w)
{
    FILE *f = fopen(path, "rb"); unsigned char h[8]; int ch = 1, bits = 16, ok = 0;
    memset(w, 0, sizeof *w);
    if (!f) return 0;
    if (fread(h, 1, 4, f) != 4 || memcmp(h, "RIFF", 4) || fseek(f, 8, SEEK_CUR)) { fclose(f); return 0; }
    while (fread(h, 1, 8, f) == 8) {
        long n = h[4] | h[5] << 8 | h[6] << 16 | (long)h[7] << 24;
        if (!memcmp(h, "fmt ", 4)) {
            unsigned char fm[16];
            if (fread(fm, 1, 16, f) != 16) break;
            ch = fm[2] | fm[3] << 8; w->rate = fm[4] | fm[5] << 8 | fm[6] << 16 | fm[7] << 24; bits = fm[14] | fm[15] << 8;
            fseek(f, n - 16 + (n & 1), SEEK_CUR);
        } else if (!memcmp(h, "data", 4)) {
            int bps = bits / 8 * ch; unsigned char *raw = malloc(n ? n : 1); long i;
            n = fread(raw, 1, n, f);
            w->frames = bps ? n / bps : 0; w->pcm = malloc((w->frames + 1) * sizeof(short));
            for (i = 0; i < w->frames; i++) {
                unsigned char *p = raw + i * bps;
                w->pcm[i] = bits == 8 ? (short)((p[0] - 128) << 8) : (short)(p[0] | p[1] << 8);
            }
            free(raw); ok = w->rate > 0; break;
        } else fseek(f, n + (n & 1), SEEK_CUR);
    }
    fclose(f);
    return ok;
}

long wav_len_ms(const char *path)
{
    wav_t w; long ms;
    if (!wav_load(path, &w)) return -1;
    ms = (long)(w.frames * 1000LL / w.rate); free(w.pcm);
    return ms;
}

static void put32(unsigned char *p, long v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }

static void wav_header(unsigned char *h, long data, int rate, int bits, int ch)
{
    memcpy(h, "RIFF", 4); put32(h + 4, 36 + data); memcpy(h + 8, "WAVEfmt ", 8); put32(h + 16, 16);
    h[20] = 1; h[21] = 0; h[22] = ch; h[23] = 0; put32(h + 24, rate); put32(h + 28, rate * ch * bits / 8);
    h[32] = ch * bits / 8; h[33] = 0; h[34] = bits; h[35] = 0; memcpy(h + 36, "data", 4); put32(h + 40, data);
}

FILE *wav_create(const char *path, int rate, int bits, int ch)
{
    unsigned char h[44]; FILE *f = path && *path ? fopen(path, "wb") : NULL;
    if (f) { wav_header(h, 0, rate, bits, ch); fwrite(h, 1, 44, f); }
    return f;
}

void wav_close(FILE *f, long data_bytes, int rate, int bits, int ch)
{
    unsigned char h[44];
    if (!f) return;
    wav_header(h, data_bytes, rate, bits, ch); fseek(f, 0, SEEK_SET); fwrite(h, 1, 44, f); fclose(f);
}

float vdev_rms(const short *s, long n)
{
    double sum = 0; long i;
    for (i = 0; i < n; i++) sum += (double)s[i] * s[i];
    return n ? (float)(sqrt(sum / n) / 32768.0 * 100.0) : 0;
}

/* One step of playing: the position follows the real time passed. */
static int play_step(vdev *d, double dt)
{
    long n = (long)(dt * d->src.rate), from = d->pos;
    if (d->pos + n > d->end) n = d->end - d->pos;
    d->pos += n;
    d->energy = vdev_rms(d->src.pcm + from, n);
    return d->pos < d->end;
}

/* One step of recording: the microphone samples of the time passed, in the format asked. */
static unsigned char *record_step(vdev *d, double dt, wav_t *mic, long *size)
{
    long n = (long)(dt * d->rate), i, bytes = n * d->ch * d->bits / 8;
    short *s = malloc(n * sizeof(short) + 1); unsigned char *buf = malloc(bytes + 1), *p = buf;
    for (i = 0; i < n; i++) {
        long k = (long)((d->mic_t + (double)i / d->rate) * (mic->rate ? mic->rate : 1));
        int c;
        s[i] = k < mic->frames ? mic->pcm[k] : 0;
        for (c = 0; c < d->ch; c++)
            if (d->bits == 8) *p++ = (unsigned char)((s[i] >> 8) + 128);
            else { *p++ = s[i] & 0xff; *p++ = (s[i] >> 8) & 0xff; }
    }
    d->mic_t += (double)n / d->rate;
    d->energy = vdev_rms(s, n);
    if (d->out) fwrite(buf, 1, bytes, d->out);
    d->data_bytes += bytes;
    free(s); *size = bytes;
    return buf;
}

static void *run(void *arg)
{
    vdev *d = arg; wav_t mic = {0}; const char *m = getenv("VIRTUAL_MIC_WAV");
    double last = now_s(), carry = 0; int rec = d->state == VS_RECORDING, more = 1;
    if (rec && m && *m) wav_load(m, &mic);
    while (d->running && more) {
        double t, dt; unsigned char *buf = NULL; long size = 0;
        usleep(rec ? 100000 : 20000);
        t = now_s(); dt = t - last + carry; last = t;
        pthread_mutex_lock(&d->mu);
        if (d->state == VS_PLAYING) more = play_step(d, dt);
        else if (d->state == VS_RECORDING) {
            long due = (long)(dt * d->rate);
            carry = dt - (double)due / d->rate;
            buf = record_step(d, (double)due / d->rate, &mic, &size);
            d->rec_ms += (long)((double)due * 1000 / d->rate);
            more = !d->rec_max_ms || d->rec_ms < d->rec_max_ms;
        } else d->energy = 0;
        if (!more) {
            if (rec) { wav_close(d->out, d->data_bytes, d->rate, d->bits, d->ch); d->out = NULL; }
            d->state = VS_IDLE; d->energy = 0;
        }
        pthread_mutex_unlock(&d->mu);
        if (size && d->on_data) d->on_data(d->owner, buf, (unsigned)size);
        free(buf);
        if (!more && d->on_end) d->on_end(d->owner, rec);
    }
    free(mic.pcm);
    return NULL;
}

static void start(vdev *d)
{
    d->running = 1; d->has_th = 1;
    pthread_create(&d->th, NULL, run, d);
}

void vdev_stop(vdev *d)
{
    if (!d->has_th) { d->state = VS_IDLE; return; }
    d->running = 0;
    if (pthread_equal(pthread_self(), d->th)) pthread_detach(d->th); else pthread_join(d->th, NULL);
    d->has_th = 0;
    pthread_mutex_lock(&d->mu);
    if (d->out) { wav_close(d->out, d->data_bytes, d->rate, d->bits, d->ch); d->out = NULL; }
    free(d->src.pcm); d->src.pcm = NULL;
    d->state = VS_IDLE; d->energy = 0;
    pthread_mutex_unlock(&d->mu);
}

int vdev_play(vdev *d, const char *path, long start_ms, long end_ms)
{
    vdev_stop(d);
    if (!wav_load(path, &d->src)) return -1;
    d->pos = start_ms < 0 ? 0 : (long)(start_ms * (long long)d->src.rate / 1000);
    d->end = end_ms < 0 ? d->src.frames : (long)(end_ms * (long long)d->src.rate / 1000);
    if (d->end > d->src.frames) d->end = d->src.frames;
    if (d->pos > d->end) d->pos = d->end;
    d->state = VS_PLAYING;
    start(d);
    return 0;
}

int vdev_record(vdev *d, const char *path, int rate, int bits, int ch, long max_ms)
{
    vdev_stop(d);
    d->rate = rate; d->bits = bits; d->ch = ch; d->data_bytes = 0; d->mic_t = 0; d->rec_ms = 0; d->rec_max_ms = max_ms;
    d->out = wav_create(path, rate, bits, ch);
    if (path && *path && !d->out) return -1;
    d->state = VS_RECORDING;
    start(d);
    return 0;
}

void vdev_pause(vdev *d)
{
    pthread_mutex_lock(&d->mu);
    if (d->state == VS_PLAYING) d->state = VS_PLAYPAUSED;
    else if (d->state == VS_RECORDING) d->state = VS_RECPAUSED;
    pthread_mutex_unlock(&d->mu);
}

void vdev_resume(vdev *d)
{
    pthread_mutex_lock(&d->mu);
    if (d->state == VS_PLAYPAUSED) d->state = VS_PLAYING;
    else if (d->state == VS_RECPAUSED) d->state = VS_RECORDING;
    pthread_mutex_unlock(&d->mu);
}

long vdev_pos_ms(vdev *d)
{
    return d->src.rate ? (long)(d->pos * 1000LL / d->src.rate) : 0;
}
