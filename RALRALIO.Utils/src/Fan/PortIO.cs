/*
 * Wraps the native byte port exports so callers get a bool result and a managed out value instead
 * of passing a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace RALRALIO.Utils.Fan
{
    /// <summary>
    /// Single-byte port access through the native ralralio.dll exports.
    /// </summary>
    class PortIO
    {
        [DllImport("ralralio.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private unsafe static extern bool read_port_b(UInt16 port, Byte* val);

        [DllImport("ralralio.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool write_port_b(UInt16 port, Byte val);

        public unsafe static bool ReadByte(UInt16 port, out Byte val)
        {
            // The byte is copied to val whatever the call returns, so callers should use it only
            // when ReadByte returns true.
            Byte read;
            var success = PortIO.read_port_b(port, &read);
            val = read;
            return success;
        }

        public static bool WriteByte(UInt16 port, Byte val)
        {
            return PortIO.write_port_b(port, val);
        }
    }
}
