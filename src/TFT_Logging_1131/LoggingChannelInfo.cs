/*
 * Plain record for one channel entry of the log setup, filled field by field from its 32-byte
 * slot.
 */
namespace FirmwareTool.TFT_Logging_1131
{
    class LoggingChannelInfo
    {
        public const int ByteLength = 32;

        public ushort ChannelIndex;
        public ChannelType Number;
        public byte Trigger;
        public ushort TriggerDelta;
        public byte StatIndex;
        public byte LimitType;
        public ChannelTag Tag;
    }
}
