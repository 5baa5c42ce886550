/*
 * Managed copies of Windows power policy structures, used to pass them to and from native code.
 * Each struct uses sequential layout with Pack = 1, so the marshaler adds no alignment padding of
 * its own. Native padding and fixed-size arrays are therefore spelled out as fields or as
 * ByValArray arrays with a SizeConst. This keeps every field at the native byte offset.
 */
using System.Runtime.InteropServices;

namespace RALRALIO.Utils.PowerScheme {
    /// <summary>
    /// The values follow the native numbering, and the uint base makes each field of this type four
    /// bytes in the structs.
    /// </summary>
    public enum SYSTEM_POWER_STATE : uint {
        PowerSystemUnspecified = 0,
        PowerSystemWorking = 1,
        PowerSystemSleeping1 = 2,
        PowerSystemSleeping2 = 3,
        PowerSystemSleeping3 = 4,
        PowerSystemHibernate = 5,
        PowerSystemShutdown = 6,
        PowerSystemMaximum = 7
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GLOBAL_USER_POWER_POLICY {
        public uint Revision;
        public POWER_ACTION_POLICY PowerButtonAc;
        public POWER_ACTION_POLICY PowerButtonDc;
        public POWER_ACTION_POLICY SleepButtonAc;
        public POWER_ACTION_POLICY SleepButtonDc;
        public POWER_ACTION_POLICY LidCloseAc;
        public POWER_ACTION_POLICY LidCloseDc;
        /// <summary>
        /// ByValArray with SizeConst 4 places four elements inline; assign an array of that length
        /// before the struct goes to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public SYSTEM_POWER_LEVEL[] DischargePolicy;
        public GlobalPowerPolicyFlags GlobalFlags;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GLOBAL_MACHINE_POWER_POLICY {
        public uint Revision;
        public SYSTEM_POWER_STATE LidOpenWakeAc;
        public SYSTEM_POWER_STATE LidOpenWakeDc;
        public uint BroadcastCapacityResolution;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USER_POWER_POLICY {
        public uint Revision;
        public POWER_ACTION_POLICY IdleAc;
        public POWER_ACTION_POLICY IdleDc;
        public uint IdleTimeoutAc;
        public uint IdleTimeoutDc;
        public byte IdleSensitivityAc;
        public byte IdleSensitivityDc;
        public ThrottlePolicy ThrottlePolicyAc;
        public ThrottlePolicy ThrottlePolicyDc;
        public SYSTEM_POWER_STATE MaxSleepAc;
        public SYSTEM_POWER_STATE MaxSleepDc;
        /// <summary>
        /// Two uints inline, which hold the offset of the timeout fields that follow.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public uint[] Reserved;
        public uint VideoTimeoutAc;
        public uint VideoTimeoutDc;
        public uint SpindownTimeoutAc;
        public uint SpindownTimeoutDc;
        /// <summary>
        /// Marshaled as a single byte instead of the default four-byte BOOL, so the byte fields
        /// after it keep their native offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool OptimizeForPowerAc;
        [MarshalAs(UnmanagedType.I1)]
        public bool OptimizeForPowerDc;
        public byte FanThrottleToleranceAc;
        public byte FanThrottleToleranceDc;
        public byte ForcedThrottleAc;
        public byte ForcedThrottleDc;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MACHINE_POWER_POLICY {
        public uint Revision;
        public SYSTEM_POWER_STATE MinSleepAc;
        public SYSTEM_POWER_STATE MinSleepDc;
        public SYSTEM_POWER_STATE ReducedLatencySleepAc;
        public SYSTEM_POWER_STATE ReducedLatencySleepDc;
        public uint DozeTimeoutAc;
        public uint DozeTimeoutDc;
        public uint DozeS4TimeoutAc;
        public uint DozeS4TimeoutDc;
        public byte MinThrottleAc;
        public byte MinThrottleDc;
        /// <summary>
        /// Explicit two-byte padding: with Pack = 1 nothing else would move OverThrottledAc past
        /// the two throttle bytes to its native offset.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] pad1;
        public POWER_ACTION_POLICY OverThrottledAc;
        public POWER_ACTION_POLICY OverThrottledDc;
    }
}
