/*
 * Holds one device's retrieval choices. For each of the retain binary, factory defaults and log
 * file it keeps a flag saying whether to fetch it and the folder to save it to; ResetForm clears
 * all flags to false and all folders to null.
 */
using System.Windows.Forms;

namespace FirmwareTool
{
    public class DeviceRetrievalForm
    {
        public bool retrieveRetainBinary;
        public string retainBinaryDestination;

        public bool FactoryDefaultFile;
        public string FactoryDefaultDestination;

        public bool retrieveLogFile;
        public string logFileDestination;

        public void ResetForm()
        {
            retrieveRetainBinary = false;
            retainBinaryDestination = null;
            FactoryDefaultFile = false;
            FactoryDefaultDestination = null;
            retrieveLogFile = false;
            logFileDestination = null;
        }

    }
}
