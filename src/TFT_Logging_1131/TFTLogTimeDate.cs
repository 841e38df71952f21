namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Time and date of a 1131 log memory, event or sector, one byte each as stored in the sector.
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
