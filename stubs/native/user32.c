/* Stand-in for user32.dll: MessageBox on the console and the window look-ups NativeMessageBox makes. */
#include <stdint.h>
#include "dialog.h"

int MessageBox(void *hwnd, const char *text, const char *caption, int options)
{
    dprintf(1, "[MessageBox] %s\n%s\n", caption ? caption : "", text ? text : "");
    if ((options & 0xF) != 4)
        return 1;
    dprintf(1, "Yes/No? ");
    return answered_yes() ? 6 : 7;
}

/* No windows exist, so the caller falls back to the default owner. */
void *FindWindowEx(void *parent, void *after, const char *cls, const char *name) { return 0; }
void *GetWindow(void *hwnd, int cmd) { return 0; }

uint32_t GetWindowThreadProcessId(void *hwnd, uint32_t *pid)
{
    if (pid) *pid = 0;
    return 0;
}

int GetClassName(void *hwnd, uint16_t *buf, int max)
{
    if (buf && max > 0) buf[0] = 0;
    return 0;
}
