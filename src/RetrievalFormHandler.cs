/*
 * Fills the retrieval destinations on a device node's retrieveForm. For each file kind the device
 * reports (retain binary, factory default, log), a destination that is null or shorter than three
 * characters becomes the default folder + "\XP" + the two-digit device number. Longer paths are
 * kept. A node whose type is "Device Unknown" has its form reset instead. SelectAllApplicable
 * copies the device's three flags into the form's selections.
 */
using System;
using System.Windows.Forms;

using ZalleLor_Global_DotNet;

namespace FirmwareTool
{
    class RetrievalFormHandler
    {
        /// <summary>
        /// Reload the tabpage fields, maintaining the previous user setting
        /// </summary>
        /// <param name="nodeToHandle"></param>
        public static void ReloadForm(ref PraxisDeviceNode nodeToHandle, string defaultSetupFolder )
        {
            // An exact, case-sensitive comparison with the label SetDeviceType built.
            if ( nodeToHandle.DeviceType.Equals( "Device Unknown" ) )
            {
                ResetForm( ref nodeToHandle );
                return;
            }

            ReloadRetBinDest(ref nodeToHandle, defaultSetupFolder);
            ReloadFacDefDest(nodeToHandle, defaultSetupFolder);
            ReloadTFTLogDest(ref nodeToHandle, defaultSetupFolder);
        }

        /// <summary>
        /// Reset all the fields, clearing out the last configuration
        /// </summary>
        /// <param name="nodeToHandle"></param>
        public static void ResetForm( ref PraxisDeviceNode nodeToHandle )
        {
            nodeToHandle.retrieveForm.ResetForm( );
        }

        public static void SelectAllApplicable(PraxisDeviceNode nodeToHandle)
        {
            DeviceFileInformation fileInformation = nodeToHandle.DeviceFileInfo;

            // Copied as they are, so kinds the device lacks are deselected.
            nodeToHandle.retrieveForm.retrieveRetainBinary  = fileInformation.retainFile;
            nodeToHandle.retrieveForm.FactoryDefaultFile    = fileInformation.FactoryFile;
            nodeToHandle.retrieveForm.retrieveLogFile       = fileInformation.logFile;
        }

        // This node is a retain bin
        private static void ReloadRetBinDest(ref PraxisDeviceNode nodeToHandle, string defaultSetupFolder )
        {
            if ( !nodeToHandle.DeviceFileInfo.retainFile )
            {
                return;
            }

            // A destination shorter than three characters, such as "C:", is treated as unset and
            // replaced.
            if ( nodeToHandle.retrieveForm.retainBinaryDestination == null ||
                 nodeToHandle.retrieveForm.retainBinaryDestination.Length < 3 )
            {
                string ID               = DeviceStringRepresentation(ref nodeToHandle);
                // For example, device 5 with folder "D:\setup" gives "D:\setup\XP05".
                string defaultBinName   = "XP" + ID;
                nodeToHandle.retrieveForm.retainBinaryDestination = defaultSetupFolder + "\\" + defaultBinName;
            }
        }

        private static void ReloadFacDefDest(PraxisDeviceNode nodeToHandle, string defaultSetupFolder )
        {
            if ( !nodeToHandle.DeviceFileInfo.FactoryFile )
            {
                return;
            }

            if ( nodeToHandle.retrieveForm.FactoryDefaultDestination == null || 
                 nodeToHandle.retrieveForm.FactoryDefaultDestination.Length < 3 )
            {
                string ID = DeviceStringRepresentation( ref nodeToHandle );
                // Uses the same default name as the retain binary, so both destinations can point
                // to the same path.
                string defaultBinName = "XP" + ID;
                nodeToHandle.retrieveForm.FactoryDefaultDestination = defaultSetupFolder + "\\" + defaultBinName;
            }
        }

        // This node is a TFT LOG
        private static void ReloadTFTLogDest( ref PraxisDeviceNode nodeToHandle, string defaultSetupFolder )
        {
            if ( !nodeToHandle.DeviceFileInfo.logFile )
            {
                return;
            }

            if ( nodeToHandle.retrieveForm.logFileDestination == null || 
                 nodeToHandle.retrieveForm.logFileDestination.Length < 3 )
            {
                string ID = DeviceStringRepresentation( ref nodeToHandle );
                // Also the same "XP" + number default as the other two kinds.
                string defaultBinName = "XP" + ID;
                nodeToHandle.retrieveForm.logFileDestination = defaultSetupFolder + "\\" + defaultBinName;
            }
        }


        /// <summary>
        /// Pads numbers below 10 with one zero: 5 gives "05" and 12 gives "12". A negative number
        /// is padded too, so -3 gives "0-3".
        /// </summary>
        private static string DeviceStringRepresentation( ref PraxisDeviceNode nodeToHandle )
        {
            string numString = "";
            if ( nodeToHandle.DeviceNumber < 10 )
            {
                numString = "0" + nodeToHandle.DeviceNumber.ToString();
            }
            else
            {
                numString = nodeToHandle.DeviceNumber.ToString();
            }

            return numString;
        }
    }
}
