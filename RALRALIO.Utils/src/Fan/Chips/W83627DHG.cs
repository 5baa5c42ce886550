/*
 * Drives the CPU fan and CPU temperature sensor of the W83627DHG hardware monitor through a
 * DeviceIO on ports 0x295 and 0x296. InitParams fills structs with register addresses, bit masks
 * and field values. The constructor hands copies of the cpuMon0 and cpuTemp sets to nested fan and
 * sensor classes, which turn the generic Fan and TempSensor operations into masked register reads
 * and writes.
 */
using System;
using RALRALIO.Utils.Fan;

namespace RALRALIO.Utils.Fan.Chips
{
    public class W83627DHG : HWMonitor
    {
        public W83627DHG() : base(0x295, 0x296)
        {
            // InitParams must run first. The structs are passed by value, so the fan and sensor
            // would otherwise get default field values, and later changes to these fields do not
            // reach them.
            this.InitParams();

            this.Fan = new W83627DHG_CPU_Fan(this.devIO, cpuMon0);
            this.Temp = new W83627DHG_CPU_TempSensor(this.devIO, cpuTemp);
        }

        /// <summary>
        /// Register numbers and bit fields for one fan output: where its duty is written, how PWM
        /// or DC output is chosen, where the two parts of the divisor exponent sit, how manual or
        /// automatic control is chosen, and where its count is read.
        /// </summary>
        public struct HwMonParams
        {
            public UInt32 dutyReg;
            public UInt32 outModeSelReg;

            public Byte outModeSelPWM;
            public Byte outModeSelDC;
            public UInt32 outModeSelMask;

            public UInt32 DivisorBitsLSBReg;
            public UInt32 DivisorBitsLSBMask;
            public UInt32 DivisorBitsMSBReg;
            public UInt32 DivisorBitsMSBMask;

            public UInt32 ManualModeReg;
            public UInt32 ManualModeMask;
            public UInt32 ManualMode;
            public UInt32 AutoMode;

            public UInt32 CPUFanCountReg;
        }

        /// <summary>
        /// Where one temperature reading lives: its bank and bank select field, the register with
        /// whole degrees, and, when NineBits is set, the register and bit holding an extra half
        /// degree.
        /// </summary>
        public struct TempSensorParams
        {
            public bool NineBits;

            public byte bank;
            public UInt32 bankSelReg;
            public UInt32 bankSelMask;

            public UInt32 tempMSBReg;
            public UInt32 tempLSBReg;
            public UInt32 tempLSBMask;
        }

        private TempSensorParams cpuTemp;
        private TempSensorParams sysTemp;
        private TempSensorParams auxTemp;

        private HwMonParams cpuMon0;
        private HwMonParams cpuMon1;

        private void InitParams()
        {
            cpuMon0 = new HwMonParams();

            cpuMon0.dutyReg = 0x03;
            cpuMon0.outModeSelReg = 0x04;
            cpuMon0.outModeSelMask = 0x02;
            cpuMon0.outModeSelPWM = 0x00;
            cpuMon0.outModeSelDC = 0x02;

            cpuMon0.DivisorBitsLSBReg = 0x47;
            cpuMon0.DivisorBitsLSBMask = 0xC0;
            cpuMon0.DivisorBitsMSBReg = 0x5D;
            cpuMon0.DivisorBitsMSBMask = 0x40;

            // 41 is 0x29, the register ReadRPM reads the count from.
            cpuMon0.CPUFanCountReg = 41;

            cpuMon0.ManualModeReg = 0x04;
            cpuMon0.ManualModeMask = 0x30;
            cpuMon0.ManualMode = 0x00;
            cpuMon0.AutoMode = 0x30;


            cpuMon1 = new HwMonParams();

            cpuMon1.dutyReg = 0x61;
            cpuMon1.outModeSelReg = 0x62;
            cpuMon1.outModeSelMask = 0x40;
            cpuMon1.outModeSelPWM = 0x00;
            cpuMon1.outModeSelDC = 0x40;

            cpuMon1.DivisorBitsLSBReg = 0x59;
            cpuMon1.DivisorBitsLSBMask = 0x3;
            cpuMon1.DivisorBitsMSBReg = 0x4C;
            cpuMon1.DivisorBitsMSBMask = 0x80;

            cpuMon1.CPUFanCountReg = 63;

            cpuMon1.ManualModeReg = 0x62;
            cpuMon1.ManualModeMask = 0x30;
            cpuMon1.ManualMode = 0x00;
            cpuMon1.AutoMode = 0x30;


            cpuTemp = new TempSensorParams();
            cpuTemp.NineBits = true;
            // cpuTemp reads bank 1 and auxTemp bank 2, both through the low three bits of register
            // 0x4E and at registers 0x50 and 0x51.
            cpuTemp.bank = 1;
            cpuTemp.bankSelReg = 0x4E;
            cpuTemp.bankSelMask = 0x7;
            cpuTemp.tempMSBReg = 0x50;
            cpuTemp.tempLSBReg = 0x51;
            cpuTemp.tempLSBMask = 0x80;

            auxTemp = new TempSensorParams();
            auxTemp.NineBits = true;
            auxTemp.bank = 2;
            auxTemp.bankSelReg = 0x4E;
            auxTemp.bankSelMask = 0x7;
            auxTemp.tempMSBReg = 0x50;
            auxTemp.tempLSBReg = 0x51;
            auxTemp.tempLSBMask = 0x80;

            sysTemp = new TempSensorParams();
            // sysTemp has no bank and no half degree bit, so only tempMSBReg is set.
            sysTemp.NineBits = false;
            sysTemp.tempMSBReg = 0x27;
        }

        public class W83627DHG_CPU_Fan : Fan
        {
            private HwMonParams prms;

            /// <summary>
            /// The base gets mode register 0x04, mask 0x30, manual value 0x00 and auto value 0x30,
            /// matching cpuMon0's mode fields. Setting IsPWM switches the output to PWM as soon as
            /// the fan is built.
            /// </summary>
            public W83627DHG_CPU_Fan(DeviceIO devIO, HwMonParams prms) : 
                base(devIO, 0x28, 0x29, 0x04, 0x30, 0x00, 0x30)
            {
                this.prms = prms;
                IsPWM = true;
            }

            /// <summary>
            /// Compares the masked output mode field with the PWM value. For cpuMon0, bit 1 of
            /// register 0x04 clear means PWM and set means DC.
            /// </summary>
            public Boolean IsPWM
            {
                get
                {
                    Byte selected;
                    this.devIO.InB(this.prms.outModeSelReg, out selected, this.prms.outModeSelMask);
                    return selected == this.prms.outModeSelPWM;
                }
                set
                {
                    var select = (value) ? this.prms.outModeSelPWM : this.prms.outModeSelDC;
                    this.devIO.OutB(this.prms.outModeSelReg, select, this.prms.outModeSelMask);
                }
            }

            /// <summary>
            /// The divisor exponent is split over two registers. The first two loops shift each
            /// read value right by its mask's trailing zero bits, so it sits at bit 0. The third
            /// loop shifts the high part left by the low field's width, two bits here. Low bits 01
            /// and high bit 1 give exponent 0b101 = 5 and divisor 32. Each mask must be a non-zero
            /// run of contiguous bits.
            /// </summary>
            private Byte Divisor()
            {  
                Byte divisorLSB;
                Byte divisorMSB;

                Byte divLSBMask = (Byte) this.prms.DivisorBitsLSBMask;
                Byte divMSBMask = (Byte) this.prms.DivisorBitsMSBMask;

                this.devIO.InB(this.prms.DivisorBitsLSBReg, out divisorLSB, divLSBMask);
                this.devIO.InB(this.prms.DivisorBitsMSBReg, out divisorMSB, divMSBMask);

                for (; divLSBMask % 2 == 0; divLSBMask >>= 1)
                {
                    divisorLSB = (Byte) (divisorLSB>>1);
                }
                for (; divMSBMask % 2 == 0; divMSBMask >>= 1)
                {
                    divisorMSB = (Byte) (divisorMSB>>1);
                }
                for (; divLSBMask % 2 != 0; divLSBMask >>= 1)
                {
                    divisorMSB = (Byte) (divisorMSB<<1);
                }

                var exponent = (Byte) (divisorMSB | divisorLSB);

                return (Byte) MathExtension.IntPow(2u, exponent); 
            }

            /// <summary>
            /// Count 135 with divisor 4 gives 1350000 / 540 = 2500 RPM. The product is an unsigned
            /// integer, so a count of 0 divides a double by zero and yields positive infinity.
            /// </summary>
            protected override Double tachoToRPM(UInt32 tacho)
            {
                return (1350000.0 / (tacho * Divisor()));
            }

            protected override void WriteDuty(Double duty)
            {
                Byte dutyReg;

                if (IsPWM)
                {
                    // Math.Round uses banker's rounding, so duty 0.5 gives 127.5 and then 128.
                    // Convert.ToByte throws OverflowException once the rounded value leaves 0 to
                    // 255.
                    dutyReg = Convert.ToByte(Math.Round(duty * 255));
                    this.devIO.OutB(this.prms.dutyReg, dutyReg);
                }
                else
                {
                    // In DC mode a 6-bit level sits in bits 2 to 7. Duty 1.0 rounds to 64, which
                    // is held at the top level 63, as shifting 64 left by 2 would wrap to 0.
                    dutyReg = (Byte) (Convert.ToByte(Math.Min(63, Math.Round(duty * 64))) << 2);
                    this.devIO.OutB(this.prms.dutyReg, dutyReg, 0xFC); // set bits 2..7
                }
            }

            protected override Double ReadDuty()
            {
                Byte dutyReg;
                // The whole register is read without a mask, and RegToDuty scales it according to
                // the current output mode.
                this.devIO.InB(this.prms.dutyReg, out dutyReg);

                return RegToDuty(dutyReg);
            }

            protected override Double ReadRPM()
            {
                Byte tacho;
                // The chip keeps an 8-bit count in one register, so this override replaces the
                // base's two-register read.
                this.devIO.InB(this.prms.CPUFanCountReg, out tacho);

                return this.tachoToRPM(tacho);
            }

            private Double RegToDuty(Byte reg)
            {
                if (this.IsPWM) // value in [0..255]
                {
                    return reg * 1.0/255.0;
                }
                else // value in [0..63]
                {
                    // DC levels are divided by 64 to match WriteDuty, so the top level 63 reads
                    // back as about 0.984, not 1.0.
                    return (reg >> 2) * 1.0 / 64.0;
                }


            }
        }

        private class W83627DHG_CPU_TempSensor : TempSensor
        {
            private TempSensorParams prms;

            public W83627DHG_CPU_TempSensor(DeviceIO devIO, TempSensorParams prms) : base(devIO, 0x19)
            {
                this.prms = prms;
            }

            public override Double Temperature
            {
                get
                {
                    // All reads happen while the sensor's bank is selected; WithBank restores the
                    // previous bank afterwards.
                    return this.WithBank(this.prms.bank,  () => {
                        Byte lsb, msb;
                        Byte lsbMask;
                        Double tempFrac;
                        Int32 temp;

                        if (this.prms.NineBits)
                        {
                            lsbMask = (Byte) this.prms.tempLSBMask;
                            this.devIO.InB(this.prms.tempLSBReg, out lsb, lsbMask);
                            this.devIO.InB(this.prms.tempMSBReg, out msb);

                            // The half degree bit is shifted down to bit 0, so a set bit gives a
                            // fraction of 0.5.
                            for (; lsbMask % 2 == 0; lsbMask >>= 1)
                            {
                                lsb = (Byte) (lsb>>1);
                            }

                            tempFrac = (lsb == 0) ? 0.0 : 0.5;

                            temp = msb;
                            // Treats the byte as two's complement: 246 gives (374 % 256) - 128 =
                            // -10, while 45 stays 45.
                            temp = ((temp + 128) % 256) - 128;

                            return temp + tempFrac;
                        }
                        else
                        {
                            Byte tempMsb;
                            this.devIO.InB(this.prms.tempMSBReg,  out tempMsb);

                            Int32 toBeSigned = tempMsb;
                            return ((toBeSigned + 128) % 256) - 128;                            
                        }
                    });
                }
            }

            private byte CurrentBank
            {
                get
                {
                    byte val;
                    this.devIO.InB(this.prms.bankSelReg, out val, this.prms.bankSelMask);
                    return val;
                }
                set
                {
                    this.devIO.OutB(this.prms.bankSelReg, value, this.prms.bankSelMask);
                }
            }

            /// <summary>
            /// Saves the bank select field, switches to bank, runs fcn and writes the saved bank
            /// back, so other code reading the chip finds the bank it left.
            /// </summary>
            private A WithBank<A>(Byte bank, Func<A> fcn)
            {
                Byte oldbank = this.CurrentBank;

                this.CurrentBank = bank;
                A ret = fcn();
                this.CurrentBank = oldbank;

                return ret;
            }
        }
    }
}
