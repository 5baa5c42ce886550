/*
 * Describes Super I/O chips and chip families for detection. Each Has flag tells whether the
 * optional value beside it is set, since value-type fields such as ushort and byte cannot be null.
 */
using System;
using System.Collections.Generic;

namespace RALRALIO.Utils.Fan {
    public struct SuperIOChip {
        public string Name;
        public ushort DevID;
        public bool HasDriver;
        public string Driver;
        public bool HasLogDev;
        public byte LogDev;
        public bool HasFeatures;
        public SuperIODetection.SuperIOChipFeatures Features;
        public bool HasDevIDMask;
        public ushort DevIDMask;
        public bool HasCheck;
        public Func<ushort, ushort, bool> Check;
    }

    public struct SuperIOFamily {
        public string Family;
        public Dictionary<ushort, List<byte>> Enter;
        public List<SuperIOChip> Chips;
        /// <summary>
        /// Read only when HasGuess is true.
        /// </summary>
        public ushort Guess;
        public bool HasGuess;
        public bool HasNonStandard;
        public Func<ushort, ushort, List<SuperIOChip>, bool> NonStandardDetect;
        public List<SuperIOChip> NonStandardChips;
    };
}
