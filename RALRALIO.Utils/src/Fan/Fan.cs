/*
 * The shared part of a hardware monitor fan. The public RPM and Duty properties forward to hooks
 * that each chip class overrides. The manual or automatic control mode is read and written here
 * through the mode register and mask given to the constructor.
 */
using System;

namespace RALRALIO.Utils.Fan
{
    public abstract class Fan
    {
        protected DeviceIO devIO;

        public Double RPM
        {
            get
            {
                return this.ReadRPM();
            }
        }

        public Double Duty
        {
            set
            {
                this.WriteDuty(value);
            }

            get
            {
                return ReadDuty();
            }
        }

        public Boolean IsManualDuty
        {
            get
            {
                // Compares the masked mode bits with the manual value. A field holding neither the
                // manual nor the automatic value also reads as false.
                return this.manualMode == this.ReadMode();
            }
            set
            {
                var mode = (value) ? manualMode : autoMode;
                this.devIO.OutB(this.fanModeReg, mode, this.modeMask);
            }
        }

        public Byte ReadMode()
        {
            Byte mode;
            devIO.InB(this.fanModeReg, out mode, this.modeMask);
            return mode;
        }

        private uint tachoLSBReg;
        private uint tachoMSBReg;
        private uint fanModeReg;

        private uint modeMask;
        private uint manualMode;
        private uint autoMode;

        public Fan(DeviceIO hwMonIO, uint tachoLSBReg, uint tachoMSBReg, uint fanModeReg, uint modeMask, uint manualMode, uint autoMode)
        {
            this.devIO = hwMonIO;
            this.tachoLSBReg = tachoLSBReg;
            this.tachoMSBReg = tachoMSBReg;
            this.fanModeReg = fanModeReg;
            this.modeMask = modeMask;
            this.manualMode = manualMode;
            this.autoMode = autoMode;
        }
      
        protected virtual Double ReadRPM()
        {
            Byte rpmMSB, rpmLSB;
            this.devIO.InB(this.tachoMSBReg, out rpmMSB);
            this.devIO.InB(this.tachoLSBReg, out rpmLSB);

            // The cast comes before the shift, so MSB 0x01 and LSB 0x2C give 0x012C = 300.
            UInt32 tachoBits = (UInt32) rpmMSB << 8 | rpmLSB;

            return this.tachoToRPM(tachoBits);
        }

        /// <summary>
        /// Turns a raw count into revolutions per minute; each chip class supplies its own formula.
        /// </summary>
        protected abstract Double tachoToRPM(UInt32 tacho);

        protected abstract Double ReadDuty();

        protected abstract void WriteDuty(Double duty);
    }
}
