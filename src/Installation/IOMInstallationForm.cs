/*
 * Holds an IOM's loader and application file flags and names. Both flags start true, but ResetForm
 * sets them false and the names null, so a reset form differs from a new one.
 */
namespace FirmwareTool.Installation
{
    public class IOMInstallationForm
    {
        public void ResetForm()
        {
            ResetLoader();
            ResetApplication();
        }

        public bool loaderFile = true;
        public string loaderFileName;

        public bool applicationFile = true;
        public string applicationFileName;

        private void ResetLoader()
        {
            loaderFile = false;
            loaderFileName = null;
        }

        private void ResetApplication()
        {
            applicationFile = false;
            applicationFileName = null;
        }
    }
}
