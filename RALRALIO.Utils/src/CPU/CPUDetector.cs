/*
 * Picks the CPU model class that matches the running processor from CPUInfo's vendor and brand
 * strings. The constructor refuses to build a detector when the needed cpuid leaf or the brand
 * string is unavailable, so DetectCPU can read both without further checks.
 */
using System;
using RALRALIO.Utils.CPU.Chips;

namespace RALRALIO.Utils.CPU
{
    public class CPUDetector
    {
        private CPUInfo info;

        public CPUDetector()
        {
            this.info = new CPUInfo();

            if (!CpuIdDetectionPossible())
            {
                throw new Exception("Cannot properly detect cpu, cpuid x86 instruction does not support eax=1, or does not support processor brand string.");
            }
        }

        private bool CpuIdDetectionPossible()
        {
            return info.RegularCpuIdInfoPossible() && info.ProcessorBrandStringPossible();
        }

        /// <summary>
        /// Returns true only for an Intel or AMD brand string that is a key of that model's
        /// PStateDict. The brand must match exactly, so any other brand or vendor gives false with
        /// cpu set to null.
        /// </summary>
        public bool DetectCPU(out CPU cpu)
        {
            string vendor = info.CPUVendor();

            if ("GenuineIntel".Equals(vendor))
            {
                string brand = info.ProcessorBrandString();

                if (Core2Duo65nmCPU.PStateDict.ContainsKey(brand))
                {
                    cpu = new Core2Duo65nmCPU(info.ProcessorBrandString());
                    return true;
                }
                else
                {
                    cpu = null;
                    return false;
                }
            }
            else if ("AuthenticAMD".Equals(vendor))
            {                
                string brand = info.ProcessorBrandString();

                if (AMDCPU.PStateDict.ContainsKey(brand))
                {
                    cpu = new AMDCPU(brand);
                    return true;
                }
                else
                {
                    cpu = null;
                    return false;
                }
            }
            cpu = null;
            return false;
        }
    }
}
