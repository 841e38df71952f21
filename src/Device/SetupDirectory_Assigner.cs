/*
 * Reads a device's product ID from a setup file in its folder under the setup directory, falling
 * back to the ID the node already holds. It then applies the matching device-table entry and I/O
 * module configuration to the node. Folder and file names carry the device number padded to two
 * digits.
 */
using System.Collections.Generic;
using System.IO;

namespace FirmwareTool.Device
{
    internal class SetupDirectory_Assigner
    {
        private Dictionary<string, DeviceFileInformation> _deviceTableCollection;
        private Dictionary<string, IOModuleConfigurationInformation> _iomConfigCollection;

        public SetupDirectory_Assigner(Dictionary<string, DeviceFileInformation> deviceTableCollection, Dictionary<string, IOModuleConfigurationInformation> iomConfigCollection)
        {
            _deviceTableCollection = deviceTableCollection;
            _iomConfigCollection = iomConfigCollection;
        }

        /// <summary>
        /// Returns false and leaves the node as it was when the product ID is not a device-table
        /// key; otherwise sets the device type and returns true.
        /// </summary>
        public bool AssignDevice(PraxisDeviceNode nodeToAssign, string setupDirectory)
        {
            string deviceFolder = GetDeviceFolder(nodeToAssign.DeviceNumber, setupDirectory);

            string productID = GetSetupIDProduct(deviceFolder, nodeToAssign.DeviceNumber);
            if (productID == null || productID.Length <= 0)
            {
                if (nodeToAssign.DeviceFileInfo.idBlockProduct != null && nodeToAssign.DeviceFileInfo.idBlockProduct.Length > 0)
                {
                    productID = nodeToAssign.DeviceFileInfo.idBlockProduct;
                }
            }

            if (!_deviceTableCollection.ContainsKey(productID))
                return false;

            DeviceFileInformation memberInfo = _deviceTableCollection[productID];

            IOModuleConfigurationInformation iomodInfo = null;
            if (memberInfo.iomoduleConfiguration != null && memberInfo.iomoduleConfiguration.Length > 0)
            {
                // A configuration name missing from the module table gives a null module
                // configuration, not an error.
                try { iomodInfo = _iomConfigCollection[memberInfo.iomoduleConfiguration]; }
                catch { iomodInfo = null; }
            }

            nodeToAssign.SetDeviceType(memberInfo, iomodInfo);

            return true;
        }

        private string GetDeviceFolder(int deviceNumber, string setupDirectory)
        {
            string firstPath = "\\XP";
            string lastPath = "\\XP";

            string devIndex = GetNumberString(deviceNumber);

            // Example: setup directory C:\Setup and device 5 give C:\Setup\XP\XP05.
            return setupDirectory + firstPath + lastPath + devIndex;
        }

        private string GetSetupIDProduct(string deviceFolder, int deviceNumber)
        {
            string productID = "";

            string setupIdentifier = GetNumberString(deviceNumber);
            string setupFileNameNumber = "SetupXP" + setupIdentifier + "_";

            // A missing folder yields an empty ID, which sends AssignDevice to the node's own
            // product ID when it has one.
            if (!Directory.Exists(deviceFolder))
            {
                return productID;
            }

            string[] setupFiles = Directory.GetFiles(deviceFolder, setupFileNameNumber + "*");

            string setupFilePath = "";
            if (setupFiles != null && setupFiles.Length > 0)
            {
                // Scans the matching files from the last entry back and takes the first that
                // passes the setup-signature check.
                for (int ctr = (setupFiles.Length - 1); ctr >= 0; --ctr)
                {
                    if (FirmwareChecker.FileCheck(
                        setupFiles[ctr],
                        FirmwareChecker.BinaryTypeSignatures.CPL_SETUP) == FirmwareChecker.FirmwareCheckResults.Passed)
                    {
                        setupFilePath = setupFiles[ctr];
                        break;
                    }
                }
            }


            // Called even when no file passed, with an empty path.
            productID = FirmwareChecker.GetIDProduct(setupFilePath);

            return productID;
        }

        private static string GetNumberString(int number)
        {
            string numberString = number.ToString();
            // Pads only one-character results: 7 becomes "07", 12 stays "12".
            if (numberString.Length == 1) numberString = "0" + numberString;
            return numberString;
        }
    }
}
