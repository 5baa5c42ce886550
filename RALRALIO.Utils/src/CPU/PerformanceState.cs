namespace RALRALIO.Utils.CPU
{
    /// <summary>
    /// One processor performance level; all fields are the raw bit fields unpacked from the 32-bit
    /// state value, not physical units.
    /// </summary>
    public struct PerformanceState
    {
        public uint FID { get; private set; } //frequency control
        public uint VID { get; private set; } //voltage control
        public uint VST { get; private set; } //voltage stabilization time
        public uint MVS { get; private set; } //maximum voltage step
        public uint PLLT { get; private set; } //pll phase lock time 
        public uint RVO { get; private set; } //relative voltage offset
        public uint IRT { get; private set; } //Isochronous relief time

        /// <summary>
        /// Chaining to this() is required before a struct constructor may set auto-properties.
        /// </summary>
        public PerformanceState(uint FID, uint VID, uint VST, uint MVS, uint PLLT, uint RVO, uint IRT)
            : this()
        {
            this.FID = FID;
            this.VID = VID;
            this.VST = VST;
            this.MVS = MVS;
            this.PLLT = PLLT;
            this.RVO = RVO;
            this.IRT = IRT;
        }
    }
}
