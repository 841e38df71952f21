namespace FirmwareTool
{
    /// <summary>
    /// A named I/O module setup holding up to 8 loader and application pairs.
    /// </summary>
    public class IOModuleConfigurationInformation
    {

        const int maxNumberOfIOM = 8;

        // private variable
        private string _configurationName;

        // Mulitple array of pairs,  <loader, application>
        private IOModuleFirmwareInfo[] _iomCollection;

        // Get/Set 
        public string configurationName
        {
            get { return _configurationName; }
            set { _configurationName = value; }
        }

        // iomToAdd of type IOModuleFirmwareInfo (has 2 file names, loaderfile, and applicationfile)
        public void AddIOModule(IOModuleFirmwareInfo iomToAdd)
        {
            // No entry yet added
            if (_iomCollection == null)
            {
                _iomCollection = new IOModuleFirmwareInfo[maxNumberOfIOM];
                _iomCollection[0] = iomToAdd;
                return;
            }
            else 
            {
               //move through _iomCollection until find a blank "IOModuleFirmwareInfo"
                int valueAtCollectionCounter = 0;

                // Slots that are still empty hold a module with no file names, so the first one
                // ends the loop, and a module with either file name missing counts as a free slot.
                for (valueAtCollectionCounter = 0; valueAtCollectionCounter < maxNumberOfIOM && _iomCollection[valueAtCollectionCounter].ApplicationFile != null && _iomCollection[valueAtCollectionCounter].LoaderFile != null; valueAtCollectionCounter++)
                {
                    
                }

                // Maximum number of files have already been associated, do not add and simply return
                if (valueAtCollectionCounter + 1 > maxNumberOfIOM)
                {
                    return;
                }
                else
                {
                    _iomCollection[valueAtCollectionCounter] = iomToAdd;
                }
            }
        }

        // Get method for the array of IO Modules
        public IOModuleFirmwareInfo[] GetIOMCollection()
        {
            return _iomCollection;
        }

        /// <summary>
        /// Does nothing before the first AddIOModule; an index past the filled slots throws.
        /// </summary>
        public void SetLoaderName(int i_iIndex, string i_strName)
        {
            if (_iomCollection != null)
            {
                _iomCollection[i_iIndex].LoaderFile = i_strName;
            }
        }

        public void SetApplicationName(int i_iIndex, string i_strName)
        {
            if (_iomCollection != null)
            {
                _iomCollection[i_iIndex].ApplicationFile = i_strName;
            }
        }

    }
}
