/*
 * Records upload outcomes as plain ints: nine items for a device, two for an IOM. Each class nests
 * its own outcome enum (0 NoAttempt, 1 Successful, 2 FailedAttempt) to read those ints against.
 */
namespace FirmwareTool
{
    public class DeviceInstallResultForm
    {
        public enum UploadSuccess
        {
            NoAttempt = 0,
            Successful,
            FailedAttempt
        }

        public int loaderUpload;
        public int applicationUpload;
        public int setupUpload;
        public int retainUpload;
        public int factoryDefaultUpload;
        public int p1131rUpload;
        public int p1131gUpload;
        public int languagePackUpload;
        public int afasUpload;

        /// <summary>
        /// Sets every field to 0, which reads as NoAttempt, so a reused form shows no earlier
        /// results.
        /// </summary>
        public void ResetForm()
        {
            loaderUpload = 0;
            applicationUpload = 0;
            setupUpload = 0;
            retainUpload = 0;
            factoryDefaultUpload = 0;
            p1131rUpload = 0;
            p1131gUpload = 0;
            languagePackUpload = 0;
            afasUpload = 0;
        }
    }

    public class IOMUploadResultForm
    {
        public enum UploadSuccess
        {
            NoAttempt = 0,
            Successful,
            FailedAttempt
        }

        public int loaderUpload;
        public int applicationUpload;

        /// <summary>
        /// Same zeroing for the two IOM fields.
        /// </summary>
        public void ResetForm()
        {
            loaderUpload = 0;
            applicationUpload = 0;
        }
    }
}
