/*
 * Holds what the device XML states about one device: its ID-block and Ethernet IDs, type and
 * function names, which firmware files it has, and its IO-module settings. Most members are plain
 * properties that the extractor sets while reading. Application and language-pack files go through
 * add methods into fixed eight-slot arrays, which are created on first use, filled front to back,
 * and ignore anything past the eighth.
 */
namespace FirmwareTool
{
    public class DeviceFileInformation
    {

        /// <summary>
        /// Capacity of each file array; adds beyond this are ignored without any signal.
        /// </summary>
        private const int maximumFileAssociations = 8;

        /// <summary>
        /// Zero doubles as "not read": the extractor rejects a device whose value is still 0 after
        /// parsing.
        /// </summary>
        private int _idBlockHW = 0;
        private int _ethIDHW;
        private int _ethIDSW;

        private string _idBlockProduct;
        private string _deviceTypeName;
        private string _deviceFunctionName;
        // Possible device files that may need to be updated
        // 1- BIOS File, Loader/Download File, Factory Settings File, Setup Settings File, Retain File,  1 Application File, 1 Language File, P1131.r File, P1131.g File, Log File
        private bool _biosFile = false;
        private string _biosFileName;
        private string _loaderFile;
        /// <summary>
        /// Null until the first add; after that it always has length 8, with unused slots null.
        /// </summary>
        private string[] _applicationFiles;
        private bool _setupFile = false;
        private string _setupFileName;
        private bool _retainFile = false;
        private bool _factoryFile = false;
        private bool _p1131rFile = false;
        private string _p1131rFileName;
        private bool _p1131gFile = false;
        private string[] _languagePackFiles;
        private bool _afasCFGFile = false;
        private bool _logFile = false;

        // IOM Related Values
        private string _iomoduleConfiguration;
        // IOM device information
        private int _iomoduleCount = 8;

        // Constructor
        public DeviceFileInformation(int idBlockHW, string idBlockProduct)
        {
            // Set through the properties. The extractor passes 0 and "" so that missing ID-block
            // elements can be detected afterwards.
            this.idBlockHW = idBlockHW;
            this.idBlockProduct = idBlockProduct;
        }

        // Get/Set Methods
        public int idBlockHW
        {
            get { return _idBlockHW; }
            set { _idBlockHW = value; }
        }

        public int EthID_HW
        {
            get { return _ethIDHW; }
            set { _ethIDHW = value; }
        }
        public int EthID_SW
        {
            get { return _ethIDSW; }
            set { _ethIDSW = value; }
        }

        public string idBlockProduct
        {
            get { return _idBlockProduct; }
            set { _idBlockProduct = value; }
        }

        public string deviceTypeName
        {
            get { return _deviceTypeName; }
            set { _deviceTypeName = value; }
        }

        public string deviceFunctionName
        {
            get { return _deviceFunctionName; }
            set { _deviceFunctionName = value; }
        }
        public bool biosFile
        {
            get { return _biosFile; }
            set { _biosFile = value; }
        }

        public string biosFileName
        {
            get { return _biosFileName; }
            set { _biosFileName = value; }
        }

        public string loaderFile
        {
            get { return _loaderFile; }
            set { _loaderFile = value; }
        }

        public void AddApplicationFile(string fileToAdd)
        {
            // Shares one filling routine with AddLanguagePackFile; passing by ref lets the routine
            // create the array in place on first use.
            FileCollectionAdder(fileToAdd, ref _applicationFiles);
        }

        // Get Method only
        public string[] GetApplicationFiles()
        {
            // Returns the array itself, or null when no file was added; callers must skip the
            // trailing null slots.
            return _applicationFiles;
        }

        public bool setupFile
        {
            get { return _setupFile; }
            set { _setupFile = value; }
        }

        public string setupFileName
        {
            get { return _setupFileName; }
            set { _setupFileName = value; }
        }

        public bool retainFile
        {
            get { return _retainFile; }
            set { _retainFile = value; }
        }

        public bool FactoryFile
        {
            get { return _factoryFile; }
            set { _factoryFile = value; }
        }

        public bool p1131rFile
        {
            get { return _p1131rFile; }
            set { _p1131rFile = value; }
        }

        public string p1131rFileName
        {
            get { return _p1131rFileName; }
            set { _p1131rFileName = value; }
        }

        public bool p1131gFile
        {
            get { return _p1131gFile; }
            set { _p1131gFile = value; }
        }

        public void AddLanguagePackFile(string fileToAdd)
        {
            FileCollectionAdder(fileToAdd, ref _languagePackFiles);
        }

        public string[] GetLanguagePackFiles()
        {
            return _languagePackFiles;
        }

        public bool afasCFGFile
        {
            get { return _afasCFGFile; }
            set { _afasCFGFile = value; }
        }

        public bool logFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        public int iomoduleCount
        {
            get { return _iomoduleCount; }
            set { _iomoduleCount = value; }
        }

        public string iomoduleConfiguration
        {
            get { return _iomoduleConfiguration; }
            set { _iomoduleConfiguration = value; }
        }
        // Assumes collectionToAddTo is at least a size of 8
        private void FileCollectionAdder(string fileToAdd, ref string[] collectionToAddTo)
        {
            // If first file to be added
            if (collectionToAddTo == null)
            {
                collectionToAddTo = new string[DeviceFileInformation.maximumFileAssociations];
                collectionToAddTo[0] = fileToAdd;
                return;
            }
            else
            {
                // Counter to find where to insert into array
                int valueAtCollectionCounter;
                // Stops at the first null slot or after 8. Example: with three files stored, slots
                // 0–2 are non-null, so the counter ends at 3 and the new file goes into slot 3.
                for (valueAtCollectionCounter = 0; valueAtCollectionCounter < maximumFileAssociations && collectionToAddTo[valueAtCollectionCounter] != null; valueAtCollectionCounter++) {}

                // Maximum number of files have already been associated, do not add and simply return
                if (valueAtCollectionCounter + 1 > maximumFileAssociations)
                {
                    // The counter reaches 8 only when every slot is full; 8 + 1 > 8, so the file
                    // is dropped and the caller is not told.
                    return;
                }
                else
                {
                    collectionToAddTo[valueAtCollectionCounter] = fileToAdd;
                }
            }
        }
    }
}
