/* Shared by the native dialog stand-ins: UTF-16 printing and unbuffered line reads on fd 0. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

static void put16(const uint16_t *s)
{
    char b[4];
    for (; s && *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        int n = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
        if (n == 1) b[0] = c;
        else {
            for (int i = n - 1; i > 0; i--, c >>= 6) b[i] = 0x80 | (c & 0x3F);
            b[0] = (0xF00 >> n) | c;
        }
        write(1, b, n);
    }
}

/* Reads one line from fd 0 byte by byte; returns 0 at end of input. */
static int read_line(char *buf, int size)
{
    int n = 0;
    char c;
    while (read(0, &c, 1) == 1) {
        if (c == '\n') { buf[n] = 0; return 1; }
        if (n < size - 1) buf[n++] = c;
    }
    buf[n] = 0;
    return n > 0;
}

static int answered_yes(void)
{
    char line[256];
    return read_line(line, sizeof line) && (line[0] == 'y' || line[0] == 'Y');
}
