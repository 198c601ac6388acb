/* Stand-in for aiet\SimpleAiET.dll, the embedded English evaluation engine: not the real engine.
 * It takes the paper's words, cuts the 16 kHz 16-bit PCM appended to it into 10 ms frames, tells
 * speech start/stop from their energy (Runstep 21/22, 19 while it waits for audio), and when the
 * audio has ended (Runstep 34) spreads the words over the voiced span: a word's score is the voiced
 * share of its slot, its pitch the zero-crossing rate of its voiced frames. Pitch values and word
 * bounds go to the callback (message 0x0102, wParam 0 = value, 1 = tagBoundInfo*), then the
 * evaluation message 0x0104; GetAllScore answers level -1 (all) and each word index. */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>
#include <stdint.h>
#include <pthread.h>

typedef int (*msgproc)(void *user, void *obj, int msg, int wparam, intptr_t lparam);
typedef struct { short sent, word, syll, phone; } level_t;
typedef struct { short oral, correct, fluency, rate, rhythm, pitch, ratedtw; } score_t;
typedef struct { level_t level; short beg, end, dp, word; } bound_t;

#define MAXW 128
#define MSG_PITCH 0x0102
#define MSG_EVA 0x0104
#define MSG_VAD 0x0106
static pthread_mutex_t mu;
static msgproc cb;
static int inited, style, vad_wait, nw, ended, done, speaking, spoken, silent_frames;
static char words[MAXW][64];
static short *pcm; static long n, cap, pos;
static score_t all, word_score[MAXW];

static int voiced(const short *s, long len)
{
    double e = 0; long i;
    for (i = 0; i < len; i++) e += (double)s[i] * s[i];
    return len && sqrt(e / len) > 300;
}

/* Scores pcm against the words, sending pitch and bounds (the template's or the user's). */
static void analyze(const short *s, long len)
{
    long nf = len / 160, i, first = -1, last = -1, v = 0; int w;
    for (i = 0; i < nf; i++) if (voiced(s + i * 160, 160)) { if (first < 0) first = i; last = i; v++; }
    if (first < 0) first = last = 0;
    memset(&all, 0, sizeof all);
    for (w = 0; w < nw; w++) {
        long a = first + (last + 1 - first) * w / nw, z = first + (last + 1 - first) * (w + 1) / nw, wv = 0;
        bound_t b = {{0, (short)w, -1, -1}, (short)a, (short)z, 0, (short)w};
        for (i = a; i < z && i < nf; i++)
            if (voiced(s + i * 160, 160)) {
                int zc = 0, k;
                for (k = 1; k < 160; k++) zc += (s[i * 160 + k - 1] < 0) != (s[i * 160 + k] < 0);
                wv++;
                if (cb) cb(NULL, NULL, MSG_PITCH, 0, zc * 50);
            }
        memset(&word_score[w], 0, sizeof(score_t));
        word_score[w].oral = word_score[w].correct = (short)(v && z > a ? 100 * wv / (z - a) : 0);
        b.dp = word_score[w].oral < 20 ? 2 : word_score[w].oral < 60 ? 1 : 0;
        if (cb) cb(NULL, NULL, MSG_PITCH, 1, (intptr_t)&b);
        all.oral += word_score[w].oral / nw;
    }
    all.correct = all.oral;
    all.fluency = (short)(v ? 100 * v / (last + 1 - first) : 0);
}

int InitEngine(const void *kernel, const char *model, const char *tts, msgproc proc)
{
    pthread_mutexattr_t a;
    (void)kernel; (void)model; (void)tts;
    if (!inited) { pthread_mutexattr_init(&a); pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE); pthread_mutex_init(&mu, &a); }
    inited = 1; cb = proc;
    return 0;
}

int UnInitEngine(void) { inited = 0; cb = NULL; return 0; }

int SetParam(unsigned type, int value)
{
    if (!inited) return (int)0x80000001;
    if (type == 12) vad_wait = value;
    return 0;
}

int GenerateGrammar2(int function, int codeFormat, const char *paper, int len)
{
    char *copy, *t;
    (void)codeFormat;
    if (!inited) return (int)0x80000001;
    style = function; nw = 0;
    copy = strndup(paper, len);
    for (t = strtok(copy, " \t\r\n|,"); t && nw < MAXW; t = strtok(NULL, " \t\r\n|,"))
        if (*t != '[') snprintf(words[nw++], 64, "%s", t);
    free(copy);
    return nw ? 0 : (int)0x80000003;
}

int CalcuTemplateWave(const char *path)
{
    FILE *f = fopen(path ? path : "", "rb"); unsigned char h[8]; short *s = NULL; long len = 0;
    if (!f) return 0x030001;
    fseek(f, 12, SEEK_SET);
    while (fread(h, 1, 8, f) == 8) {
        long sz = h[4] | h[5] << 8 | h[6] << 16 | (long)h[7] << 24;
        if (!memcmp(h, "data", 4)) { s = malloc(sz + 2); len = (long)fread(s, 2, sz / 2, f); break; }
        fseek(f, sz + (sz & 1), SEEK_CUR);
    }
    fclose(f);
    if (!s) return 33;
    analyze(s, len);
    free(s);
    return 32;
}

int StartWithGrm(char withGrm)
{
    (void)withGrm;
    if (!inited) return (int)0x80000001;
    pthread_mutex_lock(&mu);
    n = pos = 0; ended = done = speaking = spoken = silent_frames = 0;
    pthread_mutex_unlock(&mu);
    return 0;
}

int AppendAudio(const short *data, int samples)
{
    if (!inited) return (int)0x80000001;
    pthread_mutex_lock(&mu);
    if (ended) { pthread_mutex_unlock(&mu); return 0; }
    if (n + samples > cap) { cap = (n + samples) * 2; pcm = realloc(pcm, cap * sizeof(short)); }
    memcpy(pcm + n, data, samples * sizeof(short));
    n += samples;
    pthread_mutex_unlock(&mu);
    return 0;
}

int EndAudio(void)
{
    pthread_mutex_lock(&mu);
    ended = 1;
    pthread_mutex_unlock(&mu);
    return 0;
}

/* Decides under the lock; calls back outside it (the callback may stop the recording). */
int Runstep(void)
{
    int ret = 19, vad = 0, finish = 0;
    if (!inited) return (int)0x80000001;
    pthread_mutex_lock(&mu);
    while (ret == 19 && !vad && pos + 160 <= n) {
        int v = voiced(pcm + pos, 160);
        pos += 160;
        silent_frames = v ? 0 : silent_frames + 1;
        if (v && !speaking) { speaking = spoken = 1; ret = 21; }
        else if (speaking && silent_frames >= 30) { speaking = 0; ret = 22; }
        else if (spoken && vad_wait > 0 && silent_frames == vad_wait / 10) vad = 1;
    }
    if (ret == 19 && !vad && ended && !done) { done = finish = 1; ret = 34; }
    pthread_mutex_unlock(&mu);
    if (vad && cb) cb(NULL, NULL, MSG_VAD, 1, 0);
    if (finish) {
        analyze(pcm, n);
        if (cb) cb(NULL, NULL, MSG_EVA, style, 0);
    }
    return ret;
}

int GetAllScore(level_t *level, score_t *score)
{
    if (!done) return (int)0x80000001;
    if (level->word == -1) { *score = all; return 0; }
    if (level->word < 0 || level->word >= nw) return (int)0x80000009;
    *score = word_score[level->word];
    return 0;
}

/* Errors: the words scored below 60. */
int GetErrorCount(unsigned short *count)
{
    int w;
    if (!done) return (int)0x80000001;
    for (*count = 0, w = 0; w < nw; w++) *count += word_score[w].oral < 60;
    return 0;
}

int GetErrorData(short index, level_t *level, short *score)
{
    int w;
    if (!done) return (int)0x80000001;
    for (w = 0; w < nw; w++)
        if (word_score[w].oral < 60 && index-- == 0) { level->word = (short)w; *score = word_score[w].oral; return 0; }
    return (int)0x80000009;
}
