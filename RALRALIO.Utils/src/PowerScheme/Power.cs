/*
 * Wraps the Windows power and waitable timer functions. They can hibernate the machine, reserve
 * the hibernation file, allow wake timers in the active power scheme, and arm or cancel a timer
 * that wakes the computer at a given time. SetWakeAt returns a timer handle, and
 * CancelWaitableTimer both cancels and closes it. Each handle should therefore go to
 * CancelWaitableTimer once. The native status codes are turned into bools, with 0 as success.
 */
using System;
using System.Runtime.InteropServices;

namespace RALRALIO.Utils.PowerScheme {
    /// <summary>
    /// Hibernation and wake timers through the Windows power and waitable-timer API.
    /// </summary>
    public class Power {
        /// <summary>
        /// Passed to CallNtPowerInformation as the information level, with a one-byte input.
        /// </summary>
        private const int SystemReserveHiberFile = 10;
        /// <summary>
        /// Not readonly, because the Power*ValueIndex calls take these GUIDs by ref, and a static
        /// readonly field cannot be passed by ref outside the static constructor.
        /// </summary>
        private static Guid SleepSubgroup = new Guid("238C9FA8-0AAD-41ED-83F4-97BE242C8F20");
        private static Guid AllowWakeTimers = new Guid("BD3B718A-0680-4D9D-8AB2-E1D2B4AC806D");

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateWaitableTimer(IntPtr timerAttributes, bool manualReset, string timerName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetWaitableTimer(IntPtr timer, [In] ref long dueTime, int period, IntPtr completionRoutine, IntPtr argToCompletionRoutine, bool resume);

        [DllImport("kernel32.dll", EntryPoint = "CancelWaitableTimer", SetLastError = true)]
        private static extern bool NativeCancelWaitableTimer(IntPtr timer);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr mem);

        [DllImport("powrprof.dll", SetLastError = true)]
        private static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

        [DllImport("powrprof.dll")]
        private static extern uint CallNtPowerInformation(int informationLevel, [In] ref byte inputBuffer, int inputBufferLength, IntPtr outputBuffer, int outputBufferLength);

        [DllImport("powrprof.dll")]
        private static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

        [DllImport("powrprof.dll")]
        private static extern uint PowerWriteACValueIndex(IntPtr rootPowerKey, IntPtr schemeGuid, [In] ref Guid subGroupOfPowerSettingsGuid, [In] ref Guid powerSettingGuid, uint acValueIndex);

        [DllImport("powrprof.dll")]
        private static extern uint PowerWriteDCValueIndex(IntPtr rootPowerKey, IntPtr schemeGuid, [In] ref Guid subGroupOfPowerSettingsGuid, [In] ref Guid powerSettingGuid, uint dcValueIndex);

        [DllImport("powrprof.dll")]
        private static extern uint PowerSetActiveScheme(IntPtr userRootPowerKey, IntPtr schemeGuid);

        public static bool Hibernate() {
            // true selects hibernation rather than sleep; disableWakeEvent false keeps wake
            // events, such as timers from SetWakeAt, able to wake the machine.
            return SetSuspendState(true, false, false);
        }

        public static bool EnableHibernate() {
            // The input byte 1 asks for the file to be reserved.
            byte reserve = 1;
            return CallNtPowerInformation(SystemReserveHiberFile, ref reserve, 1, IntPtr.Zero, 0) == 0;
        }

        /// <summary>
        /// Allows wake timers in the active power scheme, on mains and on battery.
        /// </summary>
        public static bool EnableWakeTimers() {
            IntPtr scheme;
            // On failure no GUID was allocated, so the function returns before the try and skips
            // LocalFree.
            if (PowerGetActiveScheme(IntPtr.Zero, out scheme) != 0)
                return false;
            try {
                // The value 1 is written for mains and for battery; && stops at the first nonzero
                // status, and PowerSetActiveScheme applies the scheme again so the new values take
                // effect.
                return PowerWriteACValueIndex(IntPtr.Zero, scheme, ref SleepSubgroup, ref AllowWakeTimers, 1) == 0
                    && PowerWriteDCValueIndex(IntPtr.Zero, scheme, ref SleepSubgroup, ref AllowWakeTimers, 1) == 0
                    && PowerSetActiveScheme(IntPtr.Zero, scheme) == 0;
            } finally {
                // PowerGetActiveScheme allocates the GUID for the caller; finally frees it on
                // every path, including exceptions.
                LocalFree(scheme);
            }
        }

        /// <summary>
        /// Arms a waitable timer that wakes the computer at the given local time; returns its handle.
        /// </summary>
        public static IntPtr SetWakeAt(DateTime time) {
            // An unnamed, manual-reset timer with default security.
            IntPtr timer = CreateWaitableTimer(IntPtr.Zero, true, null);
            // ToFileTime converts the local time to a UTC FILETIME; a positive due time means an
            // absolute moment, not a delay.
            long dueTime = time.ToFileTime();
            // A period of 0 fires once; resume true lets the timer wake the system from suspend or
            // hibernation.
            SetWaitableTimer(timer, ref dueTime, 0, IntPtr.Zero, IntPtr.Zero, true);
            return timer;
        }

        public static bool CancelWaitableTimer(IntPtr timer) {
            // The handle is closed whatever the cancel returns, so it is unusable afterwards; the
            // result reflects only the cancel.
            bool cancelled = NativeCancelWaitableTimer(timer);
            CloseHandle(timer);
            return cancelled;
        }
    }
}
