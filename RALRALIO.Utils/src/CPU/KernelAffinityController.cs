/*
 * Runs a callback once on each logical processor by pinning the calling thread to one processor at
 * a time through the Win32 thread affinity mask, then restoring the mask it had before.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace RALRALIO.Utils.CPU
{
    public class KernelAffinityController
    {
        /// <summary>
        /// Milliseconds to sleep after changing the mask, giving the scheduler time to move the
        /// thread before the action runs.
        /// </summary>
        private const int dualWaitTime = 50;
        private int processorCount;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern UIntPtr SetThreadAffinityMask(IntPtr hThread, UIntPtr dwThreadAffinityMask);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GetCurrentThread();

        public KernelAffinityController()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new Exception("ThreadAffinityController only works on Windows NT 32 or later");
            processorCount = Environment.ProcessorCount;
        }

        public void OnEachKernelDo(Action action)
        {
            // With four processors the masks are 1, 2, 4 and 8.
            for (int i = 0; i < processorCount; i++)
            {
                // 1UL<<i is a 64-bit shift, so the mask covers processors 0 to 63.
                UIntPtr affinity = (UIntPtr)(1UL<<i);
                UIntPtr prevAffinity = SetThreadAffinityMask(GetCurrentThread(), affinity);

                Thread.Sleep(dualWaitTime);

                action();

                SetThreadAffinityMask(GetCurrentThread(), prevAffinity);
            }
        }
    }
}
