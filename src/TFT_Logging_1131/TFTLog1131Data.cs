namespace FirmwareTool.TFT_Logging_1131
{
    internal class TFTLog1131Data
    {
        public TFTLog1131SectorCollection LogSectors => _logSectors;

        private int _byteLength;

        private TFTLog1131SectorCollection _logSectors = new TFTLog1131SectorCollection();

        public int ByteLength
        {
            get => _byteLength;
            protected internal set => _byteLength = value;
        }

        /// <summary>
        /// public constructor that subscribes an event to the log sector collection count.
        /// </summary>
        public TFTLog1131Data()
        {
            // ByteLength is refreshed only when the sector count changes. Replacing a sector with
            // the same sequence number leaves the count, and so the byte length, as it was.
            _logSectors.CountChanged += LogSectors_CountChanged;
        }

        /// <summary>
        /// Used to subscribe to the log sector collection count.
        /// </summary>
        /// <param name="sender">object instance that fired the event</param>
        /// <param name="e">event arguments</param>
        private void LogSectors_CountChanged(object sender, System.EventArgs e)
        {
            ByteLength = _logSectors.ByteLength;
        }
    }
}
