/* Stand-in for the sound device's GainControl library (virtual device, see vdev.h); not the real
 * one. It takes the recorded 16 kHz 16-bit blocks from PlayRecord, lowers the gain where a block
 * would clip, writes them to the file given to BeginGain, and checks a recording's level. */
#include "../SoundDevice/vdev.c"
#include <stdlib.h>
#include <string.h>
#include <math.h>

typedef int (*vol_fn)(void *buf, unsigned size, unsigned vol, unsigned boost, void *user);
typedef struct { vol_fn fun; void *userdata; } vol_info;
enum { CHECK_OK = 0, CHECK_TOO_LOW = 1, CHECK_CLIPPED = 2 };

static FILE *out; static long out_bytes; static float gain = 1;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;

static int on_sound(void *buf, unsigned size, unsigned vol, unsigned boost, void *user)
{
    short *s = buf; unsigned i, n = size / 2; int peak = 0;
    for (i = 0; i < n; i++) if (abs(s[i]) > peak) peak = abs(s[i]);
    pthread_mutex_lock(&mu);
    if (peak * gain > 30000) gain = 30000.0f / peak;
    for (i = 0; i < n; i++) s[i] = (short)(s[i] * gain);
    if (out) { fwrite(buf, 1, n * 2, out); out_bytes += n * 2; }
    pthread_mutex_unlock(&mu);
    return 0;
}

vol_info GetSoundInCallBackWithVolInfo(void) { vol_info v = { on_sound, NULL }; return v; }
int SetParam(const char *key, const char *value, int len) { return 0; }

int BeginGain(const char *file)
{
    pthread_mutex_lock(&mu);
    out = wav_create(file, 16000, 16, 1); out_bytes = 0; gain = 1;
    pthread_mutex_unlock(&mu);
    return out ? 0 : -1;
}

int EndGain(void)
{
    pthread_mutex_lock(&mu);
    wav_close(out, out_bytes, 16000, 16, 1); out = NULL;
    pthread_mutex_unlock(&mu);
    return 0;
}

/* wav: a whole 16-bit WAV file in memory. volume gets its RMS level in dBFS. */
int iSECheckRec(const unsigned char *wav, int len, float *volume, void *reserved)
{
    const short *s = (const short *)(wav + 44); long n = len > 44 ? (len - 44) / 2 : 0, i, clipped = 0;
    float rms = vdev_rms(s, n) / 100;
    for (i = 0; i < n; i++) if (s[i] >= 32767 || s[i] <= -32768) clipped++;
    *volume = rms > 0 ? 20 * log10f(rms) : -96;
    return *volume < -50 ? CHECK_TOO_LOW : clipped > n / 100 ? CHECK_CLIPPED : CHECK_OK;
}
