using System;
using System.IO;
using System.Windows.Forms;

using log4net;
using log4net.Config;

using FirmwareTool.TFT_Logging;

namespace FirmwareTool.Export
{
    /// <summary>
    /// Fills the export tree with one node per device folder, holding a child node per retain or
    /// log file. It can be called off the UI thread, so every tree change goes through Invoke when
    /// required.
    /// </summary>
    internal class ExportFileTreePopulator
    {
        // Constructor
        public ExportFileTreePopulator(TreeView fileTree)
        {
            exportFileTreeView = fileTree;
        }

        /// <summary> Set _setupFolder to the set directory of setup folder. And on set clears the exportFileTreeView. </summary>
        public string SetupFolder
        {
            get
            {
                return _setupFolder;
            }
            // Setting the folder clears the tree, so a later Populate starts from an empty list
            // and does not add duplicate nodes.
            set
            {
                _setupFolder = value;
                exportFileTreeView.Nodes.Clear();
            }
        }

        /// <summary> Populates the export tree with all device folders, and export files contained within that can be exported. </summary>
        public void Populate()
        {
            // Re-arms the loop flag here, so a stop requested before this call has no effect on
            // this run.
            _allowThread = true;
            // Plain concatenation with no separator added. For example, a SetupFolder of
            // "C:\setup\" scans folders under "C:\setup\XP". The value must therefore end in a
            // backslash.
            string populateSetupFolder = _setupFolder + deviceFolderPrefix;
            if (Directory.Exists(populateSetupFolder) == false)
            {
                return;
            }

            string[] deviceFolders;
            deviceFolders = Directory.GetDirectories(populateSetupFolder);
            {
                // Checked on every pass, so RequestStop halts between device folders as well as
                // inside one.
                for (int i=0; (i < deviceFolders.Length) && _allowThread; i++)
                {
                    string deviceFolderPath = deviceFolders[i];
                    DeviceDirectoryScanner(deviceFolderPath);
                }
            }
        }

        /// <summary> When a export file is about to be added, this function will check if the export file is truly an export file, checks if export file node folder exists, if it doesn't, it adds the export file node folder and adds the export file node file. </summary>
        /// <param name="filePath"> File path of the export to add. </param>
        public void AddNewFile(string filePath)
        {
            // Events for deleted or already-moved paths are dropped here.
            if (File.Exists(filePath) == false)
            {
                return;
            }

            TreeNode parentNode;
            // Tree nodes are matched by display text, so two device folders with the same last
            // name share one node.
            parentNode = DoesParentNodeExist(ParseParentDirectory(filePath));
            if (parentNode == null)
            {
                parentNode = new TreeNode();
                parentNode.Text = ParseDeviceFolderName(ParseParentDirectory(filePath));
                // The parent is created before the file is classified, so a file that is neither
                // retain nor log can still leave an empty device node behind.
                if (exportFileTreeView.InvokeRequired)
                {
                    exportFileTreeView.Invoke(new AddDeviceFolder(this.AddDirectoryFolder), parentNode);
                }
                else
                {
                    exportFileTreeView.Nodes.Add(parentNode);
                }
            }

            FileExportNode exportToAdd;
            if (IsLogFile(filePath) == true)
            {
                exportToAdd = new FileExportNode((int)FileExportNode.binaryTypeSignatures.TFT_LOG);
                exportToAdd.Text = ParseDeviceFolderName(filePath);
                exportToAdd.FileExportForm.LogFileCSVTarget = filePath;
                exportToAdd.FileExportForm.LogFileCSVDestination = ParseParentDirectory(filePath);
            }
            else if (IsRetainFile(filePath))
            {
                exportToAdd = new FileExportNode((int)FileExportNode.binaryTypeSignatures.CPL_RETAIN);
                exportToAdd.Text = ParseDeviceFolderName(filePath);
                exportToAdd.FileExportForm.RetainCSVTarget = filePath;
                exportToAdd.FileExportForm.RetainCSVDestination = ParseParentDirectory(filePath);
            }
            else
            {
                // Any other file type is ignored, but a device node created above stays in the
                // tree.
                return;
            }

            if (exportFileTreeView.InvokeRequired)
            {
                exportFileTreeView.Invoke(new AddFile(this.AddFileNode), parentNode, exportToAdd);
            }
            else
            {
                parentNode.Nodes.Add(exportToAdd);
            }
        }

        /// <summary> When a export file is changed, this function removes the old export tree node and adds a new export node. </summary>
        /// <param name="filePath"> File path of the export that is changed. </param>
        public void FileChanged(string filePath)
        {
            FileExportNode fileToRemove;
            // Looks the node up by file name only, and the first match anywhere in the tree wins.
            // Same-named files in different device folders can therefore hit the wrong node.
            fileToRemove = DoesExportNodeExist(ParseDeviceFolderName(filePath));
            if (fileToRemove != null)
            {
                TreeNode parentDirearchyNode = fileToRemove.Parent;
                if (exportFileTreeView.InvokeRequired)
                {
                    exportFileTreeView.Invoke(new RemoveFile(this.RemoveFileNode), parentDirearchyNode, fileToRemove);
                }
                else
                {
                    parentDirearchyNode.Nodes.Remove(fileToRemove);
                }
            }
            // Adding again re-reads the file, so a changed file that no longer passes the checks
            // simply disappears from the tree.
            AddNewFile(filePath);
        }

        /// <summary> Renames the specified file, if original node not found it does nothing. </summary>
        /// <param name="newFilePath"> The new file name. </param>
        /// <param name="oldFilePath"> The original file to rename. </param>
        public void FileRenamed(string newFilePath, string oldFilePath)
        {
            FileExportNode oldExportFile = DoesExportNodeExist(ParseDeviceFolderName(oldFilePath));
            if (oldExportFile != null)
            {
                // The new node keeps the old node's form and result objects, so the checkbox
                // choices and export results carry over to the renamed file.
                FileExportNode newExportFile = new FileExportNode(oldExportFile.BinaryType);
                newExportFile.FileExportForm = oldExportFile.FileExportForm;
                newExportFile.FileExportResult = oldExportFile.FileExportResult;
                newExportFile.Text = ParseDeviceFolderName(newFilePath);
                switch (newExportFile.BinaryType)
                {
                    case (int)FileExportNode.binaryTypeSignatures.CPL_RETAIN:
                        newExportFile.FileExportForm.RetainCSVTarget = newFilePath;
                        newExportFile.FileExportForm.RetainCSVDestination = ParseParentDirectory(newFilePath);
                        break;
                    case (int)FileExportNode.binaryTypeSignatures.TFT_LOG:
                        newExportFile.FileExportForm.LogFileCSVTarget = newFilePath;
                        newExportFile.FileExportForm.LogFileCSVDestination = ParseParentDirectory(newFilePath);
                        break;
                }
                // Only the old node is removed here; the new node built above is never added to
                // the tree.
                FileRemoved(oldFilePath);
            }
            return;
        }

        /// <summary> Removes the tree node with the given file path. </summary>
        /// <param name="filePath"> File to remove from tree populator. </param>
        public void FileRemoved(string filePath)
        {
            FileExportNode fileToRemove;
            fileToRemove = DoesExportNodeExist(ParseDeviceFolderName(filePath));
            if (fileToRemove == null)
            {
                return;
            }
            TreeNode parentDirearchyNode = fileToRemove.Parent;
            if (exportFileTreeView.InvokeRequired)
            {
                exportFileTreeView.Invoke(new RemoveFile(this.RemoveFileNode), parentDirearchyNode, fileToRemove);
            }
            else
            {
                parentDirearchyNode.Nodes.Remove(fileToRemove);
            }
            return;
        }

        /// <summary> Signals to the thread to suspend execution. </summary>
        public void RequestStop()
        {
            // Read by the scan loops through a volatile field, so a call from another thread is
            // seen on their next check.
            _allowThread = false;
        }

        /// <summary> Opens and scans device directory for export file nodes / file mapping. </summary>
        /// <param name="deviceDirectoryPath"> Path of the device directory the scanner will scan. </param>
        private void DeviceDirectoryScanner(string deviceDirectoryPath)
        {

            // The folder node is created up front but only added once its first supported file is
            // found, so folders with nothing to export never appear.
            TreeNode folderNode = new TreeNode();
            string[] filesInDirectory;
            bool addedFolder = false;
            filesInDirectory = Directory.GetFiles(deviceDirectoryPath);

            for (int i = 0; (i < filesInDirectory.Length) && _allowThread; i++)
            {
                string currentFile = filesInDirectory[i];
                try
                {
                    if(IsRetainFile(currentFile))
                    {
                        if (addedFolder == false)
                        {
                            folderNode.Text = ParseDeviceFolderName(deviceDirectoryPath);
                            if (exportFileTreeView.InvokeRequired)
                            {
                                exportFileTreeView.Invoke(new AddDeviceFolder(this.AddDirectoryFolder), folderNode);
                            }
                            else
                            {
                                exportFileTreeView.Nodes.Add(folderNode);
                            }
                            addedFolder = true;
                        }
                        FileExportNode retainFileToAdd = new FileExportNode((int)FileExportNode.binaryTypeSignatures.CPL_RETAIN);
                        retainFileToAdd.FileExportForm.RetainCSVTarget = currentFile;
                        retainFileToAdd.FileExportForm.RetainCSVDestination = ParseParentDirectory(currentFile);
                        if (exportFileTreeView.InvokeRequired)
                        {
                            exportFileTreeView.Invoke(new AddFile(this.AddFileNode), folderNode, retainFileToAdd);
                        }
                        else
                        {
                            folderNode.Nodes.Add(retainFileToAdd);
                        }
                    }
                    else if (IsLogFile(currentFile))
                    {
                        if (addedFolder == false)
                        {
                            folderNode.Text = ParseDeviceFolderName(deviceDirectoryPath);
                            if (exportFileTreeView.InvokeRequired)
                            {
                                exportFileTreeView.Invoke(new AddDeviceFolder(this.AddDirectoryFolder), folderNode);
                            }
                            else
                            {
                                exportFileTreeView.Nodes.Add(folderNode);
                            }
                            addedFolder = true;
                        }
                        FileExportNode logFileToAdd = new FileExportNode((int)FileExportNode.binaryTypeSignatures.TFT_LOG);
                        logFileToAdd.FileExportForm.LogFileCSVTarget = currentFile;
                        logFileToAdd.FileExportForm.LogFileCSVDestination = ParseParentDirectory(currentFile);
                        if (exportFileTreeView.InvokeRequired)
                        {
                            exportFileTreeView.Invoke(new AddFile(this.AddFileNode), folderNode, logFileToAdd);
                        }
                        else
                        {
                            folderNode.Nodes.Add(logFileToAdd);
                        }
                    }
                    else
                    {
                        // No supported file found yet, do nothing.
                    }
                }
                catch (Exception)
                {
                    // Any failure stops the scan of this folder, but the remaining device folders
                    // are still scanned.
                    break;
                }
            }
        }

        private void AddDirectoryFolder(TreeNode folderToAdd)
        {
            exportFileTreeView.Nodes.Add(folderToAdd);
            return;
        }

        private void AddFileNode(TreeNode deviceFolder, FileExportNode fileNode)
        {
            deviceFolder.Nodes.Add(fileNode);
            return;
        }

        private void RemoveDirectoryNode(TreeNode deviceFolder)
        {
            exportFileTreeView.Nodes.Remove(deviceFolder);
            return;
        }

        private void RemoveFileNode(TreeNode deviceFolder, FileExportNode fileNode)
        {
            deviceFolder.Nodes.Remove(fileNode);
            return;
        }

        /// <summary>Determines if file path given is a Retain file </summary>
        /// <returns> Returns true, if the file is a retain file, returns false otherwise. </returns>
        private static bool IsRetainFile(string filePath)
        {
            // Both checks always run because the non-short-circuit '&' is used, so the CRC is
            // computed even when the signature check fails.
            FirmwareChecker.FirmwareCheckResults expectedFirmware = FirmwareChecker.FileCheck(filePath, FirmwareChecker.BinaryTypeSignatures.CPL_RETAIN);
            bool fileCRCPassed = FirmwareChecker.CheckCRC(filePath);
            if ((expectedFirmware == FirmwareChecker.FirmwareCheckResults.Passed) & fileCRCPassed)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>Determines if file given is TFT Log File </summary>
        /// <returns> Returns true is the file is a TFT Log File, if not returns false. </returns>
        private static bool IsLogFile(string filePath)
        {
            FileStream tftLogFileStream;
            try
            {
                // A file that cannot be opened, for example because it is locked for writing
                // elsewhere, is treated as not a log file.
                tftLogFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch
            {
                return false;
            }
            LogFileHeader currentHeader = new LogFileHeader();
            // The type tag is read as a 16-byte zero-terminated ASCII field at the start of the
            // file and compared with the default LogFileHeader's FileType.
            byte[] dataReadBuffer = new byte[LogHeaderText.ByteLength]; // Size of Filetype string field
            BinaryReader tftLogFileReader = new BinaryReader(tftLogFileStream);
            // A file shorter than 16 bytes leaves the remaining bytes zero, so the tag just ends
            // early.
            tftLogFileReader.Read(dataReadBuffer, 0, dataReadBuffer.Length);
            tftLogFileReader.Close();

            string readFileType = "";

            for (int i = 0; i < dataReadBuffer.Length; i++)
            {
                if (dataReadBuffer[i] == 0)
                {
                    break;
                }
                readFileType += ((char)dataReadBuffer[i]).ToString();
            }

            if (readFileType.Equals(currentHeader.FileType) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary> Does the parent node of the export node exist, if not it creates the device folder node. </summary>
        /// <param name="folderPath"> Path of the device folder node. </param>
        /// <returns> Device node if it exists. </returns>
        private TreeNode DoesParentNodeExist(string folderPath)
        {
            string deviceFolderName;
            // The argument is already a parent directory, so this reduces it to the device
            // folder's last path part.
            deviceFolderName = ParseDeviceFolderName(folderPath);

            TreeNode parentNode = null;
            foreach (TreeNode node in exportFileTreeView.Nodes)
            {
                if (node.Text.Equals(deviceFolderName))
                {
                    parentNode = node;
                    break;
                }
            }
            return parentNode;
        }

        /// <summary> If export node exists, it returns the export node that already exists. </summary>
        /// <param name="nodeName"> The name of the export file node to check. Usually the file name. </param>
        /// <returns> Returns the export node if already exists. </returns>
        private FileExportNode DoesExportNodeExist(string nodeName)
        {
            FileExportNode doesNodeExist = null;
            foreach (TreeNode parentNode in exportFileTreeView.Nodes)
            {
                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    if (childNode.Text.Equals(nodeName))
                    {
                        doesNodeExist = childNode as FileExportNode;
                        break;
                    }
                }
                if (doesNodeExist != null)
                {
                    break;
                }
            }
            return doesNodeExist;
        }

        /// <summary> Parses the passed folder path to yeild the device folder name. </summary>
        /// <param name="folderPath"> A device folder path, includes the device folder name. </param>
        /// <returns> Device folder name in string. </returns>
        private static string ParseDeviceFolderName(string folderPath)
        {
            string deviceFolderName = "";

            // Returns the text after the last backslash or directory separator. For
            // "C:\s\XP3\f.bin" the result is "f.bin". A path with neither gives "", and a
            // trailing one also gives "".
            for (int i = folderPath.Length - 1; i >= 0; i--)
            {
                if (folderPath[i].Equals('\\') || folderPath[i].Equals(Path.DirectorySeparatorChar))
                {
                    deviceFolderName = folderPath.Remove(0, i + 1);
                    break;
                }
            }
            return deviceFolderName;
        }

        /// <summary> Parses the child path and yeilds the parent directory. </summary>
        /// <param name="childPath"> A path of a child object, for example, c:\a\b is the child path of c:\a </param>
        /// <returns> Parent directory path in string. In the example, it will return c:\a </returns>
        private static string ParseParentDirectory(string childPath)
        {
            string parentDirectory = "";

            // An empty string throws here. A single trailing backslash is dropped, so "C:\a\b\"
            // gives "C:\a".
            if (childPath[childPath.Length - 1].Equals('\\'))
            {
                childPath = childPath.Remove(childPath.Length - 1, 1);
            }

            for (int i = childPath.Length - 1; i >= 0; i--)
            {
                if (childPath[i].Equals('\\') || childPath[i].Equals(Path.DirectorySeparatorChar))
                {
                    parentDirectory = childPath.Remove(i, childPath.Length - i);
                    break;
                }
            }
            return parentDirectory;
        }

        // Constants
        private const string deviceFolderPrefix = "XP";

        // Private Variables
        private TreeView exportFileTreeView;
        private string _setupFolder = "";
        /// <summary>
        /// Volatile because RequestStop is called from another thread than the one running the
        /// scan.
        /// </summary>
        private volatile bool _allowThread;

        // Delegates
        private delegate void AddDeviceFolder(TreeNode deviceFolder);
        private delegate void AddFile(TreeNode deviceFolder, FileExportNode fileNode);
        private delegate void RemoveDirectory(TreeNode deviceFolder);
        private delegate void RemoveFile(TreeNode deviceFolder, FileExportNode fileNode);
    }
}
