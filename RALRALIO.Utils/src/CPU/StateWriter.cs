/*
 * Changes CPU state by read-modify-write: reads the status register through the shared
 * StateReader, passes it to the caller's transformer, and writes the result to the control MSR
 * index, returning WriteMSR's result.
 */
using System;

namespace RALRALIO.Utils.CPU
{
    public class StateWriter
    {
        private UInt32 ControlAddress;

        private StateReader reader;

        public StateWriter(CPU cpu, StateReader reader)
        {
            this.ControlAddress = cpu.ControlMSRIdx;
            this.reader = reader;
        }

        public Boolean WriteCpuState(Func<ModelSpecificRegister, ModelSpecificRegister> transformer)
        {
            var cur = this.reader.ReadStatusRegister();
            var next = transformer(cur);
            return ModelSpecificRegisterIO.WriteMSR(this.ControlAddress, next);
        }
    }
}
