/*
 * Declares managed copies of Windows power-management structures and their flag and action enums,
 * for marshaling. Each struct uses sequential layout with Pack = 1, so fields sit in declaration
 * order with no padding and must not be reordered or resized. Every enum here is backed by uint,
 * so it marshals as a 4-byte field.
 */
using System;
using System.Runtime.InteropServices;

namespace RALRALIO.Utils.PowerScheme {
    /// <summary>
    /// Each value is a single bit, so values combine with |.
    /// </summary>
    [Flags]
    public enum GlobalPowerPolicyFlags : uint {
        EnableSysTrayBatteryMeter = 0x01,
        EnableMultiBatteryDisplay = 0x02,
        EnablePasswordAtLogon = 0x04,
        EnableWakeOnRing = 0x08,
        EnableVideoDimDisplay = 0x10
    }

    [Flags]
    public enum PowerActionEventCode : uint {
        POWER_LEVEL_USER_NOTIFY_TEXT = 0x0001,
        POWER_LEVEL_USER_NOTIFY_SOUND = 0x0002,
        POWER_LEVEL_USER_NOTIFY_EXEC = 0x0004,
        POWER_USER_NOTIFY_BUTTON = 0x0008,
        POWER_USER_NOTIFY_SHUTDOWN = 0x0010,
        /// <summary>
        /// Unlike the low-bit notification flags, this one takes the top bit of the 32-bit code.
        /// </summary>
        POWER_FORCE_TRIGGER_RESET = 0x80000000
    }
    [Flags]
    public enum PowerActionFlags : uint {
        POWER_ACTION_QUERY_ALLOWED = 0x00000001,
        POWER_ACTION_UI_ALLOWED = 0x00000002,
        POWER_ACTION_OVERRIDE_APPS = 0x00000004,
        /// <summary>
        /// The first three flags sit in the low bits and the last four in the top nibble, so any
        /// mix of them fits the one uint.
        /// </summary>
        POWER_ACTION_LIGHTEST_FIRST = 0x10000000,
        POWER_ACTION_LOCK_CONSOLE = 0x20000000,
        POWER_ACTION_DISABLE_WAKES = 0x40000000,
        POWER_ACTION_CRITICAL = 0x80000000
    }

    /// <summary>
    /// This is not a flags enum, so exactly one action is stored per value.
    /// </summary>
    public enum POWER_ACTION : uint {
        PowerActionNone = 0x00000000,
        PowerActionReserved = 0x00000001,
        PowerActionSleep = 0x00000002,
        PowerActionHibernate = 0x00000003,
        PowerActionShutdown = 0x00000004,
        PowerActionShutdownReset = 0x00000005,
        PowerActionShutdownOff = 0x00000006,
        PowerActionWarmEject = 0x00000007
    }

    /// <summary>
    /// The last three IDs lie outside the 0-5 range used by the standard schemes.
    /// </summary>
    public enum PowerSchemeID : uint {
        POWER_SCHEME_HOME_OFFICE_DESK = 0x00000000,
        POWER_SCHEME_PORTABLE_LAPTOP = 0x00000001,
        POWER_SCHEME_PRESENTATION = 0x00000002,
        POWER_SCHEME_ALWAYS_ON = 0x00000003,
        POWER_SCHEME_MINIMAL_POWER_MANAGEMENT = 0x00000004,
        POWER_SCHEME_MAX_BATTERY = 0x00000005,
        POWER_SCHEME_RALRALIO_WORKING = 0x485F,
        POWER_SCHEME_RALRALIO_SAVING = 0x4860,
        POWER_SCHEME_RALRALIO_TEST = 0x4861
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GLOBAL_POWER_POLICY {
        public GLOBAL_USER_POWER_POLICY UserPolicy;
        public GLOBAL_MACHINE_POWER_POLICY MachinePolicy;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct POWER_POLICY {
        public USER_POWER_POLICY user;
        public MACHINE_POWER_POLICY mach;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SYSTEM_POWER_LEVEL {
        /// <summary>
        /// Three Spare bytes follow the one-byte Enable flag, so BatteryLevel lands at offset 4.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool Enable;
        /// <summary>
        /// Marshals as exactly three inline bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Spare;
        public uint BatteryLevel;
        public POWER_ACTION_POLICY PowerPolicy;
        public SYSTEM_POWER_STATE MinSystemState;
    }

    /// <summary>
    /// Three 4-byte enum fields with no padding make this struct 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct POWER_ACTION_POLICY {
        public POWER_ACTION Action;
        public PowerActionFlags Flags;
        public PowerActionEventCode EventCode;
    }
}
