/*
 * Reads a temperature as one raw byte from a device register.
 */
namespace RALRALIO.Utils.Fan {
    public class TempSensor {
        protected DeviceIO devIO;

        readonly uint tempReg;

        public TempSensor(DeviceIO devIO, uint tempReg) {
            this.devIO = devIO;
            this.tempReg = tempReg;
        }

        public virtual double Temperature {
            get {
                byte val;
                devIO.InB(tempReg, out val);
                // Returned unscaled, so always 0 to 255; subclasses may override to convert it.
                return val;
            }
        }
    }
}
