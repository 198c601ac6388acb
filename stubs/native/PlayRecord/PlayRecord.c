/* Stand-in for the sound device's PlayRecord library (virtual device, see vdev.h); not the real one. */
#include "../SoundDevice/vdev.c"
#include <stdlib.h>
#include <string.h>

typedef int (*sound_in_fn)(void *buf, unsigned size, void *user);
typedef int (*vol_fn)(void *buf, unsigned size, unsigned vol, unsigned boost, void *user);
typedef struct { vol_fn fun; void *userdata; } vol_info;

static vdev dev = { PTHREAD_MUTEX_INITIALIZER, 0, 0, 0, VS_IDLE };
static sound_in_fn sound_in; static void *sound_in_user; static vol_info vol;
static char keys[32][64], vals[32][64]; static int nparams;

static const char *param(const char *key, const char *def)
{
    int i;
    for (i = 0; i < nparams; i++) if (!strcmp(keys[i], key)) return vals[i];
    return def;
}

int SetParam(const char *key, const char *value, int len)
{
    int i;
    for (i = 0; i < nparams && strcmp(keys[i], key); i++) ;
    if (i == 32) return -1;
    if (i == nparams) nparams++;
    snprintf(keys[i], 64, "%s", key); snprintf(vals[i], 64, "%.*s", len, value);
    return 0;
}

static int put(char *value, int *len, const char *text)
{
    if ((int)strlen(text) >= *len) return -1;
    strcpy(value, text); *len = (int)strlen(text);
    return 0;
}

int GetParam(const char *key, char *value, int *len)
{
    const char *v = param(key, !strcmp(key, "m_WaveInMixerDevId") ? "0" : strstr(key, "Volume") ? "65535" : NULL);
    return v ? put(value, len, v) : -1;
}

static void on_data(void *owner, const void *buf, unsigned size)
{
    if (sound_in) sound_in((void *)buf, size, sound_in_user);
    if (vol.fun) vol.fun((void *)buf, size, (unsigned)atoi(param("RecordVolume", "65535")), 1, vol.userdata);
}

static vdev *device(void) { dev.on_data = on_data; return &dev; }

int SetSoundInCallBackInfo(sound_in_fn fun, void *user) { sound_in = fun; sound_in_user = user; return 0; }
int SetSoundInCallBackWithVolInfo(vol_info info) { vol = info; return 0; }
int Play(const char *file) { return vdev_play(device(), file, 0, -1); }

/* kind 0: positions in ms; kind 1: in samples of the file. */
int PlayRange(const char *file, int start, int end, int kind)
{
    wav_t w;
    if (kind == 1) {
        if (!wav_load(file, &w)) return -1;
        start = (int)(start * 1000LL / w.rate); end = end < 0 ? -1 : (int)(end * 1000LL / w.rate); free(w.pcm);
    }
    return vdev_play(device(), file, start, end);
}

int GetStatus(void) { return dev.state; }
int GetPlayPosInMS(void) { return (int)vdev_pos_ms(&dev); }
float GetEnergy(void) { return dev.energy; }
int RecordWithFormat(const char *file, int rate, int bits, int ch) { return vdev_record(device(), file, rate, bits, ch, 0); }
int Record(const char *file) { return RecordWithFormat(file, 16000, 16, 1); }
int StopRecord(void) { vdev_stop(&dev); return 0; }
int StopPlay(void) { vdev_stop(&dev); return 0; }
int PauseRecord(void) { vdev_pause(&dev); return 0; }
int PausePlay(void) { vdev_pause(&dev); return 0; }
int ResumeRecord(void) { vdev_resume(&dev); return 0; }
int ResumePlay(void) { vdev_resume(&dev); return 0; }

int GetAutioParamNew(const char *file, const char *key, char *value, int *len)
{
    wav_t w; char text[32];
    if (!wav_load(file, &w)) return -1;
    if (!strcmp(key, "audio_len_mini_second")) snprintf(text, sizeof text, "%ld", (long)(w.frames * 1000LL / w.rate));
    else if (!strcmp(key, "audio_samples_per_second")) snprintf(text, sizeof text, "%d", w.rate);
    else { free(w.pcm); return -1; }
    free(w.pcm);
    return put(value, len, text);
}

/* The virtual device has no MP3 encoder. */
int ChangeWavToMP3(const char *wav, const char *mp3) { return -1; }
