/* Shared by the Windows API stand-ins: each call appends one line to the file that the environment
 * variable RALRALIO_POWER_LOG names (nothing is written when it is unset). */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

static void call_log(const char *format, ...)
{
    const char *path = getenv("RALRALIO_POWER_LOG");
    FILE *f;
    va_list args;
    if (!path || !(f = fopen(path, "a")))
        return;
    va_start(args, format);
    vfprintf(f, format, args);
    va_end(args);
    fputc('\n', f);
    fclose(f);
}

/* A Windows FILETIME (100 ns since 1601, UTC) as local date and time. */
static const char *local_time(int64_t filetime, char *buf, size_t size)
{
    time_t t = (time_t)((filetime - 116444736000000000LL) / 10000000LL);
    struct tm tm;
    localtime_r(&t, &tm);
    strftime(buf, size, "%Y-%m-%d %H:%M:%S", &tm);
    return buf;
}
