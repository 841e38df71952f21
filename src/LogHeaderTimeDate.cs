namespace FirmwareTool
{
    /// <summary>
    /// Time and date of a log file header, as the text written into it.
    /// </summary>
    struct LogHeaderTimeDate
    {
        public string Year;
        public string Month;
        public string Day;
        public string Hour;
        public string Minute;
        public string Second;
    }
}
