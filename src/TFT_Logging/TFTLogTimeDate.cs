namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// Time and date of a log memory or event, one byte each as stored in the sector.
    /// </summary>
    struct TFTLogTimeDate
    {
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;
        public byte CentiSecond;
        public byte TimeValid;
    }
}
