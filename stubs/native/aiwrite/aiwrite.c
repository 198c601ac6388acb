/*
 * Stand-in for the Aiwrite handwriting recognition engine (native library "Aiwrite.dll" with its
 * data file Aiwrite.dat), as called by IMEHandWriting.AiwriteDllImport.
 * This is a plain stand-in, not the real engine. It reads the pen points it is given
 * (x,y pairs of int16; (-1,0) ends a stroke, (-1,-1) ends the writing), names each stroke by its
 * direction (h across, v down, p down-left, n down-right; in rotate mode relative to the first
 * stroke), cuts the writing into lines and characters by the gaps between strokes, and ranks the
 * entries of a small table with as many strokes by how many stroke shapes match. Prediction and the
 * pinyin conversions answer from small tables of word pairs and syllables.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

typedef uint16_t u16;

enum { P_LANGUAGE, P_RECOGMODE, P_RECOGMANNER, P_MAXCANDNUM };
#define L_HZ 0x00000003u
#define L_PINYIN 0x00000010u
#define L_DIGIT 0x00000100u
#define L_CHAR 0x00000800u
#define L_EN 0x00030000u
#define MODE_ROTATE 1
#define MANNER_ANY_CHAR 0
#define MAXS 256
#define MAXC 16

typedef struct { const char *sig; const char16_t *hz, *en, *dig, *sym; } entry_t;
static const entry_t table[] = {
    {"h", u"一", u"", u"", u"-"},
    {"v", u"丨", u"lI", u"1", u"|"},
    {"p", u"丿", u"", u"", u"/"},
    {"hh", u"二", u"", u"", u"="},
    {"hv", u"十丁", u"T", u"", u"+"},
    {"vh", u"", u"L", u"", u""},
    {"hp", u"厂", u"", u"7", u""},
    {"pn", u"人八入", u"", u"", u""},
    {"np", u"", u"VX", u"", u""},
    {"hhh", u"三", u"", u"", u""},
    {"hvh", u"土士工", u"I", u"", u""},
    {"hhv", u"干", u"", u"", u""},
    {"hpn", u"大", u"", u"", u""},
    {"pnh", u"", u"A", u"", u""},
    {"hhvh", u"王", u"", u"", u""},
    {"hvpn", u"木", u"", u"", u""},
};
static const char16_t pairs[] = u"中国中文中心你好你们学生学习大学人民十分";
typedef struct { const char *py; int tone; char16_t hz; } py_t;
static const py_t pys[] = {
    {"ni", 3, u'你'}, {"hao", 3, u'好'}, {"zhong", 1, u'中'}, {"guo", 2, u'国'}, {"xue", 2, u'学'},
    {"sheng", 1, u'生'}, {"wen", 2, u'文'}, {"ren", 2, u'人'}, {"da", 4, u'大'}, {"shi", 2, u'十'},
    {"er", 4, u'二'}, {"san", 1, u'三'}, {"yi", 1, u'一'}, {"mu", 4, u'木'}, {"wang", 2, u'王'},
    {"men", 2, u'们'}, {"xin", 1, u'心'}, {"min", 2, u'民'}, {"xi", 2, u'习'}, {"fen", 1, u'分'},
};

typedef struct { int first, last, x0, y0, x1, y1, dx, dy; char shape; } stroke_t;
typedef struct { int s0, s1, x0, y0, x1, y1, line, n; u16 cand[MAXC]; } chr_t;

static int inited, language, mode, manner, maxcand;
static stroke_t st[MAXS];
static chr_t ch[MAXS];
static int ns, nch, nlines;
static u16 bz[256];

int HCR_Init(const unsigned char *data, int length)
{
    inited = data != NULL && length > 0;
    if (!inited)
        return -1;
    language = L_HZ;
    mode = 0;
    manner = 1;
    maxcand = 10;
    return 0;
}

int HCR_Exit(void)
{
    inited = 0;
    return 0;
}

int HCR_SetParam(int param, uint32_t value)
{
    switch (param) {
    case P_LANGUAGE: language = (int)value; return 0;
    case P_RECOGMODE: mode = (int)value; return 0;
    case P_RECOGMANNER: manner = (int)value; return 0;
    case P_MAXCANDNUM: maxcand = value > MAXC ? MAXC : (int)value; return 0;
    }
    return -1;
}

int HCR_SetWritingArea(int left, int right, int top, int bottom)
{
    return right > left && bottom > top ? 0 : -1;
}

static char shape(long dx, long dy)
{
    if (dy < 0 || (dy == 0 && dx < 0)) {
        dx = -dx;
        dy = -dy;
    }
    if (2 * dy < labs(dx))
        return 'h';
    if (2 * labs(dx) < dy)
        return 'v';
    return dx < 0 ? 'p' : 'n';
}

static void parse(const int16_t *pt, int n)
{
    int open = 0;
    ns = 0;
    for (int i = 0; i < n; i++) {
        int x = pt[2 * i], y = pt[2 * i + 1];
        if (x == -1) {
            open = 0;
            if (y == -1)
                break;
            continue;
        }
        if (!open) {
            if (ns == MAXS)
                break;
            st[ns] = (stroke_t){i, i, x, y, x, y, 0, 0, 0};
            ns++;
            open = 1;
        }
        stroke_t *s = &st[ns - 1];
        s->last = i;
        if (x < s->x0) s->x0 = x;
        if (x > s->x1) s->x1 = x;
        if (y < s->y0) s->y0 = y;
        if (y > s->y1) s->y1 = y;
        s->dx = x - pt[2 * s->first];
        s->dy = y - pt[2 * s->first + 1];
    }
    for (int i = 0; i < ns; i++) {
        long dx = st[i].dx, dy = st[i].dy, ux = st[0].dx, uy = st[0].dy;
        if (mode == MODE_ROTATE)
            st[i].shape = shape(dx * ux + dy * uy, dy * ux - dx * uy);
        else
            st[i].shape = shape(dx, dy);
    }
}

/* Ranks the table entries with the character's stroke count, best shape match first. */
static void rank(chr_t *c)
{
    char sig[MAXS + 1];
    int n = c->s1 - c->s0 + 1;
    for (int i = 0; i < n; i++)
        sig[i] = st[c->s0 + i].shape;
    c->n = 0;
    for (int score = n; score >= 0; score--) {
        for (size_t e = 0; e < sizeof table / sizeof table[0]; e++) {
            const entry_t *t = &table[e];
            if ((int)strlen(t->sig) != n)
                continue;
            int m = 0;
            for (int i = 0; i < n; i++)
                m += t->sig[i] == sig[i];
            if (m != score)
                continue;
            const char16_t *cols[4] = {(language & L_HZ) ? t->hz : u"", (language & (L_EN | L_PINYIN)) ? t->en : u"",
                                       (language & L_DIGIT) ? t->dig : u"", (language & L_CHAR) ? t->sym : u""};
            for (int k = 0; k < 4; k++)
                for (const char16_t *p = cols[k]; *p && c->n < maxcand; p++)
                    c->cand[c->n++] = *p;
        }
    }
}

static void segment(void)
{
    nch = nlines = 0;
    for (int i = 0; i < ns; i++) {
        stroke_t *s = &st[i];
        chr_t *c = nch ? &ch[nch - 1] : NULL;
        int size = c ? (c->x1 - c->x0 > c->y1 - c->y0 ? c->x1 - c->x0 : c->y1 - c->y0) : 0;
        int newline = !c || (manner != MANNER_ANY_CHAR && s->x1 < c->x0 && s->y0 > c->y1);
        if (newline || (manner != MANNER_ANY_CHAR && s->x0 > c->x1 + size / 2)) {
            ch[nch] = (chr_t){i, i, s->x0, s->y0, s->x1, s->y1, newline ? nlines++ : c->line, 0, {0}};
            nch++;
            continue;
        }
        c->s1 = i;
        if (s->x0 < c->x0) c->x0 = s->x0;
        if (s->x1 > c->x1) c->x1 = s->x1;
        if (s->y0 < c->y0) c->y0 = s->y0;
        if (s->y1 > c->y1) c->y1 = s->y1;
    }
    for (int i = 0; i < nch; i++)
        rank(&ch[i]);
}

static void put(u16 *list, int *len, int size, u16 code)
{
    if (*len < size)
        list[(*len)++] = code;
}

/* Line candidate k takes the k-th candidate of every character; a single character gives its candidates. */
int HCR_Recognize(const int16_t *points, int nPoints, u16 *list, int nList)
{
    int len = 0, most = 0;
    if (!inited)
        return -1;
    parse(points, nPoints);
    segment();
    for (int i = 0; i < nch; i++)
        most = ch[i].n > most ? ch[i].n : most;
    for (int k = 0; k < most; k++) {
        for (int i = 0; i < nch; i++)
            if (ch[i].n)
                put(list, &len, nList, ch[i].cand[k < ch[i].n ? k : ch[i].n - 1]);
        put(list, &len, nList, 0);
    }
    return len;
}

/* Each line gives one candidate: the best candidate of each of its characters. */
static int recognize_lines(const int16_t *points, int nPoints, u16 *list, int nList, u16 *spt, u16 *ept,
                           int *linecount, u16 *linecounteach)
{
    int len = 0;
    if (!inited)
        return -1;
    parse(points, nPoints);
    segment();
    for (int l = 0; l < nlines; l++) {
        int count = 0;
        for (int i = 0; i < nch; i++) {
            if (ch[i].line != l)
                continue;
            if (ch[i].n)
                put(list, &len, nList, ch[i].cand[0]);
            count++;
        }
        put(list, &len, nList, 0);
        if (linecounteach)
            linecounteach[l] = (u16)count;
    }
    for (int i = 0; i < nch; i++) {
        if (spt)
            spt[i] = (u16)st[ch[i].s0].first;
        if (ept)
            ept[i] = (u16)st[ch[i].s1].last;
    }
    *linecount = nlines;
    return len;
}

int HCR_RecognizeHZ(const int16_t *points, int nPoints, u16 *list, int nList, u16 *spt, u16 *ept,
                    int *linecount, u16 *linecounteach)
{
    return recognize_lines(points, nPoints, list, nList, spt, ept, linecount, linecounteach);
}

int HCR_RecognizeEn_MultiLine(const int16_t *points, int nPoints, u16 *list, int nList, u16 *spt, u16 *ept,
                              int *linecount, u16 *linecounteach)
{
    return recognize_lines(points, nPoints, list, nList, spt, ept, linecount, linecounteach);
}

int HCR_GetResultPoint(int iCandIndex, int iCharIndex, int *iBeginPoint, int *iEndPoint)
{
    if (iCharIndex < 0 || iCharIndex >= nch)
        return -1;
    *iBeginPoint = st[ch[iCharIndex].s0].first;
    *iEndPoint = st[ch[iCharIndex].s1].last;
    return 0;
}

/* Words of the pair table that begin with the last character written; English gives code,0 pairs. */
int HCR_Predict(const u16 *chars, int nChars, u16 *list, int nList)
{
    int len = 0;
    if (nChars <= 0)
        return 0;
    for (int i = 0; pairs[i]; i += 2) {
        if (pairs[i] != chars[nChars - 1])
            continue;
        put(list, &len, nList, pairs[i + 1]);
        if ((language & L_EN) && !(language & L_HZ))
            put(list, &len, nList, 0);
    }
    return len;
}

static int lower(u16 c)
{
    return c >= 'A' && c <= 'Z' ? c + 32 : c == 0xFC ? 'v' : c;
}

static int isletter(u16 c)
{
    c = (u16)lower(c);
    return c >= 'a' && c <= 'z';
}

/* Longest syllable of the table at p; its length, or 0. */
static int syllable(const u16 *p, const char **found)
{
    int best = 0;
    for (size_t e = 0; e < sizeof pys / sizeof pys[0]; e++) {
        int n = (int)strlen(pys[e].py), i = 0;
        while (i < n && p[i] && lower(p[i]) == pys[e].py[i])
            i++;
        if (i == n && n > best) {
            best = n;
            *found = pys[e].py;
        }
    }
    return best;
}

int HCR_py2hz(const u16 *py, u16 *hz)
{
    int count = 0;
    for (int i = 0; py[i];) {
        const char *s;
        int n = isletter(py[i]) ? syllable(py + i, &s) : 0;
        if (n == 0) {
            i++;
            continue;
        }
        i += n;
        int tone = py[i] >= '1' && py[i] <= '5' ? py[i++] - '0' : 0;
        char16_t c = 0;
        for (size_t e = 0; e < sizeof pys / sizeof pys[0]; e++)
            if (strcmp(pys[e].py, s) == 0 && (c == 0 || pys[e].tone == tone))
                c = pys[e].hz;
        if (hz)
            hz[count] = c;
        count++;
    }
    return count;
}

/* Numbered pinyin to tone marks ("hao3" -> "hǎo"); NULL when there is no tone number. */
u16 *HCR_py2bz(const u16 *py)
{
    static const char16_t *marks[] = {u"āáǎà", u"ēéěè", u"īíǐì", u"ōóǒò", u"ūúǔù", u"ǖǘǚǜ"};
    static const char vowels[] = "aeiouv";
    int len = 0, start = 0, marked = 0;
    for (int i = 0; py[i] && len < (int)(sizeof bz / sizeof bz[0]) - 1; i++) {
        u16 c = py[i];
        if (c >= '1' && c <= '5') {
            int at = -1;
            for (int j = start; j < len; j++) {
                int v = lower(bz[j]);
                if (v == 'a' || v == 'e' || (v == 'o' && j + 1 < len && lower(bz[j + 1]) == 'u'))
                    { at = j; break; }
                if (strchr(vowels, v))
                    at = j;
            }
            if (at >= 0 && c != '5') {
                bz[at] = marks[strchr(vowels, lower(bz[at])) - vowels][c - '1'];
                marked = 1;
            }
            start = len;
            continue;
        }
        if (!isletter(c))
            start = len + 1;
        bz[len++] = lower(c) == 'v' ? u'ü' : c;
    }
    bz[len] = 0;
    return marked ? bz : NULL;
}

/* Initial ("0" when none), final and tone number of a syllable. */
int HCR_py2monophone(const u16 *py, u16 *shengmu, u16 *yunmu, u16 *shengdiao)
{
    static const char *initials[] = {"zh", "ch", "sh", "b", "p", "m", "f", "d", "t", "n", "l", "g", "k",
                                     "h", "j", "q", "x", "r", "z", "c", "s", "y", "w"};
    int i = 0, n = 0, k = 0;
    for (size_t e = 0; e < sizeof initials / sizeof initials[0] && n == 0; e++) {
        int m = (int)strlen(initials[e]);
        for (i = 0; i < m && py[i] && lower(py[i]) == initials[e][i]; i++)
            ;
        if (i == m) {
            n = m;
            for (i = 0; i < m; i++)
                shengmu[i] = py[i];
        }
    }
    int start = n;
    if (n == 0)
        shengmu[n++] = '0';
    shengmu[n] = 0;
    for (i = start; isletter(py[i]); i++)
        yunmu[k++] = py[i];
    yunmu[k] = 0;
    k = 0;
    if (py[i] >= '0' && py[i] <= '5')
        shengdiao[k++] = py[i];
    shengdiao[k] = 0;
    return 0;
}
