namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// The header values of one TFT log sector.
    /// </summary>
    struct TFTLogSectorHeader
    {
        public ushort SequenceNumber;
        public uint AlarmLogChannelCount;
        public ushort AlarmLogCRC;
        public uint EventLogChannelCount;
        public ushort EventLogCRC;
        public uint TotalLogChannelCount;
    }
}
