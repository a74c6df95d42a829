/* Stand-in for the ProgressDialog helper library: progress on the console, "cancel" on stdin cancels. */
#include <poll.h>
#include "dialog.h"

static int canceled;
static char pending[256];
static int npending;

void ShowProgressDialog(const uint16_t *title, int total)
{
    canceled = 0;
    dprintf(1, "[Progress] ");
    put16(title);
    dprintf(1, " (total %d)\n", total);
}

void UpdateProgress(int value, int total)
{
    dprintf(1, "[Progress] %d%%\n", total > 0 ? (int)(100LL * value / total) : 0);
}

void SetProgressText(int line, const uint16_t *text)
{
    dprintf(1, "[Progress] line %d: ", line);
    put16(text);
    dprintf(1, "\n");
}

/* Reads only what is already waiting on stdin, so the check never blocks. */
int CheckUserCanceled(void)
{
    struct pollfd p = { 0, POLLIN, 0 };
    char c;
    while (!canceled && poll(&p, 1, 0) > 0 && (p.revents & POLLIN) && read(0, &c, 1) == 1) {
        if (c != '\n') {
            if (npending < (int)sizeof pending - 1) pending[npending++] = c;
            continue;
        }
        pending[npending] = 0;
        npending = 0;
        canceled = strcmp(pending, "cancel") == 0;
    }
    return canceled;
}

void CloseProgressDialog(void)
{
    canceled = 0;
    dprintf(1, "[Progress] closed\n");
}
