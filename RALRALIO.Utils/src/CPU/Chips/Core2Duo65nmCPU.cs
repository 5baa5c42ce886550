/*
 * Models one processor family whose performance states are picked by brand string and applied by
 * rewriting a model-specific register. The constructor looks up PStates by the exact brand string,
 * so a string that isn't listed throws KeyNotFoundException. A transition passes the writer a
 * function from FIDVIDtransformer that takes a register value and returns it with new FID and VID
 * fields. Mul2FID and FID2Mul convert between multipliers and FID codes.
 */
using System;
using System.Collections.Generic;

namespace RALRALIO.Utils.CPU.Chips {
    public class Core2Duo65nmCPU : CPU {

        public override uint ControlMSRIdx { get { return (0x199); } }
        public override uint StatusMSRIdx { get { return (0x198); } }
        /// <summary>
        /// Keys must match ProcessorBrandString output exactly, including inner spaces and the
        /// trailing NUL. Values such as 0x49 and 0x4B have the 0x40 bit set, the bit Mul2FID and
        /// FID2Mul use for a half-step multiplier.
        /// </summary>
        public static Dictionary<string, IEnumerable<PerformanceState>> PStateDict = new Dictionary<string, IEnumerable<PerformanceState>>() {
            {"Intel(R) Core(TM)2 Duo CPU     E4600  @ 2.40GHz\0", new List<PerformanceState>() {
                new PerformanceState(6, 29, 0, 0, 0, 0, 0),
                new PerformanceState(8, 31, 0, 0, 0, 0, 0),
                new PerformanceState(10, 32, 0, 0, 0, 0, 0),
                new PerformanceState(12, 33, 0, 0, 0, 0, 0)
            }},
            {"Intel(R) Core(TM)2 Duo CPU     E7200  @ 2.53GHz\0", new List<PerformanceState>() {
                new PerformanceState(6, 26, 0, 0, 0, 0, 0), 
                new PerformanceState(7, 28, 0, 0, 0, 0, 0), 
                new PerformanceState(8, 30, 0, 0, 0, 0, 0), 
                new PerformanceState(0x49, 32, 0, 0, 0, 0, 0)
            }},
            {"Intel(R) Core(TM)2 Duo CPU     E7300  @ 2.66GHz\0", new List<PerformanceState>() {
                new PerformanceState( 6, 26, 0, 0, 0, 0, 0), 
                new PerformanceState( 7, 27, 0, 0, 0, 0, 0), 
                new PerformanceState( 8, 28, 0, 0, 0, 0, 0), 
                new PerformanceState( 9, 29, 0, 0, 0, 0, 0), 
                new PerformanceState(10, 29, 0, 0, 0, 0, 0)
            }},
            {"Intel(R) Core(TM)2 Duo CPU     E7500  @ 2.93GHz\0", new List<PerformanceState>() {
                new PerformanceState( 6, 22, 0, 0, 0, 0, 0), 
                new PerformanceState( 7, 25, 0, 0, 0, 0, 0), 
                new PerformanceState( 8, 27, 0, 0, 0, 0, 0), 
                new PerformanceState( 9, 30, 0, 0, 0, 0, 0), 
                new PerformanceState(10, 32, 0, 0, 0, 0, 0), 
                new PerformanceState(11, 34, 0, 0, 0, 0, 0)
            }},
            {"Intel(R) Core(TM)2 Duo CPU     E7600  @ 3.06GHz\0", new List<PerformanceState>() {
                new PerformanceState( 6, 22, 0, 0, 0, 0, 0), 
                new PerformanceState( 8, 28, 0, 0, 0, 0, 0), 
                new PerformanceState(0x4B, 37, 0, 0, 0, 0, 0)
            }},
            {"Intel(R) Core(TM)2 CPU          6420  @ 2.13GHz\0", new List<PerformanceState>() {
                new PerformanceState(8, 20, 0, 0, 0, 0, 0), 
            }}
        };

        public Core2Duo65nmCPU(string brandString) {
            PStates = PStateDict[brandString];
        }

        public override void InternalPStateTransition(PerformanceState goal,
                                                      StateReader reader,
                                                      StateWriter writer,
                                                      KernelAffinityController kac) {
            // One transformer, built from the goal's FID and VID, is handed to kac.OnEachKernelDo
            // inside the action.
            kac.OnEachKernelDo(() => writer.WriteCpuState(FIDVIDtransformer(goal.FID, goal.VID)));
        }

        /// <summary>
        /// Keeps the upper 16 bits of the given low word and all of the high word, then puts newFID
        /// in bits 8-15 and newVID below them: FID 8 with VID 30 gives low 16 bits of 0x081E. Each
        /// value must fit in 8 bits, because neither is masked.
        /// </summary>
        public Func<ModelSpecificRegister, ModelSpecificRegister> FIDVIDtransformer(uint newFID, uint newVID) {
            return (statusMSR) => {
                uint low = 0x0;
                uint high = 0x0;
                low = (statusMSR.low & 0xFFFF0000) | (newFID << 8 | newVID);
                high |= statusMSR.high;
                return (new ModelSpecificRegister(low, high));
            };
        }

        /// <summary>
        /// The comparison is strict, so a difference exactly equal to delta does not count as
        /// equal.
        /// </summary>
        private bool deltaEquals(double a, double b, double delta) {
            return Math.Abs(a - b) < delta;
        }

        /// <summary>
        /// The whole part becomes the FID, and any fraction above the 1e-3 tolerance sets the 0x40
        /// bit: 9.5 gives 0x49, 9.0 gives 9, and 9.3 also gives 0x49.
        /// </summary>
        public override uint Mul2FID(double mul) {
            uint flo = (uint)(Math.Floor(mul));
            uint extra = (deltaEquals(mul - flo, 0.0, 1e-3)) ? 0u : 0x40u;
            return (flo | extra);
        }

        /// <summary>
        /// Clears the 0x40 bit and adds 0.5 if it was set, so 0x49 returns 9.5.
        /// </summary>
        public override double FID2Mul(uint fid) {
            uint extraMask = 0x40;
            bool hasExtra = (fid & extraMask) == extraMask;
            uint flo = fid & (~extraMask);
            double extra = (hasExtra) ? (0.5) : (0.0);
            return flo + extra;
        }

        public override uint CurrentVID(ModelSpecificRegister statusMSR) {
            return (statusMSR.low & 0x3F);
        }

        /// <summary>
        /// Bits 8-15 are returned whole, so the 0x40 half bit stays in the value for FID2Mul to
        /// decode.
        /// </summary>
        public override uint CurrentFID(ModelSpecificRegister statusMSR) {
            return ((statusMSR.low >> 8) & 0xFF);
        }
    }
}
