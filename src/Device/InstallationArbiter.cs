/*
 * Decides, for one device node and its I/O module child nodes, which firmware files should be
 * installed, and mirrors each decision onto the tree's check boxes. FlagFiles asks the device for
 * its messages through the shared collector. On success, AssignDeviceFiles compares the reported
 * loader version and application CRC with the local files and derives the other device flags from
 * those two, and AssignIOMFiles does the same per module from the type message. When the device
 * never answers, each file the device table offers is flagged and the module nodes are unchecked.
 * Tree changes made off the UI thread are posted to it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ZalleLor_Global_DotNet;
using log4net;
using FirmwareTool.Installation;

namespace FirmwareTool.Device
{
    internal class InstallationArbiter
    {
        /// <summary>
        /// Collector used to query the device; ParallelArbitrator passes one arbiter, and so this
        /// collector, to several worker threads at once.
        /// </summary>
        private EthInfo_Collector _infoCollector;

        public InstallationArbiter(EthInfo_Collector infoCollector)
        {
            _infoCollector = infoCollector;
        }

        /// <summary>
        /// May run on a thread-pool thread, so it changes the tree only through the Invoke helpers.
        /// The device node ends up checked exactly when at least one of its form flags is set.
        /// </summary>
        public void FlagFiles(PraxisDeviceNode nodeToHandle, string firmwareFolder, string firmwareFolderStdAlone)
        {
            //Attempt to retrieve info from the Device:
            PraxisUDPMessage patMSG = new PraxisUDPMessage();
            bool bInfoRetrieved = false;
            // Up to three attempts, and an exception from the collector counts as a failed one.
            // The 500 ms pause follows every attempt, including a successful one, so a device that
            // answers at once still costs half a second and one that never answers about 1.5 s
            // plus the time of the calls.
            for (int nAttempts = 0; nAttempts < 3 && !bInfoRetrieved; ++nAttempts)
            {
                try
                {
                    bInfoRetrieved = _infoCollector.GetDeviceInfo(nodeToHandle.IPAddress, patMSG);
                }
                catch
                {
                    //do nothing
                }
                System.Threading.Thread.Sleep(500);
            }

            if (bInfoRetrieved)
            //Use device ether info on configuration:
            {
                // AssignDeviceFiles settles the device's own files; AssignIOMFiles then sets each
                // module's flags and check box and expands the device node if any module needs
                // work.
                AssignDeviceFiles(nodeToHandle, patMSG);
                AssignIOMFiles(nodeToHandle, patMSG, firmwareFolder, firmwareFolderStdAlone);
            }
            else
            //Use pre-selected device file settings:
            {
                // Without device data nothing can be compared, so each file the device table lists
                // is marked for install, while the module nodes are unchecked instead of guessed.
                CheckAvailableFiles(nodeToHandle);

                foreach (TreeNode node in nodeToHandle.Nodes)
                {
                    InvokeCheckTreeNode(node, false);
                }
            }

            if (nodeToHandle.installationForm.loaderFile
                || nodeToHandle.installationForm.applicationFile
                || nodeToHandle.installationForm.setupFile
                || nodeToHandle.installationForm.retainFile
                || nodeToHandle.installationForm.factoryDefaultFile
                || nodeToHandle.installationForm.p1131rFile
                || nodeToHandle.installationForm.p1131gFile
                || nodeToHandle.installationForm.lpFile
                || nodeToHandle.installationForm.afasFile)
                InvokeCheckTreeNode(nodeToHandle, true);
            else
                InvokeCheckTreeNode(nodeToHandle, false);
        }

        /// <summary>
        /// Returns the payload of the type message, or of the combined type-and-CRC message with
        /// its first 21 bytes dropped, so callers see one layout. Returns null when neither message
        /// is found or the combined payload is shorter than 21 bytes; exactly 21 bytes gives an
        /// empty array. Example: a 59-byte combined payload yields 38 bytes of type data.
        /// </summary>
        private static byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
        {
            PraxisMessage typeMSG;
            // Any exception from the lookup is taken to mean the message is not there.
            try { typeMSG = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE]; }
            catch { typeMSG = null; }

            byte[] typeData = null;

            if (typeMSG != null)
                typeData = typeMSG.Data.Data;
            else   // may be CRC MSG
            {
                try { typeMSG = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC]; }
                catch { return null;  }
                byte[] rawData = typeMSG.Data.Data;
                if (rawData == null || rawData.Length < 21)
                    return null;
                typeData = new byte[rawData.Length - 21];
                for (int index = 0; index < typeData.Length; ++index)
                    typeData[index] = rawData[index + 21];
            }

            return typeData;
        }


        /// <summary>
        /// Returns the file-CRC payload, or null when the message holder is null or the lookup
        /// throws.
        /// </summary>
        private static byte[] GetCRC_MSG_Data(PraxisUDPMessage patMSG)
        {
            if (patMSG == null)
                return null;

            PraxisMessage crcMSG;
            try { crcMSG = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_FILE_CRC]; }
            catch { crcMSG = null; }

            byte[] crcData = null;

            if (crcMSG != null)
                crcData = crcMSG.Data.Data;

            return crcData;
        }

        /// <summary>
        /// Call order matters: FlagApp reads the loader flag set by FlagLoader, and the setup,
        /// retain, factory, P1131, language-pack and AFAS flags copy the application or loader
        /// flag, so they must run after both.
        /// </summary>
        private static void AssignDeviceFiles(PraxisDeviceNode nodeToHandle, PraxisUDPMessage patMSG)
        {
            byte[] typeMSGData = GetTYPE_MSG_Data(patMSG);
            byte[] crcMSGData = GetCRC_MSG_Data(patMSG);

            FlagLoader(nodeToHandle, typeMSGData);
            FlagApp(nodeToHandle, crcMSGData);
            FlagSetup(nodeToHandle);
            FlagRetain(nodeToHandle);
            FlagFactory(nodeToHandle);
            FlagP1131R(nodeToHandle);
            FlagP1131G(nodeToHandle);
            FlagLangPack(nodeToHandle);
            FlagAFASCFG(nodeToHandle);
        }

        /// <summary>
        /// Flags the loader when the device's version string differs from the loader file's.
        /// Without type data the loader is flagged outright; with no loader entry in the device
        /// table the flag is left as it was.
        /// </summary>
        private static void FlagLoader(PraxisDeviceNode nodeToHandle, byte[] msgData)
        {
            if (nodeToHandle.DeviceFileInfo.loaderFile == null)
                return;

            if (msgData == null)
            {
                nodeToHandle.installationForm.loaderFile = true;
                return;
            }

            string ldrVer = "";
            switch (msgData.Length)
            {
                // Caution:  Length 26 data from the device already has the starting  "v".
                // If in doubt, then download an image file to the device and check
                // each response byte with WireShark and Ethereal
                case 14:
                // The accepted lengths select the block layout; both put the four loader version
                // bytes at offsets 6 to 9.
                case 26:
                case 38:
                case 110:
                    ldrVer = string.Format("v{0}.{1}.{2}.{3}", msgData[6], msgData[7], msgData[8], msgData[9]);
                    break;
                case 28:
                case 42:
                case 126:
                    ldrVer = string.Format("v{0}.{1}.{2}.{3}", msgData[6], msgData[7], msgData[8], msgData[9]);
                    break;
                default:
                    if (Settings.log_patmsg)
                        LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (12): invalid size " + msgData.Length + "bytes");
                    break;
            }

            // Exact, case-sensitive string comparison with ldrVer.
            string fileVer = FirmwareChecker.GetFileReadableVersion(nodeToHandle.installationForm.loaderFileName);
            if (ldrVer.Equals(fileVer))
                nodeToHandle.installationForm.loaderFile = false;
            else
                nodeToHandle.installationForm.loaderFile = true;
        }

        /// <summary>
        /// Skips a node with no application file name. A missing CRC message, or one under 6 bytes,
        /// flags the application because the device's CRC can't be read.
        /// </summary>
        private static void FlagApp(PraxisDeviceNode nodeToHandle, byte[] crcMsgData)
        {
            var appFileName = nodeToHandle.installationForm.applicationFileName;

            if ((appFileName == null) || (appFileName.Length < 1))
                return;

            //Flag device for upgrade if crcMSG is unavailable:
            if (crcMsgData == null || crcMsgData.Length < 6)
            {
                nodeToHandle.installationForm.applicationFile = true;
                return;
            }
            
            //Compare crc32 to determine necessary application upgrade:
            var fileCRC = FirmwareChecker.GetFileCRC(nodeToHandle.installationForm.applicationFileName);
            // The device CRC is the 16-bit little-endian value in bytes 4 and 5; bytes 0x34 and
            // 0x12 give 0x1234. A flagged loader forces the application as well.
            ushort ethCrc = (ushort)(crcMsgData[4] | (crcMsgData[5] << 8));

            // Force upgrade of firmware if the loader is flagged for upgrade.
            nodeToHandle.installationForm.applicationFile = (fileCRC == ethCrc && !nodeToHandle.installationForm.loaderFile) ? false : true;
        }

        /// <summary>
        /// Setup, retain, factory, P1131R, P1131G and AFAS configuration follow the application
        /// flag: each is reinstalled exactly when the application is. If the device table doesn't
        /// list the file, the form flag keeps its earlier value.
        /// </summary>
        private static void FlagSetup(PraxisDeviceNode nodeToHandle)
        {
            if (!nodeToHandle.DeviceFileInfo.setupFile) return;

            if (nodeToHandle.installationForm.applicationFile == true)
                nodeToHandle.installationForm.setupFile = true;
            else
                nodeToHandle.installationForm.setupFile = false;
        }

        private static void FlagRetain(PraxisDeviceNode nodeToHandle)
        {
            if (!nodeToHandle.DeviceFileInfo.retainFile) return;

            if (nodeToHandle.installationForm.applicationFile == true)
                nodeToHandle.installationForm.retainFile = true;
            else
                nodeToHandle.installationForm.retainFile = false;
        }

        private static void FlagFactory(PraxisDeviceNode nodeToHandle)
        {
            if (!nodeToHandle.DeviceFileInfo.FactoryFile) return;

            if (nodeToHandle.installationForm.applicationFile == true)
                nodeToHandle.installationForm.factoryDefaultFile = true;
            else
                nodeToHandle.installationForm.factoryDefaultFile = false;
        }

        /// <summary>
        /// P1131R and P1131G act only when the device table lists their own p1131 entries.
        /// </summary>
        private static void FlagP1131R(PraxisDeviceNode nodeToHandle)
        {
            if (!nodeToHandle.DeviceFileInfo.p1131rFile) return;

            if (nodeToHandle.installationForm.applicationFile == true)
                nodeToHandle.installationForm.p1131rFile = true;
            else
                nodeToHandle.installationForm.p1131rFile = false;
        }

        private static void FlagP1131G(PraxisDeviceNode nodeToHandle)
        {
            if (!nodeToHandle.DeviceFileInfo.p1131gFile) return;

            if (nodeToHandle.installationForm.applicationFile == true) 
                nodeToHandle.installationForm.p1131gFile = true;
            else
                nodeToHandle.installationForm.p1131gFile = false;
        }

        /// <summary>
        /// The language pack follows the loader decision, not the application's, and only once a
        /// pack file name is set on the form, as StartUpConfig_Loader does.
        /// </summary>
        private static void FlagLangPack(PraxisDeviceNode nodeToHandle)
        {
            if (nodeToHandle.installationForm.lpFileName == null) return;
            nodeToHandle.installationForm.lpFile = nodeToHandle.installationForm.loaderFile;
        }

        private static void FlagAFASCFG(PraxisDeviceNode nodeToHandle)
        {
            if (!nodeToHandle.DeviceFileInfo.afasCFGFile) return;

            if (nodeToHandle.installationForm.applicationFile == true)
                nodeToHandle.installationForm.afasFile = true;
            else
                nodeToHandle.installationForm.afasFile = false;
        }

        /// <summary>
        /// Pairs the n-th child node with the n-th module block of the type message. A present
        /// module with a real hardware type has its loader and application compared with the files
        /// in firmwareFolder; otherwise both flags are cleared. Returns before touching any module
        /// when there is no type data.
        /// </summary>
        private static void AssignIOMFiles(PraxisDeviceNode nodeToHandle, PraxisUDPMessage patMSG,
            string firmwareFolder, string firmwareFolderStdAlone)
        {
            byte[] msgData = GetTYPE_MSG_Data(patMSG);
            if (msgData == null) return;

            int nModuleIndex = 0;
            foreach (Object node in nodeToHandle.Nodes)
            {
                PraxisIOMNode iomNodeToHandle = node as PraxisIOMNode;

                EthInfo_Module typeVersData = new EthInfo_Module();

                // Length picks the stride: 12 bytes per module for 14, 26, 38 and 110, 14 bytes
                // for 28, 42 and 126, with blocks from offset 14. A block running past the end
                // goes to default. Example: 38 bytes hold module 0 (bytes 14-25) and 1 (26-37);
                // module 2 needs 50 bytes and is zeroed. 110 and 126 bytes each hold eight blocks.
                switch (msgData.Length)
                {
                    //Main CPU and top 4 IO Modules only respond with 14 bytes
                    //  MsgHeader Data          = bytes 0-13
                    //  Bottom 4 IO Module Data = bytes 44-91 will be zeros  
                    case 14:
                    case 26:
                    case 38:
                    case 110:
                        if (msgData.Length < 26 + nModuleIndex * 12)
                            goto default;
                        typeVersData.nHwType = msgData[14 + nModuleIndex * 12];
                        typeVersData.nSwType = msgData[15 + nModuleIndex * 12];
                        typeVersData.nBootloaderMode = msgData[16 + nModuleIndex * 12];
                        typeVersData.nPresent = msgData[17 + nModuleIndex * 12];
                        typeVersData.nRevision = 0;  // not used
                        typeVersData.wCPU = 0;   // not used

                        byte[] verBytes = new byte[4];
                        Array.Copy(msgData, 18 + nModuleIndex * 12, verBytes, 0, 4);
                        // BitConverter uses the machine's byte order; on a little-endian machine
                        // the first of the four bytes becomes the low byte, which GetIOMLVer
                        // prints first.
                        typeVersData.dwBootloaderVersionNumber = BitConverter.ToUInt32(verBytes, 0);

                        Array.Copy(msgData, 22 + nModuleIndex * 12, verBytes, 0, 4);
                        typeVersData.dwFirmareVersionNumber = BitConverter.ToUInt32(verBytes, 0);
                        break;

                    //Full Message for top 4 IO Modules (52 bytes after MsgHeader, 4 bytes CRC)
                    case 28:
                    case 42:
                    case 126:
                        if (msgData.Length < 28 + nModuleIndex * 14)
                            goto default;
                        typeVersData.nHwType = msgData[14 + nModuleIndex * 14];
                        typeVersData.nSwType = msgData[15 + nModuleIndex * 14];
                        // This layout packs bit 0 (bootloader mode) and bit 1 (present) into one
                        // byte, each reduced to 0 or 1: flags 0x03 give 1 and 1, flags 0x02 give 0
                        // and 1.
                        int moduleFlags = msgData[16 + nModuleIndex * 14];

                        typeVersData.nBootloaderMode = (byte)(((moduleFlags & 0x01) == 0) ? 0 : 1);
                        typeVersData.nPresent = (byte)(((moduleFlags & 0x02) == 0) ? 0 : 1);
                        typeVersData.nRevision = msgData[17 + nModuleIndex * 14];

                        byte[] cpuBytes = new byte[2];
                        Array.Copy(msgData, 18 + nModuleIndex * 14, cpuBytes, 0, 2);
                        typeVersData.wCPU = BitConverter.ToUInt16(cpuBytes, 0);

                        verBytes = new byte[4];
                        Array.Copy(msgData, 20 + nModuleIndex * 14, verBytes, 0, 4);
                        typeVersData.dwBootloaderVersionNumber = BitConverter.ToUInt32(verBytes, 0);

                        Array.Copy(msgData, 24 + nModuleIndex * 14, verBytes, 0, 4);
                        typeVersData.dwFirmareVersionNumber = BitConverter.ToUInt32(verBytes, 0);
                        break;

                    default:
                        if (Settings.log_patmsg)
                            LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (11): invalid size " + msgData.Length + "bytes");
                        // An all-zero record has nPresent 0, so below the module is treated as
                        // absent and both its flags are cleared.
                        typeVersData.nHwType = 0;
                        typeVersData.nSwType = 0;
                        typeVersData.nBootloaderMode = 0;
                        typeVersData.nPresent = 0;
                        typeVersData.nRevision = 0;
                        typeVersData.wCPU = 0;

                        typeVersData.dwBootloaderVersionNumber = 0;
                        typeVersData.dwFirmareVersionNumber = 0;
                        break;
                }

                // Hardware type BOARD_TYPE_NONE is treated the same as an absent module: nothing is
                // installed on it.
                if (typeVersData.nPresent != 0 && typeVersData.nHwType != (byte)BoardType.BOARD_TYPE_NONE)
                {
                    FlagIOMLoader(iomNodeToHandle, typeVersData, firmwareFolder, firmwareFolderStdAlone);
                    FlagIOMApp(iomNodeToHandle, typeVersData, firmwareFolder, firmwareFolderStdAlone);
                }
                else
                {
                    iomNodeToHandle.installationForm.loaderFile = false;
                    iomNodeToHandle.installationForm.applicationFile = false;
                }

                if (iomNodeToHandle.installationForm.loaderFile ||
                    iomNodeToHandle.installationForm.applicationFile)
                    InvokeCheckTreeNode(iomNodeToHandle, true);
                else
                    InvokeCheckTreeNode(iomNodeToHandle, false);

                // Advances for every child, whether or not its block was decoded, keeping children
                // and blocks aligned.
                ++nModuleIndex;
            }

            //Expand node if iom is checked:
            foreach (TreeNode node in nodeToHandle.Nodes)
            {
                // Read from the module's form, which the check above follows: off the UI thread
                // that check is only queued and Checked may still hold the old value.
                IOMInstallationForm iomForm = ((PraxisIOMNode)node).installationForm;
                if (iomForm.loaderFile || iomForm.applicationFile)
                {
                    InvokeExpandNode(nodeToHandle);
                    break;
                }
            }
        }

        /// <summary>
        /// The folder is joined to the file name by plain concatenation, so it must already end in
        /// a separator. Only called for present modules, so the device version is never "Unknown"
        /// here.
        /// </summary>
        private static void FlagIOMLoader(PraxisIOMNode iomNodeToHandle, EthInfo_Module typeVersData, 
            string firmwareFolder, string firmwareFolderStdAlone)
        {
            string fileVer = FirmwareChecker.GetFileReadableVersion(firmwareFolder + iomNodeToHandle.installationForm.loaderFileName);
            string deviceVer = GetIOMLVer(typeVersData);

            if (fileVer.Equals(deviceVer))
                iomNodeToHandle.installationForm.loaderFile = false;
            else
                iomNodeToHandle.installationForm.loaderFile = true;
        }

        /// <summary>
        /// Same comparison for the module application, using the firmware version number.
        /// </summary>
        private static void FlagIOMApp(PraxisIOMNode iomNodeToHandle, EthInfo_Module typeVersData, 
            string firmwareFolder, string firmwareFolderStdAlone)
        {
            string fileVer = FirmwareChecker.GetFileReadableVersion(firmwareFolder + iomNodeToHandle.installationForm.applicationFileName);
            string deviceVer = GetIOMFVer(typeVersData);

            if (fileVer.Equals(deviceVer))
                iomNodeToHandle.installationForm.applicationFile = false;
            else
                iomNodeToHandle.installationForm.applicationFile = true;
        }

        /// <summary>
        /// The module's version bytes come major first, so the little-endian value holds the major
        /// number in its low byte, as the properties dialog reads it.
        /// </summary>
        private static string GetIOMLVer(EthInfo_Module data)
        {
            string ver = "Unknown";
            if (data.nPresent != 0)
                ver = string.Format("v{3}.{2}.{1}.{0}", data.dwBootloaderVersionNumber >> 24, 
                    (data.dwBootloaderVersionNumber >> 16) & 0xFF,
                    (data.dwBootloaderVersionNumber >> 8) & 0xFF,                 
                    data.dwBootloaderVersionNumber & 0xFF);
            return ver;
        }

        private static string GetIOMFVer(EthInfo_Module data)
        {
            string ver = "Unknown";
            if (data.nPresent != 0)
                ver = string.Format("v{3}.{2}.{1}.{0}", data.dwFirmareVersionNumber >> 24,
                    (data.dwFirmareVersionNumber >> 16) & 0xFF,
                    (data.dwFirmareVersionNumber >> 8) & 0xFF,
                    data.dwFirmareVersionNumber & 0xFF);
            return ver;
        }

        private static bool ApplicationCompatible(string applicationFilePath, string secondaryFilePath)
        {
            string applicationFileID = FirmwareChecker.GetFileReadableVersion(applicationFilePath);
            string secondaryFileID = FirmwareChecker.GetFileReadableVersion(secondaryFilePath);
            return applicationFileID.Equals(secondaryFileID);
        }

        /// <summary>
        /// Fallback when the device doesn't answer: sets the form flag for each file type the
        /// device table provides. It only sets flags to true and never clears one.
        /// </summary>
        private static void CheckAvailableFiles(PraxisDeviceNode nodeToHandle)
        {
            var fileInfo = nodeToHandle.DeviceFileInfo;

            if (fileInfo.loaderFile != null && fileInfo.loaderFile.Length > 0)
                nodeToHandle.installationForm.loaderFile = true;

            if (fileInfo.GetApplicationFiles() != null && fileInfo.GetApplicationFiles().Length > 0)
                nodeToHandle.installationForm.applicationFile = true;

            if (fileInfo.retainFile == true)
                nodeToHandle.installationForm.retainFile = true;

            if (fileInfo.FactoryFile == true)
                nodeToHandle.installationForm.factoryDefaultFile = true;

            if (fileInfo.setupFile == true)
                nodeToHandle.installationForm.setupFile = true;

            if (fileInfo.p1131rFile == true)
                nodeToHandle.installationForm.p1131rFile = true;

            if (fileInfo.p1131gFile == true)
                nodeToHandle.installationForm.p1131gFile = true;

            if (fileInfo.GetLanguagePackFiles() != null && fileInfo.GetLanguagePackFiles().Length > 0)
                nodeToHandle.installationForm.lpFile = true;

            if (fileInfo.afasCFGFile == true)
                nodeToHandle.installationForm.afasFile = true;
        }



        /// <summary>
        /// Delegate types that let the check and expand operations be posted to the UI thread with
        /// BeginInvoke.
        /// </summary>
        private delegate void CheckTreeNode(TreeNode nodeToHandle, bool check);
        private static void checkTreeNode(TreeNode nodeToHandle, bool check)
        {
            nodeToHandle.Checked = check;
        }

        private delegate void ExpandNodeDelegate(TreeNode node);
        private static void ExpandNode(TreeNode node)
        {
            node.Expand();
        }

        /// <summary>
        /// Sets the check directly when the node is in no tree or the caller is on the UI thread;
        /// otherwise posts it and returns at once, before the change is applied.
        /// </summary>
        private static void InvokeCheckTreeNode(TreeNode nodeToHandle, bool check)
        {
            TreeView tree = nodeToHandle.TreeView;
            if (tree != null && tree.InvokeRequired)
                tree.BeginInvoke(new CheckTreeNode(checkTreeNode), new object[] { nodeToHandle, check });
            else
                nodeToHandle.Checked = check;
        }

        /// <summary>
        /// Does nothing for a node not in a tree; from a worker thread the expansion is posted and
        /// happens later.
        /// </summary>
        private static void InvokeExpandNode(TreeNode node)
        {
            TreeView tree = node.TreeView;
            if (tree == null) return;

            if (tree.InvokeRequired)
                tree.BeginInvoke(new ExpandNodeDelegate(ExpandNode), new object[] { node });
            else
                node.Expand();
        }
    }
}
