namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// The header values of one 1131 log sector.
    /// </summary>
    struct TFTLog1131SectorHeader
    {
        public ushort SequenceNumber;
        public uint NumberOfItemsCount;
        public TFTLogTimeDate CurTimeDate;
    }
}
