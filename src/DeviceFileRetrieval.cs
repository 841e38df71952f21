/*
 * Downloads files over TFTP from the checked top-level device nodes of a tree and reports progress
 * in a status text box. RetrieveDeviceFiles clears node colors, then for each checked node
 * NodeDownloadHandler runs the log-file, retain-binary and factory-default downloads. Each
 * download is chosen by flags in the node's retrieveForm and records its outcome in the node's
 * retrieveResultForm. Before fetching the log, the code resets a device that reports loader mode,
 * then fetches the log in two parts and merges them behind a header. Node colors and the main
 * form's retain flag then show whether all, some or none of the devices succeeded.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using XPUploading;

using ZalleLor_Global_DotNet;
using FirmwareTool.TFT_Logging;
using FirmwareTool.Device;

using FirmwareTool.ErrorHandling;
using FirmwareTool.Device.Upload_XmlData;

namespace FirmwareTool
{
    /// <summary>
    /// Keeps the collection and status box given at construction, and each RetrieveDeviceFiles call
    /// works on that same collection.
    /// </summary>
    class DeviceFileRetrieval
    {
        /// <summary>
        /// Nodes are reset to black, then turn green when all of their downloads succeed and red
        /// when any fails. Green and red also color the status box when all or none of the devices
        /// succeed, and orange colors it only on partial success.
        /// </summary>
        static Color defaultColor = Color.Black;
        static Color successfulDownloadColor = Color.Green;
        static Color failedDownloadColor = Color.Red;
        static Color timeoutDownloadColor = Color.Orange;

        /// <summary>
        /// Block size passed to every TFTP Get call below.
        /// </summary>
        const int deviceTFTPBlockSize = 512;

        /// <summary>
        /// Only the top-level nodes of this collection are checked for download, but
        /// ResetCollectionStatus also walks their children.
        /// </summary>
        TreeNodeCollection collectionToDownload;

        /// <summary>
        /// Target of every status message. It must already have a window handle, because
        /// InvokeChangeControlText calls BeginInvoke on it without checking.
        /// </summary>
        TextBox textBoxStatus;

        //code to delegate updating the listBoxStatus so that the main thread may do so.
        delegate void ChangeControlTextDel(string textToUpdate);
        /// <summary>
        /// Matches BackGroundColChange, so InvokeBackGroundColChange can post it together with the
        /// target control and the color.
        /// </summary>
        delegate void BackGroundColChangeDel(Control control, Color color);


        /// <summary>
        /// Only stores the references; nothing is read from the tree until RetrieveDeviceFiles
        /// runs.
        /// </summary>
        public DeviceFileRetrieval(TreeNodeCollection collectionToHandle, TextBox textBoxStatus)
        {
            collectionToDownload = collectionToHandle;
            this.textBoxStatus = textBoxStatus;
        }

        /// <summary>
        /// Handles the checked devices one after another and blocks until the last one is done, and
        /// the per-device work sleeps for seconds at a time. It returns early when no node is
        /// checked, leaving bRetrieveLogRetainFile untouched. Example: three checked nodes with two
        /// successes give the orange partial result and keep the files.
        /// </summary>
        public void RetrieveDeviceFiles(EthInfo_Collector infoCollector, bool forceLoader, bool autoRestart)
        {
            // Colors left from a previous run are cleared first, so a node only turns green or red
            // from this run's result.
            ResetCollectionStatus(collectionToDownload);
            int checkedDevices = 0;
            int successfulRetrieves = 0;

            // Counted up front so the final comparison can tell whether all, some or none of the
            // devices succeeded.
            for (int i = 0; i < collectionToDownload.Count; i++)
            {
                if (collectionToDownload[i].Checked)
                {
                    checkedDevices++;
                }
            }
            // With nothing checked, the status box gets the system control color rather than a
            // result color.
            if (checkedDevices == 0)
            {
                
                InvokeBackGroundColChange(textBoxStatus, SystemColors.Control);
                InvokeChangeControlText("No devices flagged for file retrieval.");
                return;
            }

            // If we're this far in, some devices are checked.
            for (int i = 0; i < collectionToDownload.Count; i++)
            {
                if (collectionToDownload[i].Checked)
                {
                    // The "as" cast gives null for a checked node that is not an PraxisDeviceNode,
                    // and NodeDownloadHandler then throws on its first dereference.
                    PraxisDeviceNode tempNode = collectionToDownload[i] as PraxisDeviceNode;
                    // NodeDownloadHandler returns 1 or 0 for each device, so successfulRetrieves
                    // ends between 0 and checkedDevices.
                    successfulRetrieves += NodeDownloadHandler(infoCollector, ref tempNode, forceLoader, autoRestart);
                }
            }

            // Equal counts mean every checked device returned 1, for example 2 of 2.
            if (checkedDevices == successfulRetrieves)
            {
                InvokeBackGroundColChange(textBoxStatus, successfulDownloadColor);
                InvokeChangeControlText("All retrieves successful.");

                // Here we're telling the main form not to delete the files.
                FormFirmwareTool.MyApp.bRetrieveLogRetainFile = true;

            }
            else if (successfulRetrieves == 0 && checkedDevices != 0)
            {
                // checkedDevices is never zero here because that case returned earlier, so this
                // branch means none succeeded, for example 0 of 3.
                InvokeBackGroundColChange(textBoxStatus, failedDownloadColor);
                InvokeChangeControlText("All retrieves failed.");

                // We're telling the main form not to save any files we might've gotten.
                FormFirmwareTool.MyApp.bRetrieveLogRetainFile = false;
            }
            else
            {
                // Some but not all devices succeeded, for example 1 of 3, and the files are still
                // kept.
                InvokeBackGroundColChange(textBoxStatus, timeoutDownloadColor);
                InvokeChangeControlText("Partial retrieve success.");

                // Here we're telling the main form not to delete the files.
                FormFirmwareTool.MyApp.bRetrieveLogRetainFile = true;
            }
            
        }


        /// <summary>
        /// Recurses into each node's Nodes, so nodes at every depth go back to defaultColor, not
        /// only the nodes that can be downloaded.
        /// </summary>
        void ResetCollectionStatus(TreeNodeCollection collectionToReset)
        {
            for (int i = 0; i < collectionToReset.Count; i++)
            {
                collectionToReset[i].ForeColor = defaultColor;

                // If our current node has a grand-parent, then recursively call this method to update 
                // that node's colors.
                if (collectionToReset[i].Nodes.Count > 0)
                {
                    ResetCollectionStatus(collectionToReset[i].Nodes);
                }
            }
        }

        /// <summary>
        /// This method handles the downloading for a single node and disambuiguates device firmware for those that need it.
        /// </summary>
        /// <param name="nodeToHandle"></param>
        /// <param name="forceLoader"></param>
        /// <param name="autoRestart"></param>
        /// <returns></returns>
        int NodeDownloadHandler(EthInfo_Collector infoCollector, ref PraxisDeviceNode nodeToHandle, 
            bool forceLoader, bool autoRestart)
        {
            // Stays 0 and only starts the sum below.
            int numberOfSuccessfulDownloads = 0;

            //The device get method uses a string for files, we need to cast the ip.
            string deviceIP = nodeToHandle.IPAddress.ToString();

            // One client per device, shared by the three downloads, each of which asks for its own
            // remote file name.
            TFTPClient deviceTalker = new TFTPClient(deviceIP);

            Console.WriteLine("Retrieving files from Device Number: " + nodeToHandle.DeviceNumber.ToString());
            InvokeChangeControlText("Retrieving files from Device Number: " + nodeToHandle.DeviceNumber.ToString());

            // The result is ignored. This call only waits, for up to ten rounds of pinging, before
            // any transfer starts.
            DeviceResponding(deviceIP, 10);

            // All three downloads always run, in the order log, retain, factory, because + does
            // not short-circuit. Each returns 1 when it succeeded or was not requested, so the
            // node counts as successful only when the sum reaches 3. Example: the log fails (0)
            // and the other two return 1, giving 2 < 3, so the node turns red and 0 is returned.
            if (numberOfSuccessfulDownloads +
                LogFileDownload(infoCollector, ref nodeToHandle, ref deviceTalker) +
                RetainBinaryDownload(ref nodeToHandle, ref deviceTalker) +
                FactoryDefaultDownload(ref nodeToHandle, ref deviceTalker) < 3)
            {
                // Red marks a device with any failed file, even when the other two files were
                // saved.
                nodeToHandle.ForeColor = failedDownloadColor;
                return 0;
            }
            nodeToHandle.ForeColor = successfulDownloadColor;
            return 1;
        }

        /// <summary>
        /// Returns 1 both when the retain binary was saved and when it was not requested, so an
        /// unrequested file never fails a node. It returns 0 only when the attempt threw, and
        /// retrieveResultForm.retainBinFile is written only when a download was actually tried.
        /// </summary>
        int RetainBinaryDownload(ref PraxisDeviceNode nodeToHandle, ref TFTPClient deviceTFTP)
        {
            if (nodeToHandle.retrieveForm.retrieveRetainBinary)
            {
                string deviceNumberString = DeviceStringRepresentation(ref nodeToHandle);
                string filePrefix = "RetainXP";
                string fileSufix = "_" + System.DateTime.Now.ToString("yyyyMMdd") + ".BIN";

                // For device 7 the name is RetainXP07_ followed by the current date as yyyyMMdd
                // and then .BIN, so two runs on the same day target the same path.
                string fileName = filePrefix + deviceNumberString +
                    fileSufix;

                // A null destination still concatenates here, and the failure then happens inside
                // the try when the directory is checked and created.
                string savedRetainBinaryFile = nodeToHandle.retrieveForm.retainBinaryDestination + "\\" +
                    fileName;

                Console.WriteLine("Retrieving retain binary file from Device Number: " + nodeToHandle.DeviceNumber);
                InvokeChangeControlText(
                    "Retrieving retain binary file from Device Number: "
                    + nodeToHandle.DeviceNumber);

                try
                {
                    // Creating the folder inside the try means a bad or unwritable path is
                    // reported as a failed attempt instead of escaping to the caller.
                    if (!Directory.Exists(nodeToHandle.retrieveForm.retainBinaryDestination))
                    {
                        Directory.CreateDirectory(nodeToHandle.retrieveForm.retainBinaryDestination);
                    }

                    // Fetches the remote file retain.bin into the local path, and any exception
                    // from the transfer lands in the catch below.
                    deviceTFTP.Get("retain.bin", savedRetainBinaryFile, deviceTFTPBlockSize);
                    nodeToHandle.retrieveResultForm.retainBinFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.Successful;

                    Console.WriteLine("Device " + nodeToHandle.DeviceNumber + " retain binary file successfully retrieved.");
                    InvokeChangeControlText(
                        "Device " + nodeToHandle.DeviceNumber + " retain binary file successfully retrieved.");
                }
                catch (Exception e)
                {
                    // FailedAttempt is recorded before returning 0, so the result form agrees with
                    // the red node color.
                    nodeToHandle.retrieveResultForm.retainBinFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.FailedAttempt;

                    Console.WriteLine(e.Message);
                    Console.WriteLine("Device " + nodeToHandle.DeviceNumber + " retain binary file retrieval failed.");
                    InvokeChangeControlText(
                        "Device " + nodeToHandle.DeviceNumber + " retain binary file retrieval failed.");

                    return 0;
                }

            }
            return 1;
        }

        /// <summary>
        /// Same pattern as RetainBinaryDownload, driven by FactoryDefaultFile and
        /// FactoryDefaultDestination. It fetches factory.bin into FactoryXP followed by the
        /// two-digit number, the date and .BIN, and returns 1 when the file was not requested.
        /// </summary>
        int FactoryDefaultDownload(ref PraxisDeviceNode nodeToHandle, ref TFTPClient deviceTFTP)
        {
            if (nodeToHandle.retrieveForm.FactoryDefaultFile)
            {
                string deviceNumberString = DeviceStringRepresentation(ref nodeToHandle);
                string filePrefix = "FactoryXP";
                string fileSufix = "_" + System.DateTime.Now.ToString("yyyyMMdd") + ".BIN";

                string fileName = filePrefix + deviceNumberString +
                    fileSufix;

                string savedFactoryDefaultFile = nodeToHandle.retrieveForm.FactoryDefaultDestination 
                    + "\\" + fileName;

                Console.WriteLine("Retrieving Factory Defaults from Device Number: " + nodeToHandle.DeviceNumber);
                InvokeChangeControlText(
                    "Retrieving Factory Defaults from Device Number: "
                    + nodeToHandle.DeviceNumber);

                try
                {
                    // The folder check sits inside the try, so a path error becomes a recorded
                    // failed attempt.
                    if (!Directory.Exists(nodeToHandle.retrieveForm.FactoryDefaultDestination))
                    {
                        Directory.CreateDirectory(nodeToHandle.retrieveForm.FactoryDefaultDestination);
                    }

                    deviceTFTP.Get("factory.bin", savedFactoryDefaultFile, deviceTFTPBlockSize);
                    nodeToHandle.retrieveResultForm.FactoryDefaultFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.Successful;

                    Console.WriteLine("Device " + nodeToHandle.DeviceNumber + " Factory Defaults successfully retrieved.");
                    InvokeChangeControlText(
                        "Device " + nodeToHandle.DeviceNumber + " Factory Defaults successfully retrieved.");
                }
                catch (Exception e)
                {
                    nodeToHandle.retrieveResultForm.FactoryDefaultFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.FailedAttempt;

                    Console.WriteLine(e.Message);
                    Console.WriteLine("Device " + nodeToHandle.DeviceNumber + " Factory Defaults retrieval failed.");
                    InvokeChangeControlText(
                        "Device " + nodeToHandle.DeviceNumber + " Factory Defaults retrieval failed.");

                    return 0;
                }

            }
            return 1;
        }
        /// <summary>
        /// This function checks if the Device Loader is active and, if so, restarts the device into the
        /// application. Then starts retrieving and merging the files.
        /// </summary>
        /// <param name="nodeToHandle"></param>
        /// <param name="deviceTFTP"></param>
        /// <returns></returns>
        int LogFileDownload(EthInfo_Collector infoCollector, ref PraxisDeviceNode nodeToHandle, ref TFTPClient deviceTFTP)
        {
            // When no log is requested, this returns 1 without contacting the device.
            if (nodeToHandle.retrieveForm.retrieveLogFile)
            {
                string deviceNumberString = DeviceStringRepresentation(ref nodeToHandle);
                string deviceIP = nodeToHandle.IPAddress.ToString();

                // Used only to send the reset command.
                PraxisUDP deviceTalk = new PraxisUDP();
                //Here we check if the device is in LOADER mode. We need it active.
                ZalleLor_Global_DotNet.PraxisUDPMessage myMessage = new PraxisUDPMessage();

                // Makes up to three GetDeviceInfo attempts, 100 ms apart, and stops at the first
                // success. The sleep also runs after the successful call.
                bool successfulCheck = false;
                for (int i = 0; i < 3 && (successfulCheck == false); i++)
                {
                    successfulCheck = infoCollector.GetDeviceInfo(nodeToHandle.IPAddress, myMessage);
                    Thread.Sleep(100);
                }

                // A device whose reply reports loader mode is reset and given 10 s before polling.
                // If every query failed, no reset is sent and the code goes straight to waiting
                // for a ping.
                if (successfulCheck && GetLoaderStatus(myMessage))
                {
                    deviceTalk.fResetXProcessor(deviceIP, 1);
                    Thread.Sleep(10000);
                }
                // DeviceResponding gets up to 90 rounds. If the device never answers, the loader
                // re-check is skipped and the TFTP transfers are tried anyway.
                if (DeviceResponding(deviceIP, 90))
                {
                    // A fresh message: Populate keeps the reply from before the reset.
                    myMessage = new PraxisUDPMessage();
                    successfulCheck = false;
                    for (int i = 0; i < 3 && (successfulCheck == false); i++)
                    {
                        successfulCheck = infoCollector.GetDeviceInfo(nodeToHandle.IPAddress, myMessage);
                        Thread.Sleep(100);
                    }
                    // Still being in loader after the reset means the log cannot be read. This
                    // path returns 0 without writing retrieveResultForm.logFile or posting a
                    // status message.
                    if (successfulCheck && GetLoaderStatus(myMessage))
                    {
                        Console.WriteLine("Device " + deviceNumberString + " could not be started in application. Can not retrieve log file.");
                        return 0;
                    }
                }

                // Both parts go to temporary names in the log folder: for device 7, LogXP07_ plus
                // the date with .tmp1 for the setup part and .tmp2 for the data part.
                string filePrefix = "LogXP";
                string fileSuffixLogSetup = "_" + System.DateTime.Now.ToString("yyyyMMdd") + ".tmp1";
                string fileSuffixLogData = "_" + System.DateTime.Now.ToString("yyyyMMdd") + ".tmp2";

                string fileNameLogSetup = filePrefix + deviceNumberString +
                    fileSuffixLogSetup;
                string fileNameLogData = filePrefix + deviceNumberString +
                    fileSuffixLogData;

                string savedLogSetup = nodeToHandle.retrieveForm.logFileDestination +
                    "\\" + fileNameLogSetup;
                string savedLogData = nodeToHandle.retrieveForm.logFileDestination +
                    "\\" + fileNameLogData;

                Console.WriteLine("Retrieving log file from Device Number: " + deviceNumberString);
                InvokeChangeControlText("Retrieving log file from Device Number: " + deviceNumberString);

                try
                {
                    // Folder creation shares the try with part 1, so a folder error is reported as
                    // a part 1 failure.
                    if (!Directory.Exists(nodeToHandle.retrieveForm.logFileDestination))
                    {
                        Directory.CreateDirectory(nodeToHandle.retrieveForm.logFileDestination);
                    }

                    // The log parts use the overload that takes octet mode and an extra 30000
                    // argument, unlike the two binary downloads.
                    deviceTFTP.Get("log_setup.bin", savedLogSetup, TFTPClient.Modes.Octet, deviceTFTPBlockSize, 30000);
                }
                catch (Exception e)
                {
                    nodeToHandle.retrieveResultForm.logFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.FailedAttempt;

                    Console.WriteLine(e.Message);
                    Console.WriteLine("Device " + deviceNumberString + " log file part 1 retrieval failed.");
                    InvokeChangeControlText("Device " + deviceNumberString + " log file part 1 retrieval failed.");

                    return 0;
                }
                try
                {
                    // Part 2 is fetched only after part 1 arrived, into its own try so that its
                    // failure can clean up part 1.
                    deviceTFTP.Get("log_data.bin", savedLogData, TFTPClient.Modes.Octet, deviceTFTPBlockSize, 30000);

                }
                catch (Exception e)
                {
                    nodeToHandle.retrieveResultForm.logFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.FailedAttempt;

                    Console.WriteLine(e.Message);
                    Console.WriteLine("Device " + deviceNumberString + " log file part 2 retrieval failed.");
                    InvokeChangeControlText("Device " + deviceNumberString + " log file part 2 retrieval failed.");

                    // Only the part 1 file is deleted on this path.
                    File.Delete(savedLogSetup);

                    return 0;
                }

                string filePrefixMerge = "LogXP";
                string fileSuffixMerge = "_" + System.DateTime.Now.ToString("yyyyMMdd") +
                    ".bin";
                // For device 7 this is LogXP07_ plus the date and .bin, in the same folder as the
                // temporary parts.
                string fileMerge = filePrefixMerge + deviceNumberString + fileSuffixMerge;
                // savedLogFile will be the final destination of our merged files.
                string savedLogFile = nodeToHandle.retrieveForm.logFileDestination +
                    "\\" + fileMerge;

                // LogFileMerge deletes both temporary parts only when it succeeds.
                if (!LogFileMerge(savedLogSetup, savedLogData, savedLogFile))
                {
                    Console.WriteLine("Error in merging log file components.");
                    InvokeChangeControlText("Error in merging log file components.");

                    nodeToHandle.retrieveResultForm.logFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.FailedAttempt;
                    return 0;
                }

                Console.WriteLine("Device " + deviceNumberString + " log file successfully retrieved.");
                InvokeChangeControlText("Device " + deviceNumberString + " log file successfully retrieved.");

                // Our form maintains a log result ENUM as it communicates with the main device form
                nodeToHandle.retrieveResultForm.logFile = (int)DeviceRetrieveResultForm.RetrieveSuccess.Successful;

            }

            // Returns 1 both after a merged log was saved and when no log was requested.
            return 1;
        }
        /// <summary>
        /// Merges the separate files downloaded, adding a File header in the process.
        /// </summary>
        /// <param name="part1Location"></param>
        /// <param name="part2Location"></param>
        /// <param name="logFileDestination"></param>
        /// <returns></returns>
        bool LogFileMerge(string part1Location, string part2Location, string logFileDestination)
        {
            // Declared outside the try so the catch can close whichever parts were already open.
            FileStream part1Log = null;
            FileStream part2Log = null;
            FileStream savedLog;

            const int seekPosition = 0;
            // 6291456 is 6 × 1024 × 1024. It fixes how many data-part bytes are written, not a
            // position in the header.
            const int headerOffSet = 6291456; // 6 MB offset to make size more "even"

            // This code only fills the header's time fields and sizes, and Write decides how they
            // are laid out in the file.
            LogFileHeader logHeader = new LogFileHeader();

            try
            {
                // Opened in the order part 1, part 2, destination; FileMode.Create truncates an
                // existing merged file with the same name.
                part1Log = new FileStream(part1Location, FileMode.Open, FileAccess.Read);
                part2Log = new FileStream(part2Location, FileMode.Open, FileAccess.Read);
                savedLog = new FileStream(logFileDestination, FileMode.Create);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("Error accessing temporary files or creating log file. Application might " +
                    "not have sufficient read/write permissions.");
                InvokeChangeControlText("Error accessing temporary files or creating log file. Application might " +
                    "not have sufficient read/write permissions.");
                // Parts opened before the failure are closed, so the temporary files stay free.
                if (part1Log != null) part1Log.Close();
                if (part2Log != null) part2Log.Close();

                return false;
            }

            // Part 1 is buffered whole, while part 2 gets a fixed buffer of 6291456 bytes, which
            // starts zero-filled.
            byte[] part1Buffer = new byte[part1Log.Length];
            byte[] part2Buffer = new byte[headerOffSet];

            //We need to fill up the header file.
            logHeader.TimeDate.Year = System.DateTime.Now.ToString("yyyy");
            // Each time field is stored as a zero-padded string taken from its own DateTime.Now
            // call.
            logHeader.TimeDate.Month = System.DateTime.Now.ToString("MM");
            logHeader.TimeDate.Day = System.DateTime.Now.ToString("dd");
            logHeader.TimeDate.Hour = System.DateTime.Now.ToString("HH");
            logHeader.TimeDate.Minute = System.DateTime.Now.ToString("mm");
            logHeader.TimeDate.Second = System.DateTime.Now.ToString("ss");
            // The sizes are the real part lengths, so DataSize can differ from the 6291456 bytes
            // that are written for part 2.
            logHeader.SetupSize = (uint)part1Log.Length;
            logHeader.DataSize = (uint)part2Log.Length;
            // FileSize adds 5 to the two sizes; for example, 1000 setup bytes and 4000 data bytes
            // give 5005.
            logHeader.FileSize = 5 + logHeader.SetupSize + logHeader.DataSize;
            // The header is written at position 0 of the new file. If Write reports failure, the
            // parts are closed and the merge fails, leaving both temporary files in place.
            if (!logHeader.Write(savedLog, seekPosition))
            {
                part1Log.Close();
                part2Log.Close();
                return false;
            }
            try
            {
                // Append mode.
                savedLog = new FileStream(logFileDestination, FileMode.Append);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                part1Log.Close();
                part2Log.Close();
                return false;
            }


            // _Log holds the file directly in binary
            BinaryWriter _Log = new BinaryWriter(savedLog);

            // Reads part 1 into its buffer in one call.
            part1Log.Read(part1Buffer, 0, (int)part1Log.Length);

            // Part 2 is read from its start, for at most 6291456 bytes.
            part2Log.Position = seekPosition;
            part2Log.Read(part2Buffer, 0, headerOffSet);

            _Log.Write(part1Buffer, 0, (int)part1Log.Length);
            // All 6291456 buffer bytes are written whatever part 2's length is. A 4000-byte part 2
            // is followed by 6287456 zero bytes, and anything past 6291456 bytes is left out.
            _Log.Write(part2Buffer, 0, headerOffSet);

            part1Log.Close();
            part2Log.Close();
            // Closing the BinaryWriter also closes savedLog underneath it.
            _Log.Close();

            // The temporary parts are removed only after the merged file has been closed.
            File.Delete(part1Location);
            File.Delete(part2Location);

            return true;
        }

        /// <summary>
        /// Takes the ip and converts into a string whose chars can be used between a prefix and suffix of saved file locations.
        /// </summary>
        /// <param name="nodeToHandle"></param>
        /// <returns></returns>
        string DeviceStringRepresentation(ref PraxisDeviceNode nodeToHandle)
        {
            string deviceNumberString = "";
            //We adjust the number to look like the IP, so that it can
            //be read.
            if (nodeToHandle.DeviceNumber < 10)
            {
                // Device numbers below 10 get a leading zero: 7 gives "07", while 12 and 100 stay
                // as they are.
                deviceNumberString = "0" + nodeToHandle.DeviceNumber.ToString();
            }
            else
            {
                deviceNumberString = nodeToHandle.DeviceNumber.ToString();
            }


            return deviceNumberString;
        }

        /// <summary>
        /// Pings a device's ip for a specified number of attempts and sends the appropriate results.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="secondsToWait"></param>
        /// <returns></returns>
        bool DeviceResponding(string ipAddress, int secondsToWait)
        {

            // Each round calls XPPinger with two tries.
            int pingfreqmultiplier = 2;
            int deviceResponse = 0;

            // secondsToWait counts rounds, and the loop stops at the first round that returns 1.
            // How long a round takes depends on each ping and on the sleeps in XPPinger.
            for (int i = 0; i < secondsToWait && deviceResponse == 0; i++)
            {
                deviceResponse = XPPinger(ipAddress, pingfreqmultiplier);
            }

            // XPPinger only returns 0 or 1, so true means the last round got an answer.
            if(deviceResponse == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pings the device up to the given number of tries, waiting longer after a ping that returned 2.
        /// </summary>
        /// <param name="sIPAddress"></param>
        /// <param name="iTries"></param>
        /// <returns>1 if the device answered, otherwise 0.</returns>
        int XPPinger(string sIPAddress, int iTries)
        {
            // Passed to DoPingFunction and also used as the base of the wait below.
            int pingTimeout = 500;
            int pingResult = 0;

            for (int i = 0; i < iTries; i++)
            {
                // Only a result of 1 counts as an answer. Any result other than 1 or 2 moves
                // straight on to the next try.
                pingResult = FormFirmwareTool.MyApp.DoPingFunction(sIPAddress, pingTimeout);
                if (pingResult == 1)
                {
                    return 1;
                }
                if (pingResult == 2)
                {
                    // After a result of 2 the wait is pingTimeout × iTries, which is 1000 ms when
                    // DeviceResponding passes 2 tries.
                    Thread.Sleep(pingTimeout * iTries);
                }
            }

            return 0;
        }

        /// <summary>
        /// This function is to be used for deciding whether or not we should throw a
        /// reboot command depending on the files to be retrieved.
        /// 
        /// We may no longer need it.
        /// </summary>
        /// <param name="retrievalForm"></param>
        /// <returns></returns>
        int FilesToRetrieve(DeviceRetrievalForm retrievalForm)
        {
            // Counts only the retain-binary and log flags and leaves out FactoryDefaultFile, so a
            // form with all three set gives 2.
            int numberOfFiles = 0;


            numberOfFiles += retrievalForm.retrieveRetainBinary ? 1 : 0;
            numberOfFiles += retrievalForm.retrieveLogFile ? 1 : 0;

            return numberOfFiles;
        }

        /// <summary>
        /// Returns true only when the TYPE payload's loader field is exactly 1, and a missing
        /// payload or an unlisted length gives false. The payload length decides where that field
        /// is. For 14, 26, 38 or 110 bytes it is the whole of byte 4, so a byte 4 of 3 gives false.
        /// For 28, 42 or 126 bytes it is the low bit of byte 2, so 0x03 gives true.
        /// </summary>
        static internal bool GetLoaderStatus(PraxisUDPMessage patMSG)
        {
            // TYPE = Type, ModelDescription, FPGAInfo, ProcessorInfo
            byte[] buffTYPE = GetTYPE_MSG_Data(patMSG);
            int nLoaderStatus;
            if (buffTYPE == null)
                return false;
            switch (buffTYPE.Length)
            {
                case 14:				// MG-II    209 + profiles
                case 26:				// MG-III LS 401
                // MAGELLAN BOXES
                case 38:				// MG-III ES 847
                case 110:				// MG-2050
                    nLoaderStatus = buffTYPE[4];
                    break;

                case 28:				// MG-II ES 259
                case 42:				// MG-III LS2 401
                case 126:				// MG-2150
                    nLoaderStatus = buffTYPE[2] & 0x01;
                    break;

                default:
                    // Unlisted lengths are logged only when Settings.log_patmsg is set.
                    if (Settings.log_patmsg)
                        log4net.LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (2): invalid size " + buffTYPE.Length + "bytes");
                    return false;
            }
            switch (nLoaderStatus)
            {
                case 0:
                    return false;
                case 1:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// This is used for obtaining the general protocol information associated to identify devices
        /// over the network.
        /// </summary>
        /// <param name="patMSG"></param>
        /// <returns></returns>
        static byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
        {
            // Tries the plain TYPE message first. Any exception from that lookup is treated as an
            // absent message, and the TYPE_AND_CRC message is tried next.
            PraxisMessage pmTYPE;
            try
            {
                pmTYPE = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch
            {
                pmTYPE = null;
            }
            byte[] data = null;
            if (pmTYPE != null)
            {
                data = pmTYPE.Data.Data;
            }
            else
            {
                try
                {
                    pmTYPE = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                }
                catch
                {
                    // When neither message can be looked up, the caller gets null, which
                    // GetLoaderStatus reports as not in loader.
                    return null;
                }
                byte[] fullData = pmTYPE.Data.Data;
                // A TYPE_AND_CRC payload shorter than 21 bytes holds no type data.
                if (fullData.Length < 21)
                    return null;
                // The first 21 bytes are skipped: a 47-byte payload yields 26 bytes copied from
                // index 21. A payload of exactly 21 bytes yields an empty array, which
                // GetLoaderStatus rejects by its length.
                data = new byte[fullData.Length - 21];
                for (int i = 0; i < data.Length; i++)
                    data[i] = fullData[i + 21];
            }

            return data;
        }

        /// <summary>
        /// Runs on the UI thread through ChangeControlTextDel.
        /// </summary>
        void ChangeControlText(string textToUpdate)
        {
            textBoxStatus.Text = textToUpdate;
        }

        /// <summary>
        /// Runs on the UI thread through BackGroundColChangeDel, or is bypassed when no marshalling
        /// is needed.
        /// </summary>
        void BackGroundColChange(Control control, Color color)
        {
            control.BackColor = color;
        }

        /// <summary>
        /// Posts the update with BeginInvoke even when already on the UI thread and returns without
        /// waiting. The text therefore appears only once the UI thread works through its message
        /// queue.
        /// </summary>
        void InvokeChangeControlText(string textToWrite)
        {
            textBoxStatus.BeginInvoke
                    (new ChangeControlTextDel(ChangeControlText), new object[] { textToWrite });
        }

        /// <summary>
        /// A null control is ignored. Off the UI thread the change is posted with BeginInvoke, and
        /// on the UI thread the color is set at once.
        /// </summary>
        void InvokeBackGroundColChange(Control control, Color color)
        {

            if (control == null)
            {
                return;
            }
            if (control.InvokeRequired)
            {
                control.BeginInvoke(new BackGroundColChangeDel(BackGroundColChange), new object[] { control, color });
            }
            else
            {
                control.BackColor = color;
            }

        }
    }


}
