/*
 * Holds one logged item's header fields; ByteLength counts the 8 bytes of numeric fields, and
 * VarName takes ByteLengthStr (50) more.
 */
namespace FirmwareTool.TFT_Logging_1131
{
    internal class LogFile1131ItemHeader
    {
        public const int ByteLength = 8;
        public const int ByteLengthStr = 50;
        public ushort usIndexNr;
        public byte nArrayStart;
        public byte nArrayEnd;
        public byte nNrOfDec;
        public byte nType;
        public ushort Deviation;
        public Log1131HeaderText VarName = new Log1131HeaderText("");
    }
}
