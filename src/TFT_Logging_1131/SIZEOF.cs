namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Sizes in bytes of the fields read from a 1131 log.
    /// </summary>
    static class SIZEOF
    {
        public const int CHAR = 1;
        public const int USHORT = 2;
    }
}
