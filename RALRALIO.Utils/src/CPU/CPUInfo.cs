/*
 * Reads processor identity in two ways: by running CPUID through a native export, and by querying
 * WMI's Win32_Processor class. Every CPUID query goes through the private CPUID helper, which
 * packs the four returned registers into GeneralPurposeRegisters. The public readers then slice
 * bit fields out of those registers or turn them into ASCII text through UInt32ToString. The WMI
 * searcher is built once in the constructor and reused by each cpuProps call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace RALRALIO.Utils.CPU {
    public class CPUInfo {

        /// <summary>
        /// Created in the constructor and queried again on every cpuProps call.
        /// </summary>
        private ManagementObjectSearcher mos;
        private struct GeneralPurposeRegisters {
            public uint EAX { get; private set; }
            public uint EBX { get; private set; }
            public uint ECX { get; private set; }
            public uint EDX { get; private set; }

            /// <summary>
            /// Chaining to this() zero-initialises the struct first, which C# requires before
            /// auto-property setters can run inside a struct constructor.
            /// </summary>
            public GeneralPurposeRegisters(uint EAX, uint EBX, uint ECX, uint EDX) : this() {
                this.EAX = EAX;
                this.EBX = EBX;
                this.ECX = ECX;
                this.EDX = EDX;
            }
        }

        /// <summary>
        /// The export receives the leaf in opCode and writes the four register values through the
        /// pointers, so callers must pass valid addresses; the CPUID helper uses stack locals.
        /// </summary>
        [DllImport("ralralio.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "cpuid", SetLastError = true)]
        unsafe private static extern void DllCPUID(UInt32 opCode, UInt32* EAX, UInt32* EBX, UInt32* ECX, UInt32* EDX);

        public CPUInfo() {
            mos = new ManagementObjectSearcher("select * from Win32_Processor");
        }

        /// <summary>
        /// Leaves 0x80000002 to 0x80000004 each give 16 bytes, read in EAX, EBX, ECX, EDX order, so
        /// a supported result is 48 characters with any NUL padding kept; Core2Duo65nmCPU keys its
        /// table on such strings.
        /// </summary>
        public string ProcessorBrandString() {
            if (ProcessorBrandStringPossible()) {
                string ret = "";
                GeneralPurposeRegisters regs = CPUID(0x80000002);
                ret += UInt32ToString(regs.EAX)
                       + UInt32ToString(regs.EBX)
                       + UInt32ToString(regs.ECX)
                       + UInt32ToString(regs.EDX);
                regs = CPUID(0x80000003);
                ret += UInt32ToString(regs.EAX)
                       + UInt32ToString(regs.EBX)
                       + UInt32ToString(regs.ECX)
                       + UInt32ToString(regs.EDX);
                regs = CPUID(0x80000004);
                ret += UInt32ToString(regs.EAX)
                       + UInt32ToString(regs.EBX)
                       + UInt32ToString(regs.ECX)
                       + UInt32ToString(regs.EDX);
                return ret;
            } else {
                return "Processor brand string not supported by cpuid";
            }
        }

        /// <summary>
        /// Leaf 0 returns the vendor text split across EBX, EDX and ECX, in that order.
        /// </summary>
        public string CPUVendor() {
            var regs = CPUID(0x00000000);
            return UInt32ToString(regs.EBX) + UInt32ToString(regs.EDX) + UInt32ToString(regs.ECX);
        }

        /// <summary>
        /// This is bits 12-13 of leaf 1's EAX, and the two-bit mask keeps the value within 0-3.
        /// </summary>
        public string ProcessorType() {
            var regs = CPUID(0x00000001);
            UInt32 type = (regs.EAX >> 12) & Convert.ToUInt32("00000000000000000000000000000011", 2);
            switch (type) {
                case 0:
                    return "Original OEM processor";

                case 1:
                    return "OverDrive processor";

                case 2:
                    return "Dual processor";

                case 3:
                    return "Reserved";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Stepping, Model and Family read the base 4-bit fields of leaf 1's EAX (bits 0-3, 4-7 and
        /// 8-11) as hex: EAX 0x0001067A gives A, 7 and 6. RegularCpuIdInfoPossible tells whether
        /// leaf 1 exists.
        /// </summary>
        public string Stepping() {
            var regs = CPUID(0x00000001);
            return (regs.EAX & Convert.ToUInt32("00000000000000000000000000001111", 2)).ToString("X");
        }

        public string Model() {
            var regs = CPUID(0x00000001);
            return (((regs.EAX >> 4) & Convert.ToUInt32("00000000000000000000000000001111", 2))).ToString("X");
        }

        public string Family() {
            var regs = CPUID(0x00000001);
            return (((regs.EAX >> 8) & Convert.ToUInt32("00000000000000000000000000001111", 2))).ToString("X");
        }

        /// <summary>
        /// Flattens every property of every instance into "Name: value" lines, with NULL for null
        /// values, and disposes the collection afterwards.
        /// </summary>
        public IEnumerable<string> cpuProps() {
            var ret = new List<string>();
            using (var moc = mos.Get())
            foreach (var mo in moc) {
                var props = mo.Properties;
                foreach (var pdt in props) {
                    var val = pdt.Value == null ? "NULL" : pdt.Value.ToString();
                    ret.Add(pdt.Name + ": " + val);
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns a register into four ASCII characters in memory byte order: on little-endian hosts
        /// the low byte comes first, so 0x44434241 becomes "ABCD".
        /// </summary>
        private string UInt32ToString(UInt32 val) {
            byte b1 = (byte)((val & 0xff000000) >> 24);
            byte b2 = (byte)((val & 0x00ff0000) >> 16);
            byte b3 = (byte)((val & 0x0000ff00) >> 8);
            byte b4 = (byte)((val & 0x000000ff) >> 0);
            byte[] arr;
            if (BitConverter.IsLittleEndian) {
                arr = new byte[] { b4, b3, b2, b1 };
            } else {
                arr = new byte[] { b1, b2, b3, b4 };
            }
            return Encoding.ASCII.GetString(arr);
        }

        /// <summary>
        /// Leaf 0's EAX holds the highest standard leaf, so a value of at least 1 means leaf 1 can
        /// be queried.
        /// </summary>
        public bool RegularCpuIdInfoPossible() {
            return CPUID(0).EAX >= 1;
        }

        /// <summary>
        /// Leaf 0x80000000's EAX holds the highest extended leaf, and it must reach 0x80000004 for
        /// all three brand-string leaves to exist.
        /// </summary>
        public bool ProcessorBrandStringPossible() {
            return CPUID(0x80000000).EAX >= 0x80000004;
        }

        /// <summary>
        /// Each call runs the native query again, so nothing is cached.
        /// </summary>
        private GeneralPurposeRegisters CPUID(UInt32 opCode) {
            unsafe {
                UInt32 eax, ebx, ecx, edx;
                DllCPUID(opCode, &eax, &ebx, &ecx, &edx);
                return new GeneralPurposeRegisters(eax, ebx, ecx, edx);
            }    
        }


    }
}
