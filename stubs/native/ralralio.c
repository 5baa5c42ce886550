/*
 * Stand-in for ralralio.dll, the product's device driver library: CPUID, MSR and port I/O of one
 * emulated machine, not of the real hardware.
 *  - CPU: an Intel Core 2 Duo E7200 (a table entry of Core2Duo65nmCPU). MSR 0x199 is the P-state
 *    control register; what is written there shows in the FID/VID bits (0..15) of status MSR 0x198.
 *    Other MSRs are a plain register file.
 *  - Super I/O: one ITE IT8716F at ports 0x2E/0x2F. It answers only after the ITE key
 *    0x87 0x01 0x55 0x55 on port 0x2E and leaves configuration mode when register 0x02 gets bit 1.
 *    Chip ID 0x8716, logical device 4 active at base 0x290. Its hardware monitor at 0x295/0x296 is
 *    a register file holding a fan tachometer count, the fan duty and mode register and a temperature.
 * Every other port reads 0xFF.
 */
#include <stdint.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

static const char brand[48] = "Intel(R) Core(TM)2 Duo CPU     E7200  @ 2.53GHz";

EXPORT void cpuid(uint32_t leaf, uint32_t *eax, uint32_t *ebx, uint32_t *ecx, uint32_t *edx)
{
    uint32_t r[4] = { 0, 0, 0, 0 };
    if (leaf == 0) {
        r[0] = 0x0A;
        memcpy(&r[1], "Genu", 4);
        memcpy(&r[3], "ineI", 4);
        memcpy(&r[2], "ntel", 4);
    } else if (leaf == 1) {
        r[0] = 0x00010676;              /* family 6, model 0x17, stepping 6 */
    } else if (leaf == 0x80000000) {
        r[0] = 0x80000008;
    } else if (leaf >= 0x80000002 && leaf <= 0x80000004) {
        memcpy(r, brand + 16 * (leaf - 0x80000002), 16);
    }
    *eax = r[0]; *ebx = r[1]; *ecx = r[2]; *edx = r[3];
}

/* MSRs: a small register file; the E7200 starts in its highest P-state, FID 0x49 VID 32. */
#define MSR_SLOTS 64
static uint32_t msr_index[MSR_SLOTS] = { 0x198, 0x199 };
static uint64_t msr_value[MSR_SLOTS] = { 0x4920, 0x4920 };
static int msr_count = 2;

static uint64_t *msr_slot(uint32_t index)
{
    for (int i = 0; i < msr_count; i++)
        if (msr_index[i] == index)
            return &msr_value[i];
    if (msr_count == MSR_SLOTS)
        return 0;
    msr_index[msr_count] = index;
    msr_value[msr_count] = 0;
    return &msr_value[msr_count++];
}

EXPORT int read_msr(uint32_t index, uint32_t *low, uint32_t *high)
{
    uint64_t *slot = msr_slot(index);
    if (!slot)
        return 0;
    *low = (uint32_t)*slot;
    *high = (uint32_t)(*slot >> 32);
    return 1;
}

EXPORT int write_msr(uint32_t index, uint32_t low, uint32_t high)
{
    uint64_t *slot = msr_slot(index);
    if (!slot)
        return 0;
    *slot = ((uint64_t)high << 32) | low;
    if (index == 0x199) {               /* the new FID/VID shows in the status register */
        uint64_t *status = msr_slot(0x198);
        *status = (*status & ~(uint64_t)0xFFFF) | (low & 0xFFFF);
    }
    return 1;
}

/* The IT8716F's configuration space. */
static int config_mode;
static uint8_t key[4];
static uint8_t config_index;
static uint8_t global_regs[0x30] = { [0x20] = 0x87, [0x21] = 0x16 };
static uint8_t device_regs[16][256] = { [4] = { [0x30] = 0x01, [0x60] = 0x02, [0x61] = 0x90 } };
#define LDN global_regs[0x07]

/* Its hardware monitor: tachometer count 675 (1000 RPM) in 0x0D/0x18, automatic mode with duty 32
 * in 0x15, 45 degrees in 0x29. */
static uint8_t monitor_index;
static uint8_t monitor_regs[256] = { [0x0D] = 0xA3, [0x18] = 0x02, [0x15] = 0x20, [0x29] = 45 };

EXPORT int read_port_b(uint16_t port, uint8_t *val)
{
    switch (port) {
    case 0x2F:
        if (!config_mode)
            *val = 0xFF;
        else if (config_index < 0x30)
            *val = global_regs[config_index];
        else
            *val = device_regs[LDN & 0x0F][config_index];
        return 1;
    case 0x295:
        *val = monitor_index;
        return 1;
    case 0x296:
        *val = monitor_regs[monitor_index];
        return 1;
    default:
        *val = 0xFF;
        return 1;
    }
}

EXPORT int write_port_b(uint16_t port, uint8_t val)
{
    static const uint8_t ite_key[4] = { 0x87, 0x01, 0x55, 0x55 };
    switch (port) {
    case 0x2E:
        if (config_mode) {
            config_index = val;
        } else {
            memmove(key, key + 1, 3);
            key[3] = val;
            if (memcmp(key, ite_key, 4) == 0) {
                config_mode = 1;
                memset(key, 0, 4);
            }
        }
        return 1;
    case 0x2F:
        if (!config_mode)
            return 1;
        if (config_index == 0x02) {
            if (val & 0x02)
                config_mode = 0;
        } else if (config_index < 0x30) {
            if (config_index != 0x20 && config_index != 0x21)
                global_regs[config_index] = val;
        } else {
            device_regs[LDN & 0x0F][config_index] = val;
        }
        return 1;
    case 0x295:
        monitor_index = val;
        return 1;
    case 0x296:
        monitor_regs[monitor_index] = val;
        return 1;
    default:
        return 1;
    }
}
