/*
 * Stand-in for the per-session broker program TSWebCamConnectionBroker.exe. It writes its
 * user and session to TSWebCamConnectionBroker.log beside itself, then waits until it is
 * killed. Usage: TSWebCamConnectionBroker USER SESSION
 */
#include <libgen.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char folder[4096], path[4200];
    FILE *log;
    snprintf(folder, sizeof folder, "%s", argv[0]);
    snprintf(path, sizeof path, "%s/TSWebCamConnectionBroker.log", dirname(folder));
    log = fopen(path, "a");
    if (log) {
        fprintf(log, "%ld pid %d user %s session %s\n", (long)time(NULL), (int)getpid(),
                argc > 1 ? argv[1] : "", argc > 2 ? argv[2] : "");
        fclose(log);
    }
    for (;;)
        pause();
}
