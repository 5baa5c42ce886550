/*
 * The base of each chip class. It owns the DeviceIO built from the chip's index and data ports,
 * and subclasses set Fan and Temp through the protected setters, as W83627DHG does in its
 * constructor.
 */
using System;

namespace RALRALIO.Utils.Fan
{
    public abstract class HWMonitor
    {
        private Fan fan;
        private TempSensor temp;


        public Fan Fan
        {
            get { return this.fan; }
            protected set { this.fan = value; }
        }


        public TempSensor Temp
        {
            get { return this.temp; }
            protected set { this.temp = value; }
        }

        protected DeviceIO devIO;

        public HWMonitor(UInt16 indexPort, UInt16 dataPort)
        {
            this.devIO = new DeviceIO(indexPort, dataPort);
        }

    }
}
