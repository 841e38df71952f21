namespace FirmwareTool
{
    /// <summary>
    /// Processor, board and channel that identify a logged channel.
    /// </summary>
    struct ChannelType
    {
        public byte ProcessorNumber;
        public byte BoardNumber;
        public byte ChannelNumber;
    }
}
