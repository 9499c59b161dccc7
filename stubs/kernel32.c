/*
 * Small working replacement for GetPrivateProfileString, the INI-file read function of
 * kernel32.dll, built as libkernel32.so. Section and key names match case-insensitively, as on
 * Windows; a backslash in the path counts as a separator.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_LINES 1024
#define LINE_SIZE 1024

static void unix_path(const char *path, char *out, size_t size)
{
    size_t i;
    for (i = 0; path[i] && i + 1 < size; i++)
        out[i] = path[i] == '\\' ? '/' : path[i];
    out[i] = '\0';
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* Reads the file into lines; returns the count, or -1 when the file cannot be opened. */
static int read_lines(const char *path, char lines[][LINE_SIZE])
{
    char name[4096];
    int n = 0;
    FILE *f;
    unix_path(path, name, sizeof name);
    f = fopen(name, "r");
    if (!f)
        return -1;
    while (n < MAX_LINES && fgets(lines[n], LINE_SIZE, f))
        lines[n][strcspn(lines[n], "\r\n")] = '\0', n++;
    fclose(f);
    return n;
}

/* "[name]" -> 1 when it is the section named; *in_any is set for any section header. */
static int is_section(char *line, const char *section, int *in_any)
{
    char copy[LINE_SIZE], *s = copy, *end;
    snprintf(copy, sizeof copy, "%s", line);
    s = trim(s);
    if (*s != '[' || !(end = strchr(s, ']')))
        return 0;
    *in_any = 1;
    *end = '\0';
    return strcasecmp(trim(s + 1), section) == 0;
}

/* Returns the index of the line holding key in section, else -1. */
static int find_key(char lines[][LINE_SIZE], int n, const char *section, const char *key)
{
    int i, inside = 0;
    for (i = 0; i < n; i++) {
        char copy[LINE_SIZE], *eq;
        int header = 0;
        int match = is_section(lines[i], section, &header);
        if (header) {
            inside = match;
            continue;
        }
        if (!inside)
            continue;
        snprintf(copy, sizeof copy, "%s", lines[i]);
        if ((eq = strchr(copy, '=')) != NULL) {
            *eq = '\0';
            if (strcasecmp(trim(copy), key) == 0)
                return i;
        }
    }
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *path)
{
    static char lines[MAX_LINES][LINE_SIZE];
    const char *value = def ? def : "";
    int n = read_lines(path, lines), i = -1, len;
    if (n >= 0)
        i = find_key(lines, n, section, key);
    if (i >= 0)
        value = trim(strchr(lines[i], '=') + 1);
    if (size <= 0)
        return 0;
    len = (int)strlen(value);
    if (len > size - 1)
        len = size - 1;
    memcpy(buffer, value, len);
    buffer[len] = '\0';
    return len;
}
