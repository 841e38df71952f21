/*
 * Holds a log start header: time and date, sequence number and item count.
 */
namespace FirmwareTool.TFT_Logging_1131
{
    internal class LogFile1131StartHeader
    {
        public const int ByteLength = 22;
        public LogHeaderTimeDate TimeDate;
        public ushort SeqNr;
        public uint NrOfItems;
    }
}
