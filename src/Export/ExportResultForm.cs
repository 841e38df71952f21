/*
 * Records per-node export outcomes as ints from ExportSuccess. ResetForm sets both to NoAttempt
 * (0), as a new instance already has.
 */
namespace FirmwareTool.Export
{
    public class ExportResultForm
    {
        public enum ExportSuccess : int
        {
            NoAttempt = 0,
            Successful = 1,
            FailedAttempt = 2
        }

        public int RetainCSV;
        public int LogFileCSV;

        public void ResetForm()
        {
            RetainCSV = (int)ExportSuccess.NoAttempt;
            LogFileCSV = (int)ExportSuccess.NoAttempt;
        }
    }
}
