/* Stand-in for the classroom PC's sound device and its native libraries (PlayRecord, GainControl,
 * SndUtilDLL): a virtual device, not the real one. The microphone is the WAV file named by the
 * environment variable VIRTUAL_MIC_WAV, read in real time (silence when unset or after its end);
 * playing takes the file's real duration; energy is the RMS of the samples (0..100). */
#ifndef VDEV_H
#define VDEV_H
#include <pthread.h>
#include <stdio.h>

/* PlayRecordState values of the managed side. */
enum { VS_IDLE = -1, VS_PLAYING = 0x1, VS_PLAYPAUSED = 0x11, VS_RECORDING = 0x100, VS_RECPAUSED = 0x1100 };

typedef struct { int rate; long frames; short *pcm; } wav_t;          /* mono, 16 bit */
typedef void (*vdev_data_fn)(void *owner, const void *buf, unsigned size);
typedef void (*vdev_end_fn)(void *owner, int recording);

typedef struct {
    pthread_mutex_t mu; pthread_t th; int has_th, running, state;
    wav_t src; long pos, end;                                         /* play, in frames */
    FILE *out; int rate, bits, ch; long data_bytes; double mic_t; long rec_ms, rec_max_ms;
    float energy;
    void *owner; vdev_data_fn on_data; vdev_end_fn on_end;
} vdev;

int wav_load(const char *path, wav_t *w);
long wav_len_ms(const char *path);
FILE *wav_create(const char *path, int rate, int bits, int ch);
void wav_close(FILE *f, long data_bytes, int rate, int bits, int ch);
float vdev_rms(const short *s, long n);

int vdev_play(vdev *d, const char *path, long start_ms, long end_ms);
int vdev_record(vdev *d, const char *path, int rate, int bits, int ch, long max_ms);
void vdev_stop(vdev *d);
void vdev_pause(vdev *d);
void vdev_resume(vdev *d);
long vdev_pos_ms(vdev *d);
#endif
