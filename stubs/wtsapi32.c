/*
 * Stand-in for Remote Desktop Services (wtsapi32.dll) and for the PCoIP virtual-channel
 * bridge (vdp_rdpvcbridge.dll). Built as libwtsapi32.so, libWtsapi32.so and
 * libvdp_rdpvcbridge.so.
 *
 * Sessions come from the text file named by WTS_SESSIONS_FILE, read at each call.
 * One session a line, fields split by blanks, a '#' that begins a field starts a comment:
 *   ID USER DOMAIN WINSTATION PROTOCOL CHANNELS
 * USER is '-' for a session without a user; PROTOCOL is RDP, ICA, PCoIP or Console;
 * CHANNELS lists the virtual channel names the client answers, comma-separated, '-' for none.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;

enum { WTSUserName = 5, WTSWinStationName = 6, WTSDomainName = 7 };

struct session {
    char user[128], domain[128], winstation[128], protocol[32], channels[512];
};

/* Fills s with the line of session id; returns 0 when the file or the session is missing. */
static int find_session(int id, struct session *s)
{
    const char *path = getenv("WTS_SESSIONS_FILE");
    char line[1024];
    int found = 0;
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f)
        return 0;
    while (!found && fgets(line, sizeof line, f)) {
        char *hash = line;
        int sid;
        while ((hash = strchr(hash, '#')) != NULL && hash > line && !isspace((unsigned char)hash[-1]))
            hash++;
        if (hash)
            *hash = '\0';
        if (sscanf(line, "%d %127s %127s %127s %31s %511s", &sid, s->user, s->domain,
                   s->winstation, s->protocol, s->channels) == 6 && sid == id)
            found = 1;
    }
    fclose(f);
    if (found && strcmp(s->user, "-") == 0)
        s->user[0] = '\0';
    return found;
}

BOOL WTSQuerySessionInformation(void *server, int id, int cls, char **buffer, unsigned *bytes)
{
    struct session s;
    const char *value;
    (void)server;
    if (!find_session(id, &s))
        return 0;
    if (cls == WTSUserName)
        value = s.user;
    else if (cls == WTSDomainName)
        value = s.domain;
    else if (cls == WTSWinStationName)
        value = s.winstation;
    else
        return 0;
    *buffer = strdup(value);
    *bytes = (unsigned)strlen(value) + 1;
    return 1;
}

void WTSFreeMemory(void *memory)
{
    free(memory);
}

struct channel {
    int session;
    char name[64];
};

void *WTSVirtualChannelOpenEx(int id, const char *name, int flags)
{
    struct session s;
    struct channel *ch;
    char *item, *rest;
    (void)flags;
    if (!name || !find_session(id, &s))
        return NULL;
    for (item = strtok_r(s.channels, ",", &rest); item; item = strtok_r(NULL, ",", &rest))
        if (strcmp(item, name) == 0)
            break;
    if (!item)
        return NULL;
    ch = calloc(1, sizeof *ch);
    ch->session = id;
    snprintf(ch->name, sizeof ch->name, "%s", name);
    return ch;
}

void *WTSVirtualChannelOpen(void *server, int id, const char *name)
{
    (void)server;
    return WTSVirtualChannelOpenEx(id, name, 0);
}

BOOL WTSVirtualChannelWrite(void *channel, const char *data, unsigned length, unsigned *written)
{
    (void)data;
    if (!channel)
        return 0;
    *written = length;
    return 1;
}

BOOL WTSVirtualChannelClose(void *channel)
{
    free(channel);
    return channel != NULL;
}

BOOL VDP_IsPCoIPSession(int id)
{
    struct session s;
    return find_session(id, &s) && strcmp(s.protocol, "PCoIP") == 0;
}
