using System;
using System.Linq;

namespace RALRALIO.Utils.Fan
{
    public class DeviceIO
    {
        /// <summary>
        /// Lock is static, so index/data port pairs are never interleaved across any DeviceIO
        /// instance.
        /// </summary>
        private static readonly Object locker = new Object();
        private readonly UInt16 indexPort, dataPort;

        public DeviceIO(UInt16 indexPort, UInt16 dataPort)
        {
            this.indexPort = indexPort;
            this.dataPort = dataPort;
        }

        public bool OutB(uint reg, uint val) //byte..
        {
            bool success;
            lock (locker)
            {
                success = PortIO.WriteByte(this.indexPort, Convert.ToByte(reg));
                success &= PortIO.WriteByte(this.dataPort, Convert.ToByte(val));
            }
            return success;
        }
        /// <summary>
        /// Read-modify-write: bits outside mask keep their read value, bits inside come from val.
        /// The read and write are locked together, so no other writer slips between them.
        /// </summary>
        public bool OutB(uint reg, uint val, uint mask)
        {
            lock (locker)
            {
                byte oldVal;
                byte byteMask = Convert.ToByte(mask);
                bool success = InB(reg, out oldVal); //read old data and mask it 
                byte keptBits = (byte)(~byteMask & oldVal);//clear new masked value before ored
                byte newBits = (byte)(Convert.ToByte(val) & byteMask);  //new val AND mask (bits in new val which we want to write)
                success &= OutB(reg, (uint)(keptBits | newBits));//write new value to output
                return success;
            }
        }

        /// <summary>
        /// Read data from port based on 16-bit index.
        /// </summary>
        public bool InS(uint reg, out UInt16 val)
        {
            byte b0, b1;
            // Convert.ToByte throws if reg or reg + 1 exceeds 255.
            byte index0 = Convert.ToByte(reg); //index operator recognizes given number as a byte value
            byte index1 = Convert.ToByte(reg + 1);
            bool success = InB(index0, out b0);
            success &= InB(index1, out b1);
            // First register is the high byte: 0x12 then 0x34 yields 0x1234.
            val = (UInt16)((uint)b0 << 8 | b1);
            return success;
        }
        public bool InB(uint reg, out byte val)
        {
            bool success;
            lock (locker)
            {
                success = PortIO.WriteByte(indexPort, Convert.ToByte(reg));
                success &= PortIO.ReadByte(dataPort, out val);
            }
            return success;
        }
        public bool InB(uint reg, out byte val, uint mask)
        {
            bool success = InB(reg, out val);
            val = (byte)(val & mask);
            return success;
        }

    }
}
