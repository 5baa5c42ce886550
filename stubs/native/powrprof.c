/*
 * Stand-in for the calls of Windows' powrprof.dll that Power makes: nothing sleeps or changes; each call
 * is logged (calllog.h) and reports success.
 */
#include "calllog.h"

static unsigned char active_scheme[16];

EXPORT int SetSuspendState(int hibernate, int forceCritical, int disableWakeEvent)
{
    call_log("SetSuspendState hibernate=%d forceCritical=%d disableWakeEvent=%d", hibernate & 0xFF, forceCritical & 0xFF, disableWakeEvent & 0xFF);
    return 1;
}

EXPORT uint32_t CallNtPowerInformation(int level, const unsigned char *input, int inputLength, void *output, int outputLength)
{
    call_log("CallNtPowerInformation level=%d input=%d", level, inputLength > 0 && input ? input[0] : -1);
    return 0;
}

EXPORT uint32_t PowerGetActiveScheme(void *root, void **scheme)
{
    *scheme = active_scheme;
    call_log("PowerGetActiveScheme");
    return 0;
}

EXPORT uint32_t PowerWriteACValueIndex(void *root, void *scheme, void *subgroup, void *setting, uint32_t value)
{
    call_log("PowerWriteACValueIndex value=%u", value);
    return 0;
}

EXPORT uint32_t PowerWriteDCValueIndex(void *root, void *scheme, void *subgroup, void *setting, uint32_t value)
{
    call_log("PowerWriteDCValueIndex value=%u", value);
    return 0;
}

EXPORT uint32_t PowerSetActiveScheme(void *root, void *scheme)
{
    call_log("PowerSetActiveScheme");
    return 0;
}
