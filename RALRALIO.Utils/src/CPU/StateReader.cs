/*
 * Reads processor state in two ways: the busiest processor's load from WMI performance data, and
 * the raw status model specific register whose index comes from the CPU given to the constructor.
 * StateWriter uses ReadStatusRegister as the starting point for its writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace RALRALIO.Utils.CPU
{
    public class StateReader
    {
        private struct CPULoad {
            public string cpuName;
            public UInt64 load;

            public CPULoad(string cpuName, UInt64 load) {
                this.cpuName = cpuName;
                this.load = load;
            }
        }

        private UInt32 StatusAddress;

        private ManagementObjectSearcher searcher;

        public StateReader(CPU cpu)
        {
            this.StatusAddress = cpu.StatusMSRIdx;
        }

        /// <summary>
        /// Made on first use, so that the status register can be read where WMI is missing.
        /// </summary>
        private ManagementObjectSearcher Searcher()
        {
            if (this.searcher == null)
            {
                ManagementScope scope = new ManagementScope("\\\\localhost\\root\\cimv2");
                ObjectQuery query = new ObjectQuery("select Name,PercentProcessorTime from Win32_PerfFormattedData_PerfOS_Processor where not Name='_Total'");
                this.searcher = new ManagementObjectSearcher(scope, query);
            }
            return this.searcher;
        }

        /// <summary>
        /// Takes the maximum over the per-processor loads, so loads of 12 and 80 give 80. With no
        /// processor rows, Max throws InvalidOperationException.
        /// </summary>
        public float ReadCPULoad()
        {
            return LoadPerCPU().Max(load => (float) load.load);
        }

        public ModelSpecificRegister ReadStatusRegister()
        {
            ModelSpecificRegister msr;
            ModelSpecificRegisterIO.ReadMSR(this.StatusAddress, out msr);
            return msr;
        }

        private List<CPULoad> LoadPerCPU()
        {
            List<CPULoad> cpuLoads = new List<CPULoad>();

            // Each call runs the query again through the cached searcher and disposes the returned
            // collection.
            using (var collection = Searcher().Get())
            foreach (var result in collection)
            {
                // The unboxing cast needs the property to hold a boxed UInt64, otherwise it throws
                // InvalidCastException.
                cpuLoads.Add(new CPULoad(result["Name"].ToString(), (UInt64) result.Properties["PercentProcessorTime"].Value));
            }

            return cpuLoads;
        }
    }
}
