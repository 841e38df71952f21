/*
 * Holds a flag and a file name for each installable device file kind, plus eight IOM installation
 * form slots. SetDefault turns each of nine flags on exactly when its name is non-null, so an
 * empty string still counts as present. ResetForm clears the same nine pairs to false and null.
 * Neither method touches biosFile, biosFileName or iomSetupFiles.
 */
namespace FirmwareTool.Installation
{
    public class DeviceInstallationForm
    {
        /// <summary>
        /// Call this after the file names are set; names assigned later leave the flags unchanged
        /// until it runs again.
        /// </summary>
        public void SetDefault()
        {
            loaderFile = (loaderFileName != null);
            applicationFile = (applicationFileName != null);
            setupFile = (setupFileName != null);
            retainFile = (retainFileName != null);
            factoryDefaultFile = (factoryDefaultFileName != null);
            p1131rFile = (p1131rFileName != null);
            p1131gFile = (p1131gFileName != null);
            lpFile = (lpFileName != null);
            afasFile = (afasFileName != null);
        }

        /// <summary>
        /// Each private Reset helper clears one pair. Calling SetDefault after this leaves all nine
        /// flags off, because every name is then null.
        /// </summary>
        public void ResetForm()
        {
            ResetLoader();
            ResetApplication();
            ResetSetup();
            ResetRetain();
            ResetFactoryDefaults();
            ResetP1131R();
            ResetP1131G();
            ResetLP();
            ResetAFAS();
        }

        public bool biosFile;
        public string biosFileName;

        public bool loaderFile;
        public string loaderFileName;

        public bool applicationFile;
        public string applicationFileName;

        public bool setupFile;
        public string setupFileName;

        public bool retainFile;
        public string retainFileName;

        public bool factoryDefaultFile;
        public string factoryDefaultFileName;

        public bool p1131rFile;
        public string p1131rFileName;

        public bool p1131gFile;
        public string p1131gFileName;

        public bool lpFile;
        public string lpFileName;

        public bool afasFile;
        public string afasFileName;

        private const int maxNumberofIOMS = 8;
        /// <summary>
        /// The array is created with eight null slots, so each entry must be assigned before its
        /// members are used.
        /// </summary>
        public IOMInstallationForm[] iomSetupFiles = new IOMInstallationForm[maxNumberofIOMS];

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

        private void ResetSetup()
        {
            setupFile = false;
            setupFileName = null;
        }

        private void ResetRetain()
        {
            retainFile = false;
            retainFileName = null;
        }

        private void ResetFactoryDefaults()
        {
            factoryDefaultFile = false;
            factoryDefaultFileName = null;
        }

        private void ResetP1131R()
        {
            p1131rFile = false;
            p1131rFileName = null;
        }

        private void ResetP1131G()
        {
            p1131gFile = false;
            p1131gFileName = null;
        }

        private void ResetLP()
        {
            lpFile = false;
            lpFileName = null;
        }

        private void ResetAFAS()
        {
            afasFile = false;
            afasFileName = null;
        }
    }
}
