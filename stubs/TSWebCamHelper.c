/*
 * Stand-in for the native helper TSWebCamHelper.dll, built as libTSWebCamHelper.so.
 * StartConnectionBroker starts the broker program from this library's own folder for one
 * user and session, detached: the caller does not wait for it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

/* UTF-16 (as the service passes it, CharSet.Unicode) to UTF-8. */
static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        uint32_t c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (c < 0x80)
            out[n++] = (char)c;
        else if (c < 0x800)
            out[n++] = (char)(0xC0 | c >> 6), out[n++] = (char)(0x80 | (c & 0x3F));
        else if (c < 0x10000)
            out[n++] = (char)(0xE0 | c >> 12), out[n++] = (char)(0x80 | (c >> 6 & 0x3F)),
            out[n++] = (char)(0x80 | (c & 0x3F));
        else
            out[n++] = (char)(0xF0 | c >> 18), out[n++] = (char)(0x80 | (c >> 12 & 0x3F)),
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F)), out[n++] = (char)(0x80 | (c & 0x3F));
    }
    out[n] = '\0';
}

void StartConnectionBroker(const uint16_t *user, int sessionId)
{
    Dl_info info;
    char name[1024], session[16], folder[4096], program[4200];
    pid_t child;
    if (!dladdr((void *)StartConnectionBroker, &info) || !info.dli_fname)
        return;
    snprintf(folder, sizeof folder, "%s", info.dli_fname);
    snprintf(program, sizeof program, "%s/TSWebCamConnectionBroker", dirname(folder));
    to_utf8(user, name, sizeof name);
    snprintf(session, sizeof session, "%d", sessionId);
    child = fork();
    if (child == 0) {
        /* The middle process exits at once, so the broker is adopted by init. */
        setsid();
        if (fork() == 0) {
            execl(program, program, name, session, (char *)NULL);
            _exit(127);
        }
        _exit(0);
    }
    if (child > 0)
        waitpid(child, NULL, 0);
}
