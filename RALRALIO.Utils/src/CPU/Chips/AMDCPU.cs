/*
 * Models a CPU whose P-states come from packed 32-bit words in a table keyed by brand string. A
 * transition first moves the VID to an offset value, then steps the FID to the goal, then steps
 * the VID to the goal's value. Each step is written on every core through the affinity controller.
 * After each write the code spins until the status register's pending bit clears, then sleeps for
 * a time taken from the goal state. FID steps follow rules that allow jumps from the lowest FID
 * only to a few portal FIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RALRALIO.Utils.CPU.Chips
{
    public class AMDCPU : CPU
    {
        /// <summary>
        /// Each packed word is split into fields by ParsePState when this static field is
        /// initialized.
        /// </summary>
        public static Dictionary<String, IEnumerable<PerformanceState>> PStateDict = new Dictionary<String, IEnumerable<PerformanceState>> { 
        {"Legacy AMDCPU\0",
            new List<PerformanceState>{ ParsePState(0xE8202A93), ParsePState(0xE8202AD2), ParsePState(0xE8202B50), ParsePState(0xE8202BCE), ParsePState(0xE8202C4C), ParsePState(0xE8202C82) }
        } };

        public override uint ControlMSRIdx { get { return 0xc0010041; } }
        public override uint StatusMSRIdx { get { return 0xc0010042; } }

        /// <summary>
        /// brandString must match a key exactly, trailing null character included, or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public AMDCPU(String brandString)
        {
            PStates = PStateDict[brandString];
        }

        /// <summary>
        /// Field layout of the packed word: FID bits 0–5, VID 6–10, VST 11–17, MVS 18–19, PLLT
        /// 20–26, RVO 28–29, IRT 30–31; bit 27 is ignored.
        /// </summary>
        private static PerformanceState ParsePState(uint pState)
        {
            uint fid = (pState & 0x0000003f) >> 0;
            uint vid = (pState & 0x000007c0) >> 6;
            uint vst = (pState & 0x0003f800) >> 11;
            uint mvs = (pState & 0x000c0000) >> 18;
            uint pllt = (pState & 0x07f00000) >> 20;
            uint rvo = (pState & 0x30000000) >> 28;
            uint irt = (pState & 0xc0000000) >> 30;
            return new PerformanceState(fid, vid, vst, mvs, pllt, rvo, irt);
        }

        public override void InternalPStateTransition(PerformanceState goal, StateReader reader, StateWriter writer, KernelAffinityController kac)
        {
            // Only an FID mismatch starts the sequence; if the FID already matches, nothing is
            // written even when the VID differs.
            if (CurrentFID(reader.ReadStatusRegister()) != goal.FID)
            {

                // The frequency change happens while the VID sits at the offset value; only
                // afterwards is the VID settled on the goal's value.
                uint rvoVID = RvoVID(goal, reader.ReadStatusRegister());
                MultipleVIDTransition(rvoVID, reader, writer, goal, kac);
                MultipleFIDTransition(goal.FID, reader, writer, goal, kac);
                MultipleVIDTransition(goal.VID, reader, writer, goal, kac);
            }

        }

        private void MultipleFIDTransition(uint goalFID, StateReader reader, StateWriter writer, PerformanceState pState, KernelAffinityController kac)
        {
            uint currentFID = CurrentFID(reader.ReadStatusRegister());
            while (currentFID != goalFID)
            {
                uint next = NextFID(currentFID, goalFID);
                Console.WriteLine("FID transition. Current FID: " + currentFID);
                    // next is declared inside the loop, so each closure captures that iteration's
                    // value.
                    kac.OnEachKernelDo(() => SingleFIDTransition(next, reader, writer, pState));
                currentFID = CurrentFID(reader.ReadStatusRegister());
            }
            Console.WriteLine("FID transition done. Current FID: "+ currentFID);
        }
        private void SingleFIDTransition(uint newFID, StateReader reader, StateWriter writer, PerformanceState pState)
        {
            writer.WriteCpuState(FIDTransform(newFID, pState));
            // Spins with no delay or timeout until bit 31 of the low word clears.
            do { } while (FidVidPending(reader.ReadStatusRegister()));
            TimeSpan waitTime = IsochronousReliefTime(pState.IRT);
            Thread.Sleep(waitTime);

        }
        private void MultipleVIDTransition(uint goalVID, StateReader reader, StateWriter writer, PerformanceState pState, KernelAffinityController kac)
        {
            uint currentVID = CurrentVID(reader.ReadStatusRegister());
            while (currentVID != goalVID)
            {
                // Every VID step, including the move to the offset VID, uses the goal state's MVS.
                uint next = NextVID(currentVID, goalVID, pState);
                kac.OnEachKernelDo(() => SingleVIDTransition(next, reader, writer, pState));
                currentVID = CurrentVID(reader.ReadStatusRegister());
            }
        }
        private void SingleVIDTransition(uint newVID, StateReader reader, StateWriter writer, PerformanceState pState)
        {
            writer.WriteCpuState(VIDTransform(newVID));
            do { } while (FidVidPending(reader.ReadStatusRegister()));
            TimeSpan waitTime = VoltageStabilizationTime(pState.VST);
            Thread.Sleep(waitTime);

        }



        /// <summary>
        /// The returned function builds the control value from the register it receives. Low word:
        /// FID in bits 0–5, that register's current VID from bit 8, bit 16 set. High word:
        /// PLLT×200. For example, FID 12 with VID 18 gives a low word of 0x1120C.
        /// </summary>
        public Func<ModelSpecificRegister, ModelSpecificRegister> FIDTransform(uint newFID, PerformanceState pState)
        {
            return (ModelSpecificRegister statusMSR) =>
            {
                uint l = 0;
                uint h = 0;
                l |= newFID;
                l |= CurrentVID(statusMSR) << 8;
                l |= (1 << 0x10);//initiate
                h |= StopGrantTimeOutCount(pState);
                return new ModelSpecificRegister(l, h);
            };
        }
        /// <summary>
        /// Keeps the given register's current FID, places the new VID from bit 8, sets bit 16 and
        /// puts a fixed 1 in the high word.
        /// </summary>
        public Func<ModelSpecificRegister, ModelSpecificRegister> VIDTransform(uint newVID)
        {
            return (ModelSpecificRegister statusMSR) =>
            {
                uint l = 0;
                uint h = 0;
                l |= CurrentFID(statusMSR);
                l |= newVID << 8;
                l |= (1 << 0x10);//initiate
                h |= 1;
                return new ModelSpecificRegister(l, h);

            };
        }

        public TimeSpan VoltageStabilizationTime(uint VST)
        {
            // A tick is 100 ns, so this is 20·VST microseconds: VST 5 gives 1000 ticks, which is
            // 100 µs.
            long vstTicks = 20 * VST * 10;
            return new TimeSpan(vstTicks);
        }

        /// Isochronous relief time
        private TimeSpan IsochronousReliefTime(uint IRT)
        {
            // Ten times 2^IRT microseconds: IRT 2 gives 400 ticks, which is 40 µs.
            long irtTicks = 10 * MathExtension.IntPow(2, IRT) * 10;
            return new TimeSpan(irtTicks);
        }

        private bool FidVidPending(ModelSpecificRegister statusMSR)
        {
            return (statusMSR.low >> 31) == 1;
        }
        private uint StopGrantTimeOutCount(PerformanceState pState)
        {
            return pState.PLLT * 200;
        }
        /// <summary>
        /// Moves toward the goal by the smaller of the remaining distance and 2^MVS, so it never
        /// overshoots: from 10 toward 3 with MVS 1, the next VID is 8.
        /// </summary>
        public uint NextVID(uint currentVID, uint goalVID, PerformanceState pState)
        {
            uint voltageSteps = MathExtension.AbsDiff(currentVID, goalVID);
            uint mvsSteps = MathExtension.IntPow(2, pState.MVS); //maximum
            uint steps = Math.Min(mvsSteps, voltageSteps);
            if (currentVID < goalVID)
            {
                return currentVID + steps;
            }
            else
            {
                return currentVID - steps;
            }
        }
        /// <summary>
        /// Going up, a step covers at most 2 FIDs, except from the lowest FID, which jumps to a
        /// portal (the goal if it is one, else the highest portal). Going down, a goal above the
        /// lowest is approached through the next lower table FID. The lowest FID is reached only
        /// from a portal. Example with lowest FID 0, moving from 14 to 0: the portals are 8 and 10,
        /// so 14 first heads for 10.
        /// </summary>
        private uint NextFID(uint currentFID, uint goalFID)
        {
            if (goalFID > currentFID)
            {
                if (LowestFID(currentFID))
                {
                    List<uint> availablePortals = PortalFIDsFromLow();
                    if (availablePortals.Contains(goalFID))
                    {
                        return goalFID;
                    }
                    else
                    {
                        return availablePortals.Max();
                    }
                }
                else
                {
                    return currentFID + Math.Min(2, goalFID - currentFID);
                }
            }
            else
            {
                if (!LowestFID(goalFID))
                    return PStates.Select(p => p.FID).Where(f => f < currentFID).Max();
                else
                {
                    if (PortalFIDsFromLow().Contains(currentFID))
                    {
                        return goalFID;
                    }
                    else
                    {
                        uint portal = PortalFIDsFromLow().Where(pFID => pFID < currentFID).Max();
                        return NextFID(currentFID, portal);
                    }
                }
            }
        }

        private bool LowestFID(uint FID)
        {
            return FID == LowPerformance.FID;
        }

        private bool HighestFID(uint FID)
        {
            return FID == HighPerformance.FID;
        }

        private List<uint> PortalFIDsFromLow()
        {
            // The portals are 2·lowest+8 and the FIDs 2 on either side, dropping the lower one
            // when the lowest FID is 0: lowest 0 gives {8, 10}, lowest 2 gives {10, 12, 14}.
            uint offset = 8 + 2 * LowPerformance.FID;
            if (offset == 8)
                return new List<uint>() { offset, offset + 2};
            else
                return new List<uint>() { offset - 2, offset, offset + 2 };
        }

        public uint RvoVID(PerformanceState goal, ModelSpecificRegister statusMSR)
        {
            uint currentVID = CurrentVID(statusMSR);
            uint lowerVID = currentVID < goal.VID ? currentVID : goal.VID;

            // Example: current VID 14, goal VID 18 and RVO 2 give 12, because the smaller VID code
            // is the base.
            return lowerVID - goal.RVO;
        }

        public override uint CurrentVID(ModelSpecificRegister statusMSR)
        {
            return statusMSR.high & 0x1F;
        }
        public override uint CurrentFID(ModelSpecificRegister statusMSR)
        {
            return statusMSR.low & 0x3F;
        }
        public override uint Mul2FID(double mul)
        {
            // Inverse of FID2Mul with truncation: 9.0 gives 10, and 9.2 also gives 10 because 10.4
            // is truncated.
            return (uint)((mul - 4) * 2);
        }
        public override double FID2Mul(uint fid)
        {
            // Half-multiplier steps from 4.0: FID 10 gives 9.0 and FID 11 gives 9.5.
            return ((double)fid / 2) + 4;
        }


    }
}
