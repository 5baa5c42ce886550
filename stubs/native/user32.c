/*
 * Stand-in for Windows' user32.dll GetLastInputInfo: the time of the last input, taken from the X
 * server's idle time (XScreenSaver extension), on the millisecond clock of Mono's Environment.TickCount.
 */
#include <stdint.h>
#include <time.h>
#include <X11/Xlib.h>
#include <X11/extensions/scrnsaver.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct { uint32_t cbSize; uint32_t dwTime; } LASTINPUTINFO;

EXPORT int GetLastInputInfo(LASTINPUTINFO *info)
{
    static Display *display;
    XScreenSaverInfo *saver;
    struct timespec now;
    if (!display && !(display = XOpenDisplay(NULL)))
        return 0;
    if (!(saver = XScreenSaverAllocInfo()))
        return 0;
    XScreenSaverQueryInfo(display, DefaultRootWindow(display), saver);
    clock_gettime(CLOCK_MONOTONIC, &now);
    info->dwTime = (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000 - saver->idle);
    XFree(saver);
    return 1;
}
