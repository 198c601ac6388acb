/*
 * Stand-in for the INI part of Windows' kernel32.dll (GetPrivateProfileString).
 * This is a stand-in: it reads "[section]" / "key=value" text files the way the callers
 * use them (both section and key given). Built into libkernel32.so by stubs/native/Native.targets
 * and reached through a <dllmap dll="kernel32"> in the calling assembly's .config.
 */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static int copy_out(const char *val, char *ret, int size)
{
    int n;
    if (size <= 0) return 0;
    n = (int)strlen(val);
    if (n > size - 1) n = size - 1;
    memcpy(ret, val, n);
    ret[n] = 0;
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    char path[4096], line[4096], *p, *eq;
    int in_section = 0;
    size_t i;
    FILE *f;

    /* Windows paths: backslashes become slashes. */
    snprintf(path, sizeof path, "%s", file ? file : "");
    for (i = 0; path[i]; i++) if (path[i] == '\\') path[i] = '/';
    f = fopen(path, "r");
    if (f && section && key) {
        while (fgets(line, sizeof line, f)) {
            p = line;
            if (!strncmp(p, "\xEF\xBB\xBF", 3)) p += 3;
            p = trim(p);
            if (*p == '[') {
                char *end = strchr(p, ']');
                if (end) *end = 0;
                in_section = !strcasecmp(trim(p + 1), section);
            } else if (in_section && *p != ';' && (eq = strchr(p, '='))) {
                *eq = 0;
                if (!strcasecmp(trim(p), key)) {
                    char *v = trim(eq + 1);
                    size_t n = strlen(v);
                    if (n >= 2 && v[0] == '"' && v[n - 1] == '"') { v[n - 1] = 0; v++; }
                    fclose(f);
                    return copy_out(v, ret, size);
                }
            }
        }
    }
    if (f) fclose(f);
    return copy_out(def ? def : "", ret, size);
}
