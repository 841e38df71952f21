/*
 * Tracks the retrieval outcome for three file kinds (retain binary, factory default, log) as ints
 * cast from RetrieveSuccess; ResetForm sets all three back to NoAttempt.
 */
namespace FirmwareTool
{
    public class DeviceRetrieveResultForm
    {
        public enum RetrieveSuccess
        {
            NoAttempt,
            Successful,
            FailedAttempt
        }

        public int retainBinFile;
        public int FactoryDefaultFile;
        public int logFile;

        public void ResetForm()
        {
            retainBinFile       = (int) RetrieveSuccess.NoAttempt;
            FactoryDefaultFile  = (int) RetrieveSuccess.NoAttempt;
            logFile             = (int) RetrieveSuccess.NoAttempt;
        }
    }
}
