/*
 * Reads and writes a 64-bit model specific register through two native exports that pass it as low
 * and high 32-bit halves. ReadMSR hands the addresses of two locals to the export and packs them
 * into the struct. WriteMSR unpacks the struct again.
 */
using System;
using System.Runtime.InteropServices;

namespace RALRALIO.Utils.CPU
{
    /// <summary>
    /// A 64-bit model specific register as its low and high 32-bit halves.
    /// </summary>
    public struct ModelSpecificRegister
    {
        public uint low;
        public uint high;

        public ModelSpecificRegister(uint low, uint high)
        {
            this.low = low;
            this.high = high;
        }
    }

    /// <summary>
    /// MSR access through the native ralralio.dll exports.
    /// </summary>
    public class ModelSpecificRegisterIO
    {
        /// <summary>
        /// SetLastError lets a caller read the native error code through Marshal.GetLastWin32Error
        /// after a false return.
        /// </summary>
        [DllImport("ralralio.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "read_msr", SetLastError = true)]
        private static unsafe extern bool DllReadMSR(UInt32 index, UInt32* low, UInt32* high);

        [DllImport("ralralio.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "write_msr", SetLastError = true)]
        private static extern bool DllWriteMSR(UInt32 index, UInt32 low, UInt32 high);

        /// <summary>
        /// The struct is built whether the call succeeded or not, so only the returned bool tells
        /// whether its halves hold a register value.
        /// </summary>
        public static unsafe bool ReadMSR(uint index, out ModelSpecificRegister msr)
        {
            UInt32 low, high;
            bool success = DllReadMSR(index, &low, &high);
            msr = new ModelSpecificRegister(low, high);
            return success;
        }

        public static bool WriteMSR(uint index, ModelSpecificRegister msr)
        {
            return DllWriteMSR(index, msr.low, msr.high);
        }
    }
}
