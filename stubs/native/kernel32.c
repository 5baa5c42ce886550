/*
 * Stand-in for the waitable-timer calls of Windows' kernel32.dll that Power makes. Nothing is armed:
 * each call is logged (calllog.h) and reports success. A relative due time (negative) is logged as it is.
 */
#include "calllog.h"

static intptr_t next_handle = 0x100;

EXPORT void *CreateWaitableTimer(void *attributes, int manualReset, const char *name)
{
    intptr_t handle = next_handle++;
    call_log("CreateWaitableTimer manualReset=%d name=%s -> %ld", manualReset, name ? name : "(null)", (long)handle);
    return (void *)handle;
}

EXPORT int SetWaitableTimer(void *timer, const int64_t *dueTime, int period, void *routine, void *arg, int resume)
{
    char buf[64];
    if (*dueTime >= 0)
        call_log("SetWaitableTimer timer=%ld wake=%s period=%d resume=%d", (long)(intptr_t)timer, local_time(*dueTime, buf, sizeof buf), period, resume);
    else
        call_log("SetWaitableTimer timer=%ld relative=%lld period=%d resume=%d", (long)(intptr_t)timer, (long long)*dueTime, period, resume);
    return 1;
}

EXPORT int CancelWaitableTimer(void *timer)
{
    call_log("CancelWaitableTimer timer=%ld", (long)(intptr_t)timer);
    return timer != 0;
}

EXPORT int CloseHandle(void *handle)
{
    call_log("CloseHandle handle=%ld", (long)(intptr_t)handle);
    return handle != 0;
}

EXPORT void *LocalFree(void *mem)
{
    call_log("LocalFree mem=%p", mem);
    return 0;
}
