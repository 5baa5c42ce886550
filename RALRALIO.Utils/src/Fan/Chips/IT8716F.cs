/*
 * Sets up a monitor chip reached through the given index and data ports, sharing devIO between its
 * fan and temperature sensor. The fan converts tachometer counts to RPM and maps duty between
 * 0.0–1.0 and 0–63, writing only the bits inside the duty mask.
 */
using System;

namespace RALRALIO.Utils.Fan.Chips
{
    public class IT8716F : HWMonitor
    {
        public IT8716F() : base(0x295, 0x296)
        {
            Fan = new IT8716F_Fan(devIO);
            Temp = new IT8716F_TempSensor(devIO);
        }

        class IT8716F_Fan : Fan
        {
            uint dutyReg, dutyMask;
            public IT8716F_Fan(DeviceIO devIO)
                : base(devIO,
                    13, 24, 21, // tacho1LowReg, tacho1HighReg, dutyReg
                    128, 128, 0
                )
            {
                // 0x15 is the same register as the 21 given to the base constructor.
                dutyReg = 0x15;
                dutyMask = 0x7F;
            }

            protected override double tachoToRPM(uint tacho)
            {
                // A count of 675 gives 1000 RPM; a count of 0 gives positive infinity.
                return 1350000.0 / (tacho * 2);
            }

            protected override void WriteDuty(double duty)
            {
                devIO.OutB(dutyReg, DutyToReg(duty), dutyMask);
            }

            protected override double ReadDuty()
            {
                byte reg;
                devIO.InB(dutyReg, out reg, dutyMask);
                return RegToDuty(reg);
            }

            private double RegToDuty(byte reg) //duty: 0.0:1.0
            {
                return 1.0 * reg / 63.0;
            }

            private byte DutyToReg(double duty) //duty: 0.0:1.0
            {
                // Math.Round rounds half to even, so 0.5 gives 32; products outside 0–255 make
                // Convert.ToByte throw OverflowException.
                return Convert.ToByte(Math.Round(duty * 63));
            }
        }

        class IT8716F_TempSensor : TempSensor
        {
            public IT8716F_TempSensor(DeviceIO devIO) : base(devIO, 0x29) { }
        }
    }
}
