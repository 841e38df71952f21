namespace FirmwareTool
{
    /// <summary>
    /// Loader and application files shared by I/O modules.
    /// </summary>
    public class IOMFileInformation
    {
        private const int maximumFileAssociations = 8;

        // Only two values of interest (loader and application files)
        private string _loaderFile;
        private string[] _applicationFiles;

        // Get/Set methods
        public string LoaderFile
        {
            get { return _loaderFile; }
            set { _loaderFile = value; }
        }

        public string[] GetApplicationFiles()
        {
            return _applicationFiles;
        }

        public void AddApplicationFiles(string fileToAdd)
        {
            FileCollectionAdder(fileToAdd, ref _applicationFiles);
        }

        // adds file into array of (array of maximum 8)
        private void FileCollectionAdder(string fileToAdd, ref string[] collectionToAddTo)
        {
            // If first file to be added
            if (collectionToAddTo == null)
            {
                collectionToAddTo = new string[IOMFileInformation.maximumFileAssociations];
                collectionToAddTo[0] = fileToAdd;
                return;
            }
            else
            {
                // Counter to find where to insert into array
                int valueAtCollectionCounter;
                // The bounds check comes first, so a full array ends the loop with the counter at
                // 8.
                for (valueAtCollectionCounter = 0; valueAtCollectionCounter < maximumFileAssociations && collectionToAddTo[valueAtCollectionCounter] != null; valueAtCollectionCounter++) { }

                // Maximum number of files have already been associated, do not add and simply return
                if (valueAtCollectionCounter + 1 > maximumFileAssociations)
                {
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
