/* Stand-in for iFlySE.dll, the Chinese reading evaluation engine (loaded by path by EseeDllImporter):
 * not the real engine. It decrypts the paper (DES-CBC, PKCS7, key and IV "MelroFen", as
 * MelroFen.Common.DES encrypts it), cuts the 16 kHz 16-bit PCM it is given into 10 ms frames,
 * spreads the paper's syllables over the voiced span and scores each syllable by the share of
 * voiced frames in its slot. On ISEInputFinish it calls back (state event 2, wParam 5) and then
 * answers the result XML (<xml_result><type><rec_paper><type ...><sentence><word><syll><phone>). */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <math.h>
#include <stdarg.h>

typedef int (*ise_cb)(void *inst, unsigned ev, unsigned wp, unsigned lp, void *user);
typedef struct { char *paper; short *pcm; long n, cap; ise_cb cb; void *user; char *xml; int finished; char cat[32]; } ise_t;
static int inited;

/* ---- DES ---- */
static const unsigned char IP[64] = {58,50,42,34,26,18,10,2,60,52,44,36,28,20,12,4,62,54,46,38,30,22,14,6,64,56,48,40,32,24,16,8,
    57,49,41,33,25,17,9,1,59,51,43,35,27,19,11,3,61,53,45,37,29,21,13,5,63,55,47,39,31,23,15,7};
static const unsigned char FP[64] = {40,8,48,16,56,24,64,32,39,7,47,15,55,23,63,31,38,6,46,14,54,22,62,30,37,5,45,13,53,21,61,29,
    36,4,44,12,52,20,60,28,35,3,43,11,51,19,59,27,34,2,42,10,50,18,58,26,33,1,41,9,49,17,57,25};
static const unsigned char E[48] = {32,1,2,3,4,5,4,5,6,7,8,9,8,9,10,11,12,13,12,13,14,15,16,17,16,17,18,19,20,21,20,21,22,23,24,25,
    24,25,26,27,28,29,28,29,30,31,32,1};
static const unsigned char P[32] = {16,7,20,21,29,12,28,17,1,15,23,26,5,18,31,10,2,8,24,14,32,27,3,9,19,13,30,6,22,11,4,25};
static const unsigned char PC1[56] = {57,49,41,33,25,17,9,1,58,50,42,34,26,18,10,2,59,51,43,35,27,19,11,3,60,52,44,36,
    63,55,47,39,31,23,15,7,62,54,46,38,30,22,14,6,61,53,45,37,29,21,13,5,28,20,12,4};
static const unsigned char PC2[48] = {14,17,11,24,1,5,3,28,15,6,21,10,23,19,12,4,26,8,16,7,27,20,13,2,41,52,31,37,47,55,30,40,
    51,45,33,48,44,49,39,56,34,53,46,42,50,36,29,32};
static const unsigned char SH[16] = {1,1,2,2,2,2,2,2,1,2,2,2,2,2,2,1};
static const unsigned char S[8][64] = {
 {14,4,13,1,2,15,11,8,3,10,6,12,5,9,0,7,0,15,7,4,14,2,13,1,10,6,12,11,9,5,3,8,4,1,14,8,13,6,2,11,15,12,9,7,3,10,5,0,15,12,8,2,4,9,1,7,5,11,3,14,10,0,6,13},
 {15,1,8,14,6,11,3,4,9,7,2,13,12,0,5,10,3,13,4,7,15,2,8,14,12,0,1,10,6,9,11,5,0,14,7,11,10,4,13,1,5,8,12,6,9,3,2,15,13,8,10,1,3,15,4,2,11,6,7,12,0,5,14,9},
 {10,0,9,14,6,3,15,5,1,13,12,7,11,4,2,8,13,7,0,9,3,4,6,10,2,8,5,14,12,11,15,1,13,6,4,9,8,15,3,0,11,1,2,12,5,10,14,7,1,10,13,0,6,9,8,7,4,15,14,3,11,5,2,12},
 {7,13,14,3,0,6,9,10,1,2,8,5,11,12,4,15,13,8,11,5,6,15,0,3,4,7,2,12,1,10,14,9,10,6,9,0,12,11,7,13,15,1,3,14,5,2,8,4,3,15,0,6,10,1,13,8,9,4,5,11,12,7,2,14},
 {2,12,4,1,7,10,11,6,8,5,3,15,13,0,14,9,14,11,2,12,4,7,13,1,5,0,15,10,3,9,8,6,4,2,1,11,10,13,7,8,15,9,12,5,6,3,0,14,11,8,12,7,1,14,2,13,6,15,0,9,10,4,5,3},
 {12,1,10,15,9,2,6,8,0,13,3,4,14,7,5,11,10,15,4,2,7,12,9,5,6,1,13,14,0,11,3,8,9,14,15,5,2,8,12,3,7,0,4,10,1,13,11,6,4,3,2,12,9,5,15,10,11,14,1,7,6,0,8,13},
 {4,11,2,14,15,0,8,13,3,12,9,7,5,10,6,1,13,0,11,7,4,9,1,10,14,3,5,12,2,15,8,6,1,4,11,13,12,3,7,14,10,15,6,8,0,5,9,2,6,11,13,8,1,4,10,7,9,5,0,15,14,2,3,12},
 {13,2,8,4,6,15,11,1,10,9,3,14,5,0,12,7,1,15,13,8,10,3,7,4,12,5,6,11,0,14,9,2,7,11,4,1,9,12,14,2,0,6,10,13,15,3,5,8,2,1,14,7,4,10,8,13,15,12,9,0,3,5,6,11}};

typedef unsigned long long u64;
static u64 perm(u64 in, const unsigned char *t, int n, int inbits)
{
    u64 o = 0; int i;
    for (i = 0; i < n; i++) o = o << 1 | (in >> (inbits - t[i]) & 1);
    return o;
}

static u64 des_block(u64 b, const u64 *k, int dec)
{
    u64 x = perm(b, IP, 64, 64); unsigned l = x >> 32, r = (unsigned)x, t; int i, j;
    for (i = 0; i < 16; i++) {
        u64 e = perm(r, E, 48, 32) ^ k[dec ? 15 - i : i]; unsigned s = 0;
        for (j = 0; j < 8; j++) {
            int six = e >> (42 - 6 * j) & 63;
            s = s << 4 | S[j][(six & 32) | (six & 1) << 4 | (six >> 1 & 15)];
        }
        t = r; r = l ^ (unsigned)perm(s, P, 32, 32); l = t;
    }
    return perm((u64)r << 32 | l, FP, 64, 64);
}

static u64 get64(const unsigned char *p) { u64 v = 0; int i; for (i = 0; i < 8; i++) v = v << 8 | p[i]; return v; }

/* Decrypts in place; returns the plain length, or -1. */
static int des_cbc_decrypt(unsigned char *buf, int len, const char *key8)
{
    u64 k[16], cd = perm(get64((const unsigned char *)key8), PC1, 56, 64), iv = get64((const unsigned char *)key8);
    unsigned c = cd >> 28, d = cd & 0xFFFFFFF; int i, j, pad;
    for (i = 0; i < 16; i++) {
        c = ((c << SH[i]) | (c >> (28 - SH[i]))) & 0xFFFFFFF; d = ((d << SH[i]) | (d >> (28 - SH[i]))) & 0xFFFFFFF;
        k[i] = perm((u64)c << 28 | d, PC2, 48, 56);
    }
    if (len <= 0 || len % 8) return -1;
    for (i = 0; i < len; i += 8) {
        u64 cb = get64(buf + i), p = des_block(cb, k, 1) ^ iv;
        for (j = 0; j < 8; j++) buf[i + j] = p >> (56 - 8 * j);
        iv = cb;
    }
    pad = buf[len - 1];
    return pad >= 1 && pad <= 8 ? len - pad : -1;
}

/* ---- engine ---- */
int ISEInitialize(void *p) { (void)p; if (inited) return 24; inited = 1; return 0; }
int ISEUninitialize(void) { inited = 0; return 0; }

int ISECreateInstance(void **inst, void *a, void *b)
{
    (void)a; (void)b;
    if (!inited) return 17;
    *inst = calloc(1, sizeof(ise_t));
    strcpy(((ise_t *)*inst)->cat, "read_sentence");
    return 0;
}

int ISEDestroyInstance(void **inst)
{
    ise_t *s = *inst;
    if (!s) return 10108;
    free(s->paper); free(s->pcm); free(s->xml); free(s);
    *inst = NULL;
    return 0;
}

int ISESetParam(void *inst, const char *name, const char *value, int len)
{
    ise_t *s = inst;
    if (!s) return 10108;
    if (!strcmp(name, "category") && len < 32) { memcpy(s->cat, value, len); s->cat[len] = 0; }
    return 0;
}

int ISEInputBegin(void *inst, const unsigned char *paper, int len, ise_cb cb, void *user)
{
    ise_t *s = inst; int n;
    if (!s) return 10108;
    free(s->paper);
    s->paper = malloc(len + 1);
    memcpy(s->paper, paper, len);
    n = des_cbc_decrypt((unsigned char *)s->paper, len, "MelroFen");
    if (n < 0) { free(s->paper); s->paper = NULL; return 10107; }
    s->paper[n] = 0;
    s->cb = cb; s->user = user; s->n = 0; s->finished = 0;
    return 0;
}

int ISEInputAppend(void *inst, const void *data, int len)
{
    ise_t *s = inst;
    if (!s || !s->paper) return 10108;
    if (s->finished) return 8206;
    if (s->n + len / 2 > s->cap) { s->cap = (s->n + len / 2) * 2; s->pcm = realloc(s->pcm, s->cap * sizeof(short)); }
    memcpy(s->pcm + s->n, data, len / 2 * 2);
    s->n += len / 2;
    return 0;
}

typedef struct { char *buf; size_t len, cap; } sb_t;
static void put(sb_t *b, const char *fmt, ...)
{
    va_list a; int n;
    va_start(a, fmt); n = vsnprintf(NULL, 0, fmt, a); va_end(a);
    if (b->len + n + 4 > b->cap) { b->cap = (b->len + n + 4) * 2; b->buf = realloc(b->buf, b->cap); }
    va_start(a, fmt); vsnprintf(b->buf + b->len, n + 1, fmt, a); va_end(a);
    b->len += n;
}

/* Splits s on '|' into at most max pieces (in place). */
static int split(char *s, char **out, int max)
{
    int n = 0;
    while (s && n < max) { out[n++] = s; s = strchr(s, '|'); if (s) *s++ = 0; }
    return n;
}

static int utf8_chars(const char *s) { int n = 0; for (; *s; s++) if ((*s & 0xC0) != 0x80) n++; return n; }

#define MAXU 256
static int is_voiced(double r, double maxr) { return r > 300 && r > maxr * 0.15; }

static void evaluate(ise_t *s)
{
    char *lines[64], *p = s->paper, *words[MAXU], *sylls[MAXU], attr[200];
    int nl = 0, nw = 0, ns = 0, i, w, k, nf = (int)(s->n / 160), first = -1, last = -1, voiced = 0, wsyl[MAXU], si = 0, sentmiss = 1;
    double maxr = 0, *rms = calloc(nf + 1, sizeof(double)), tot = 0, phok = 0, phn = 0, toneok = 0, tonen = 0, flu;
    sb_t b = {0}, wx = {0};
    if (!strncmp(p, "\xEF\xBB\xBF", 3)) p += 3;
    for (p = strtok(p, "\r\n"); p && nl < 64; p = strtok(NULL, "\r\n"))
        if (*p && *p != '<' && *p != ' ') lines[nl++] = p;
    char *sent = nl >= 2 ? strdup(lines[nl - 2]) : strdup("");
    if (nl >= 2) { nw = split(lines[nl - 2], words, MAXU); ns = split(lines[nl - 1], sylls, MAXU); }
    for (w = 0, k = 0; w < nw; w++) { wsyl[w] = w == nw - 1 ? ns - k : utf8_chars(words[w]); if (k + wsyl[w] > ns) wsyl[w] = ns - k; k += wsyl[w]; }
    for (i = 0; i < nf; i++) {
        double e = 0; for (k = 0; k < 160; k++) e += (double)s->pcm[i * 160 + k] * s->pcm[i * 160 + k];
        rms[i] = sqrt(e / 160); if (rms[i] > maxr) maxr = rms[i];
    }
    for (i = 0; i < nf; i++) if (is_voiced(rms[i], maxr)) { if (first < 0) first = i; last = i; voiced++; }
    if (first < 0) first = last = 0;
    /* each syllable gets an equal slot of the voiced span; its score is the voiced share of the slot */
    for (w = 0; w < nw; w++) {
        sb_t sx = {0}; double wsum = 0; int wmiss = 1, wb0 = -1, we = 0;
        for (k = 0; k < wsyl[w]; k++, si++) {
            int a = first + (last + 1 - first) * si / ns, z = first + (last + 1 - first) * (si + 1) / ns, c = (z - a) * 3 / 10;
            int v = 0, v0 = 0, j, tone = -1, miss, perr_c = 0, perr_v = 0; double q; char ini[4] = "", *fin = sylls[si];
            for (j = a; j < z && j < nf; j++) if (is_voiced(rms[j], maxr)) { v++; if (j < a + c) v0++; }
            q = z > a && voiced ? (double)v / (z - a) : 0;
            miss = q < 0.2;
            if (!miss && c > 0 && v0 * 2 < c) perr_c = 1;          /* initial unvoiced: consonant error */
            if (!miss && q < 0.5) perr_v = 1;                      /* weak syllable: vowel error */
            else if (!miss && q < 0.7) perr_v = 2;                 /* broken syllable: tone error */
            if (fin[0] && strchr("zcs", fin[0]) && fin[1] == 'h') { memcpy(ini, fin, 2); ini[2] = 0; fin += 2; }
            else if (fin[0] && strchr("bpmfdtnlgkhjqxrzcsyw", fin[0])) { ini[0] = fin[0]; ini[1] = 0; fin += 1; }
            if (*fin && fin[strlen(fin) - 1] >= '0' && fin[strlen(fin) - 1] <= '9') tone = fin[strlen(fin) - 1] - '0';
            if (!miss) wmiss = 0;
            if (wb0 < 0) wb0 = a;
            we = z; wsum += 100 * q;
            put(&sx, "<syll content=\"%s\" beg_pos=\"%d\" end_pos=\"%d\" total_score=\"%.1f\" dp_message=\"%d\">", sylls[si], a, z, 100 * q, miss ? 16 : 0);
            if (*ini) {
                put(&sx, "<phone content=\"%s\" is_yun=\"0\" beg_pos=\"%d\" end_pos=\"%d\" dp_message=\"0\" perr_msg=\"%d\"/>", ini, a, a + c, perr_c);
                phn++; phok += !perr_c && !miss;
            }
            put(&sx, "<phone content=\"%s\" is_yun=\"1\" mono_tone=\"TONE%d\" beg_pos=\"%d\" end_pos=\"%d\" dp_message=\"%d\" perr_msg=\"%d\"/></syll>",
                fin, tone, *ini ? a + c : a, z, miss ? 16 : 0, perr_v);
            phn++; phok += !perr_v && !miss; tonen++; toneok += perr_v != 2 && !miss;
        }
        if (!wmiss) sentmiss = 0;
        tot += wsum;
        put(&wx, "<word content=\"%s\" beg_pos=\"%d\" end_pos=\"%d\" total_score=\"%.1f\" dp_message=\"%d\">%s</word>",
            words[w], wb0 < 0 ? 0 : wb0, we, wsyl[w] ? wsum / wsyl[w] : 0, wmiss ? 16 : 0, sx.buf ? sx.buf : "");
        free(sx.buf);
    }
    flu = voiced ? 100.0 * voiced / (last + 1 - first) : 0;
    snprintf(attr, sizeof attr, "beg_pos=\"%d\" end_pos=\"%d\" total_score=\"%.1f\" phone_score=\"%.1f\" fluency_score=\"%.1f\" tone_score=\"%.1f\"",
             first, last + 1, ns ? tot / ns : 0, phn ? 100 * phok / phn : 0, flu, tonen ? 100 * toneok / tonen : 0);
    put(&b, "<?xml version=\"1.0\" encoding=\"utf-8\"?><xml_result><%s lan=\"cn\" type=\"study\"><rec_paper><%s %s>", s->cat, s->cat, attr);
    put(&b, "<sentence content=\"%s\" %s dp_message=\"%d\">%s</sentence>", sent, attr, sentmiss ? 16 : 0, wx.buf ? wx.buf : "");
    put(&b, "</%s></rec_paper></%s></xml_result>", s->cat, s->cat);
    free(s->xml); s->xml = b.buf; free(rms); free(wx.buf); free(sent);
}

int ISEInputFinish(void *inst, void *p)
{
    ise_t *s = inst; (void)p;
    if (!s || !s->paper) return 10108;
    if (s->finished) return 8206;
    s->finished = 1;
    evaluate(s);
    if (s->cb) s->cb(inst, 2, 5, 0, s->user);
    return 0;
}

int ISEGetResult(void *inst, void *level, void *result, int *cmd, int *rule, unsigned char *audio, unsigned *frames, unsigned *bytes)
{
    ise_t *s = inst; (void)level; (void)result; (void)audio;
    if (!s || !s->xml) return 28673;
    *cmd = 0; *rule = 0; *frames = (unsigned)(s->n / 160); *bytes = 0;
    return 0;
}

int ISEGetResultXMLSize(void *inst, int *size)
{
    ise_t *s = inst;
    if (!s || !s->xml) return 28673;
    *size = (int)strlen(s->xml) + 3;
    return 0;
}

int ISEGetResultXML(void *inst, char *buf, int size, void *p)
{
    ise_t *s = inst; int n; (void)p;
    if (!s || !s->xml) return 28673;
    n = (int)strlen(s->xml);
    memset(buf, 0, size);
    memcpy(buf, s->xml, n < size ? n : size);
    return 0;
}

/* User models: the stand-in keeps only the user id in the model file. */
int ISELoadUserModel(const char *path, int *handle, const unsigned char *id, void *p)
{
    FILE *f = fopen(path, "rb"); (void)id; (void)p;
    if (!f) return 10102;
    fclose(f); *handle = 1;
    return 0;
}
int ISEBindUserModel(void *inst, int handle, int flag) { (void)flag; return inst && handle ? 0 : 10108; }
int ISEUnloadUserModel(int handle) { return handle ? 0 : 10108; }
int ISESaveUserModel(void *inst, const char *path, const unsigned char *id)
{
    FILE *f; if (!inst) return 10108;
    f = fopen(path, "wb"); if (!f) return 10102;
    fputs((const char *)id, f); fclose(f);
    return 0;
}
