using System;

namespace RALRALIO.Utils.Fan.Chips
{
    /// <summary>
    /// Fintek F71862FG monitor on index port 0x295 and data port 0x296: fan 1 and temperature 1.
    /// </summary>
    public class F71862 : HWMonitor
    {
        public F71862() : base(0x295, 0x296)
        {
            Fan = new F71862_Fan(devIO);
            Temp = new TempSensor(devIO, 0x72);
        }

        class F71862_Fan : Fan
        {
            const uint dutyReg = 0xA3;

            public F71862_Fan(DeviceIO devIO)
                : base(devIO,
                    0xA1, 0xA0, 0x96, // tachoLSBReg, tachoMSBReg, fan mode register
                    0x03, 0x03, 0x01  // fan 1 mode bits: manual duty, automatic duty
                )
            {
            }

            protected override double tachoToRPM(uint tacho)
            {
                return 1500000.0 / tacho;
            }

            protected override void WriteDuty(double duty)
            {
                devIO.OutB(dutyReg, Convert.ToByte(Math.Round(duty * 255)));
            }

            protected override double ReadDuty()
            {
                byte reg;
                devIO.InB(dutyReg, out reg);
                return reg / 255.0;
            }
        }
    }
}
