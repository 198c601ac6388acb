/*
 * Stand-in for msp/msc.dll, the online text-to-speech engine that MSPTTSEngine (041) calls
 * through MSPTTSDllImport. This is a stand-in, not the engine: it "speaks" each syllable as a
 * short tone (16 kHz, mono, 16-bit PCM) and reports sentence timings as the engine's JSON.
 * Only the calls the code makes: QTTSInit/Fini, SessionBegin/End, TextPut, AudioGet, AudioInfo.
 * Text: one syllable per CJK character, per vowel group of a Latin word; tags <...> are skipped;
 * 。！？；.!?; and line ends close a sentence. spd= (x-slow .. x-fast) sets the syllable length.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RATE 16000
#define PI 3.14159265358979
#define CHUNK (RATE / 2) /* samples handed out per QTTSAudioGet */

typedef struct {
    int txtBegin, txtEnd;      /* byte offsets in the text */
    double wavBegin, wavEnd;   /* seconds */
} Span;

typedef struct {
    char id[32];
    int sylMs;
    short *pcm; int nSamples, pos;
    char **infos;              /* sentence JSON, one per sentence */
    int *infoStart;            /* first sample of each sentence */
    int nInfos, nextInfo;
    char info[64];
    char *cur;                 /* info handed out for the last chunk */
} Session;

static Session *sess;
static int sessCount;

int QTTSInit(const char *configs) { return 0; }
int QTTSFini(void) { return 0; }

static void freeSession(void)
{
    int i;
    if (!sess) return;
    for (i = 0; i < sess->nInfos; i++) free(sess->infos[i]);
    free(sess->infos); free(sess->infoStart); free(sess->pcm); free(sess);
    sess = NULL;
}

const char *QTTSSessionBegin(const char *params, int *errorCode)
{
    const char *spd = params ? strstr(params, "spd=") : NULL;
    freeSession();
    sess = calloc(1, sizeof(Session));
    sess->sylMs = 250;
    if (spd) {
        spd += 4;
        if (!strncmp(spd, "x-slow", 6)) sess->sylMs = 400;
        else if (!strncmp(spd, "slow", 4)) sess->sylMs = 320;
        else if (!strncmp(spd, "fast", 4)) sess->sylMs = 200;
        else if (!strncmp(spd, "x-fast", 6)) sess->sylMs = 160;
    }
    snprintf(sess->id, sizeof(sess->id), "stub-session-%d", ++sessCount);
    *errorCode = 0;
    return sess->id; /* owned by the library until QTTSSessionEnd, as the engine's own */
}

static int isLatin(unsigned c) { return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '\''; }
static int isVowel(unsigned c) { return strchr("aeiouyAEIOUY", (int)c) != NULL && c; }
static int isCjk(unsigned c) { return c >= 0x2E80 && !(c >= 0x3000 && c <= 0x303F) && !(c >= 0xFF00 && c <= 0xFFEF); }
static int isEnd(unsigned c) { return c == '.' || c == '!' || c == '?' || c == ';' || c == '\n' || c == 0x3002 || c == 0xFF01 || c == 0xFF1F || c == 0xFF1B; }

static unsigned decode(const unsigned char *s, int *len)
{
    if (s[0] < 0x80) { *len = 1; return s[0]; }
    if ((s[0] & 0xE0) == 0xC0 && s[1]) { *len = 2; return ((s[0] & 0x1F) << 6) | (s[1] & 0x3F); }
    if ((s[0] & 0xF0) == 0xE0 && s[1] && s[2]) { *len = 3; return ((s[0] & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F); }
    if ((s[0] & 0xF8) == 0xF0 && s[1] && s[2] && s[3]) { *len = 4; return ((s[0] & 0x07) << 18) | ((s[1] & 0x3F) << 12) | ((s[2] & 0x3F) << 6) | (s[3] & 0x3F); }
    *len = 1; return '?';
}

/* sine by Bhaskara's approximation, so that the library needs no libm */
static double sine(double x)
{
    double s = 1;
    x -= 2 * PI * (long)(x / (2 * PI));
    if (x > PI) { x -= PI; s = -1; }
    return s * 16 * x * (PI - x) / (5 * PI * PI - 4 * x * (PI - x));
}

static void addSamples(int n, double freq)
{
    int i, fade = RATE / 100;
    sess->pcm = realloc(sess->pcm, sizeof(short) * (sess->nSamples + n));
    for (i = 0; i < n; i++) {
        double env = i < fade ? (double)i / fade : (n - i < fade ? (double)(n - i) / fade : 1.0);
        sess->pcm[sess->nSamples + i] = freq > 0 ? (short)(8000 * env * sine(2 * PI * freq * i / RATE)) : 0;
    }
    sess->nSamples += n;
}

/* JSON-quotes text[b..e) ; quotes and backslashes become \u escapes so no bare quote remains */
static void appendJsonText(char **buf, size_t *cap, size_t *len, const char *text, int b, int e)
{
    int i;
    for (i = b; i < e; i++) {
        char tmp[8]; unsigned char c = (unsigned char)text[i];
        if (c == '"' || c == '\\' || c < 0x20) snprintf(tmp, sizeof(tmp), "\\u%04x", c); else { tmp[0] = c; tmp[1] = 0; }
        if (*len + 8 >= *cap) { *cap = *cap * 2 + 64; *buf = realloc(*buf, *cap); }
        strcpy(*buf + *len, tmp); *len += strlen(tmp);
    }
}

static void appendf(char **buf, size_t *cap, size_t *len, const char *fmt, double a, double b, int c, int d)
{
    char tmp[160];
    snprintf(tmp, sizeof(tmp), fmt, a, b, c, d);
    if (*len + strlen(tmp) + 1 >= *cap) { *cap = *cap * 2 + strlen(tmp) + 64; *buf = realloc(*buf, *cap); }
    strcpy(*buf + *len, tmp); *len += strlen(tmp);
}

static void emitSentence(const char *text, Span sen, Span *ph, int nPh, int firstSample)
{
    size_t cap = 256, len = 0; char *b = malloc(cap); int i;
    b[0] = 0;
    appendf(&b, &cap, &len, "{\"Sentence\":{\"Hz\":\"", 0, 0, 0, 0);
    appendJsonText(&b, &cap, &len, text, sen.txtBegin, sen.txtEnd);
    appendf(&b, &cap, &len, "\",\"WavBegin\":%.3f,\"WavEnd\":%.3f,\"TxtBegin\":\"%d\",\"TxtEnd\":\"%d\",\"Phrase\":[", sen.wavBegin, sen.wavEnd, sen.txtBegin, sen.txtEnd);
    for (i = 0; i < nPh; i++) {
        appendf(&b, &cap, &len, i ? ",{\"Hz\":\"" : "{\"Hz\":\"", 0, 0, 0, 0);
        appendJsonText(&b, &cap, &len, text, ph[i].txtBegin, ph[i].txtEnd);
        appendf(&b, &cap, &len, "\",\"Py\":\"", 0, 0, 0, 0);
        appendJsonText(&b, &cap, &len, text, ph[i].txtBegin, ph[i].txtEnd);
        appendf(&b, &cap, &len, "\",\"WavBegin\":%.3f,\"WavEnd\":%.3f,\"TxtBegin\":\"%d\",\"TxtEnd\":\"%d\"}", ph[i].wavBegin, ph[i].wavEnd, ph[i].txtBegin, ph[i].txtEnd);
    }
    appendf(&b, &cap, &len, "]}}", 0, 0, 0, 0);
    sess->infos = realloc(sess->infos, sizeof(char *) * (sess->nInfos + 1));
    sess->infoStart = realloc(sess->infoStart, sizeof(int) * (sess->nInfos + 1));
    sess->infos[sess->nInfos] = b;
    sess->infoStart[sess->nInfos++] = firstSample;
}

int QTTSTextPut(const char *sessionID, const char *text, int textLen, const char *params)
{
    const unsigned char *s = (const unsigned char *)text;
    int i = 0, n = 1, inTag = 0, nPh = 0, senFirst = -1, sylSamples, first = 0;
    Span sen = {0}, ph[512];
    if (!sess || strcmp(sessionID, sess->id)) return 10108; /* invalid handle */
    sylSamples = RATE * sess->sylMs / 1000;
    while (i <= textLen) {
        unsigned c = i < textLen ? decode(s + i, &n) : 0;
        if (i == textLen) n = 1;
        if (c == '<') inTag = 1;
        if (inTag) { if (c == '>') inTag = 0; i += n; continue; }
        if (isCjk(c) || isLatin(c)) {
            Span p; int j = i, syl = 0, prevVowel = 0, k;
            if (isCjk(c)) { j = i + n; syl = 1; }
            else {
                while (j < textLen && isLatin(s[j])) { if (isVowel(s[j]) && !prevVowel) syl++; prevVowel = isVowel(s[j]); j++; }
                if (syl == 0) syl = 1;
            }
            if (senFirst < 0) { senFirst = i; sen.wavBegin = (double)sess->nSamples / RATE; first = sess->nSamples; }
            p.txtBegin = i; p.txtEnd = j; p.wavBegin = (double)sess->nSamples / RATE;
            for (k = 0; k < syl; k++) addSamples(sylSamples, 180.0 + (c * 37 + k * 53) % 220);
            p.wavEnd = (double)sess->nSamples / RATE;
            if (nPh < 512) ph[nPh++] = p;
            sen.txtEnd = j; sen.wavEnd = p.wavEnd;
            i = j; continue;
        }
        if (senFirst >= 0 && (isEnd(c) || i == textLen)) {
            sen.txtBegin = senFirst;
            if (i < textLen) sen.txtEnd = i + n;
            emitSentence(text, sen, ph, nPh, first);
            senFirst = -1; nPh = 0;
        }
        if (i < textLen && c != ' ') addSamples(RATE / 10, 0); /* pause at punctuation */
        i += n;
    }
    return 0;
}

const void *QTTSAudioGet(const char *sessionID, int *audioLen, int *synthStatus, int *errorCode)
{
    int n;
    *audioLen = 0; *errorCode = 0; *synthStatus = 2;
    if (!sess || strcmp(sessionID, sess->id)) { *errorCode = 10108; return NULL; }
    sess->cur = NULL;
    if (sess->nextInfo < sess->nInfos && sess->infoStart[sess->nextInfo] <= sess->pos + CHUNK)
        sess->cur = sess->infos[sess->nextInfo++];
    n = sess->nSamples - sess->pos; if (n > CHUNK) n = CHUNK;
    *audioLen = n * 2;
    sess->pos += n;
    *synthStatus = sess->pos < sess->nSamples || sess->nextInfo < sess->nInfos ? 1 : 2;
    return sess->pcm + sess->pos - n;
}

const char *QTTSAudioInfo(const char *sessionID)
{
    if (!sess || strcmp(sessionID, sess->id)) return "";
    if (sess->cur) return sess->cur;
    snprintf(sess->info, sizeof(sess->info), "ced=%d", sess->pos * 2);
    return sess->info;
}

int QTTSSessionEnd(const char *sessionID, const char *hints)
{
    if (!sess || strcmp(sessionID, sess->id)) return 10108;
    freeSession();
    return 0;
}
