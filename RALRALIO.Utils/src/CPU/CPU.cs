/*
 * Abstract model of a processor's performance states. A subclass supplies the state list, the
 * register decoding, the FID-to-multiplier conversion and the transition steps. The base ranks
 * states by multiplier to find the slowest and fastest. PStateTransition runs the subclass's
 * transition, reads the status register once, and raises PStateTransitionFinished with the
 * resulting multiplier and its share of the maximum.
 */
using System.Collections.Generic;
using System.Linq;

namespace RALRALIO.Utils.CPU
{
    public abstract class CPU
    {
        public delegate void PStateTransitionFinishedHandler(double newMul, double newMulPct);
        /// <summary>
        /// Private backing field lets PStateTransition invoke the handlers directly; the public
        /// event only forwards subscriptions to it.
        /// </summary>
        private event PStateTransitionFinishedHandler pStateTransitionFinished;
        public event PStateTransitionFinishedHandler PStateTransitionFinished
        {
            add { pStateTransitionFinished += value; }
            remove { pStateTransitionFinished -= value; }
        }

        public abstract uint ControlMSRIdx { get; }
        public abstract uint StatusMSRIdx { get; }

        public CPU()
        {
            //make sure pStateTransitionFinished is not empty when we want to call it.
            this.PStateTransitionFinished += DoubleDoubleNOP;
        }

        public double MaxMultiplier { get { return FID2Mul(HighPerformance.FID); } }
        public double MinMultiplier { get { return FID2Mul(LowPerformance.FID); } }
        public PerformanceState LowPerformance
        {
            get
            {
                // The sort by multiplier is stable, so ties keep list order; an empty PStates
                // makes First throw InvalidOperationException.
                return PStates.OrderBy(pState => FID2Mul(pState.FID)).First();
            }
        }
        public PerformanceState HighPerformance
        {
            get
            {
                return PStates.OrderByDescending(pState => FID2Mul(pState.FID)).First();
            }
        }

        public double CurrentMultiplier(ModelSpecificRegister statusMSR)
        {
            return FID2Mul(CurrentFID(statusMSR));
        }

        /// <summary>
        /// Compares an integer against the double range: with a range of 6.0 to 9.5, 9 passes and
        /// 10 fails.
        /// </summary>
        public bool IsValidMultiplier(uint mul)
        {
            return (mul >= MinMultiplier) && (mul <= MaxMultiplier);
        }

        public void PStateTransition(PerformanceState goal, StateReader reader, StateWriter writer, KernelAffinityController kac)
        {
            InternalPStateTransition(goal, reader, writer, kac);
            double mul = CurrentMultiplier(reader.ReadStatusRegister());
            // The second argument is the fraction of maximum, so multiplier 6.0 against a maximum
            // of 12.0 gives 0.5.
            pStateTransitionFinished(mul, mul / MaxMultiplier);
        }

        public abstract void InternalPStateTransition(PerformanceState goal, StateReader reader, StateWriter writer, KernelAffinityController kac);
        public IEnumerable<PerformanceState> PStates { get; protected set; }

        public abstract uint CurrentVID(ModelSpecificRegister statusMSR);
        public abstract uint CurrentFID(ModelSpecificRegister statusMSR);

        public abstract uint Mul2FID(double mul);
        public abstract double FID2Mul(uint fid);

        public void DoubleDoubleNOP(double newMul, double newMulPct){}
    }
}
