using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using FirmwareTool.Device;
using System.Collections.Generic;

namespace FirmwareTool.BIOS
{
    /// <summary>
    /// Class used to coordinate BIOS option operations via a 
    /// separate thread.
    /// </summary>
    class BIOSCoordinator
    {
        /// <summary>
        /// Status colours used for the tree nodes and the status box: green when every handled
        /// device succeeded, red when all failed, orange when only some failed.
        /// </summary>
        private static Color defaultColor = Color.Black;
        private static Color successfulUploadColor = Color.Green;
        private static Color failedUploadColor = Color.Red;
        private static Color timeoutUploadColor = Color.Orange;

        /// <summary>
        /// Written by RequestStop on the form thread and read by the worker thread between phases,
        /// so it is volatile and each read sees the latest stop request.
        /// </summary>
        volatile private bool _continueThread;
        private EthInfo_Collector _infoCollector;
        private TreeNodeCollection _deviceCollection;
        private BIOSSendReceive _currentOperator;
        private string _setupFolder;
        /// <summary>
        /// Zero handles every checked device that qualifies. A nonzero value restricts handling to
        /// the first top-level node with that device number.
        /// </summary>
        private int _XPNr;
        private TextBox _textBoxStatus;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="deviceCollection">A collection of nodes representing
        /// devices in the systems.</param>
        /// <param name="infoCollector">An object providing Ethernet information.</param>
        /// <param name="textBoxStatus">A reference to the status bar textbox.</param>
        public BIOSCoordinator(TreeNodeCollection deviceCollection, EthInfo_Collector infoCollector, TextBox textBoxStatus)
        {
            _deviceCollection = deviceCollection;
            _textBoxStatus = textBoxStatus;
            _infoCollector = infoCollector;
        }

        /// <summary>
        /// Attempts to retrieve BIOS options from the device with
        /// the given device number.
        /// </summary>
        public void GetBIOSSingleFile(string setupFolder, int iID)
        {
            // Handles only the device numbered iID, so iID must be nonzero. The loader and restart
            // options are always off here.
            _continueThread = true;
            _setupFolder = setupFolder;
            _XPNr = iID;

            String sMessage = @"Retrieving BIOS Options." ;
            InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);

            //Set each device node to its default color
            ResetCollectionStatus(_deviceCollection);

            //Build a list of devices to set.
            LinkedList<PraxisDeviceNode> nodesToHandle = new LinkedList<PraxisDeviceNode>();
            int numberOfNodes = NumberOfDevicesToSet(_deviceCollection, nodesToHandle);

            //If there's at least one node assigned to be set 
            //pause allowing third party device to exit software-load mode.
            if (numberOfNodes != 0)
            {
                // Blocks this worker thread for 15 seconds (15000 ms) before any device is
                // contacted. Because it runs before the first stop check, a stop request takes
                // effect only after the wait.
                Thread.Sleep(15000);
            }
            //No devices flagged, exit.
            else
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, SystemColors.Control);

                sMessage = @"No devices flagged";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);

                return;
            }

            // The returned list holds the devices that failed. Removing them leaves only the
            // successful devices in nodesToHandle.
            LinkedList<PraxisDeviceNode> completedDownload = HandleBIOSDownload(nodesToHandle, false, false);
            foreach (PraxisDeviceNode deviceNode in completedDownload)
            {
                nodesToHandle.Remove(deviceNode);
                InvokeMethods.InvokeUpdateTreeNodeForeColor(deviceNode, BIOSCoordinator.failedUploadColor);
            }

            // Equal to the starting count means no device failed, and zero means every device
            // failed. Any other count is a partial result.
            if (nodesToHandle.Count == numberOfNodes)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.successfulUploadColor);
                
                sMessage = @"Device BIOS options successfully ";
                sMessage += @"retrieved.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }
            else if (nodesToHandle.Count == 0)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.failedUploadColor);

                sMessage = @"Failed to retrieve device BIOS options.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }
            else
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.timeoutUploadColor);

                sMessage = @"Partial success retrieving device BIOS options.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            } 
        }

        /// <summary>
        /// Reads the BIOS options of the given devices from
        /// their BIOS files.
        /// </summary>
        /// <param name="collection">A list of device BIOS files to read.</param>
        public void ReadBIOSFiles(LinkedList<PraxisDeviceNode> collection)
        {
            HandleFileRead(collection);
        }

        /// <summary>
        /// Attempts to read BIOS options from one or more flagged 
        /// devices into the given setup folder.
        /// </summary>
        public void GetBIOS(string setupFolder)
        {
            // Zero makes NumberOfDevicesToSet and BuildOperationLists pick every checked device
            // that qualifies rather than a single device number.
            _continueThread = true;
            _setupFolder = setupFolder;
            _XPNr = 0;

            String sMessage = @"Retrieving BIOS Options.";
            InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);

            //Set each device node to its default color
            ResetCollectionStatus(_deviceCollection);

            //Build a list of devices to set.
            LinkedList<PraxisDeviceNode> nodesToHandle = new LinkedList<PraxisDeviceNode>();
            int numberOfNodes = NumberOfDevicesToSet(_deviceCollection, nodesToHandle);

            //If no devices are flagged, exit.
            if (numberOfNodes == 0)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, SystemColors.Control);

                sMessage = @"No devices flagged for BIOS option retrieve.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);

                return;
            }

            // Unlike SetBIOS, this path goes straight to Receive and a file read for the whole
            // list, without splitting the devices into operation lists.
            LinkedList<PraxisDeviceNode> completedDownload = HandleGetBIOS(nodesToHandle, false, false);
            foreach (PraxisDeviceNode deviceNode in completedDownload)
            {
                nodesToHandle.Remove(deviceNode);
                InvokeMethods.InvokeUpdateTreeNodeForeColor(deviceNode, BIOSCoordinator.failedUploadColor);
            }

            if (nodesToHandle.Count == numberOfNodes)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.successfulUploadColor);             
                
                sMessage = @"All devices BIOS options successfully ";
                sMessage += @"retrieved.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }
            else if (nodesToHandle.Count == 0)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.failedUploadColor);

                sMessage = @"Failed to retrieve device BIOS options.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }
            else
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.timeoutUploadColor);

                sMessage = @"Partial success retrieving device BIOS options.";
                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }    
        }

        /// <summary>
        /// Attempts to send BIOS options to the flagged device(s).
        /// </summary>
        public void SetBIOS(string setupFolder, bool forceLoader, bool autoRestart)
        {
            // The same method both retrieves and sets. iRetrieveBIOS == 1 changes the wording
            // here, the direction of the file step in HandleFileReadWrite, and the flag passed to
            // Send.
            _continueThread = true;
            _setupFolder = setupFolder;
            _XPNr = 0;

            String sMessage;
            if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)
            {
                sMessage = @"Retrieving BIOS Options.";
            }
            else
            {
                sMessage = @"Setting BIOS Options.";
            }
            InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);

            //Set each device node to its default color
            ResetCollectionStatus(_deviceCollection);

            //Build a list of devices to set.
            LinkedList<PraxisDeviceNode> nodesToHandle = new LinkedList<PraxisDeviceNode>();
            int numberOfNodes = NumberOfDevicesToSet(_deviceCollection, nodesToHandle);

            //If no devices are flagged, exit.
            if (numberOfNodes == 0)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, SystemColors.Control);

                sMessage = @"No devices flagged for BIOS option ";

                if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)
                {
                    sMessage += @"retrieve.";
                }
                else
                {
                    sMessage += @"set.";
                }

                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
                return;
            }

            // forceLoader and autoRestart are passed unchanged to every Receive and Send call.
            LinkedList<PraxisDeviceNode> completedDownload = HandleBIOSDownload(nodesToHandle, forceLoader, autoRestart);
            foreach (PraxisDeviceNode deviceNode in completedDownload)
            {
                nodesToHandle.Remove(deviceNode);
                InvokeMethods.InvokeUpdateTreeNodeForeColor(deviceNode, BIOSCoordinator.failedUploadColor);
            }

            if (nodesToHandle.Count == numberOfNodes)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.successfulUploadColor);

                sMessage = @"All devices BIOS options successfully ";

                if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)
                {
                    sMessage += @"retrieved.";
                }
                else
                {
                    sMessage += @"set.";
                }

                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }
            else if (nodesToHandle.Count == 0)
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.failedUploadColor);

                if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)
                {
                    sMessage = @"Failed to retrieve device BIOS options.";
                }
                else
                {
                    sMessage = @"Failed to set device BIOS options.";
                }

                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage);
            }
            else
            {
                InvokeMethods.InvokeUpdateBackColor(_textBoxStatus, BIOSCoordinator.timeoutUploadColor);

                if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)
                {
                    sMessage = @"Partial success retrieving device BIOS options.";
                }
                else
                {
                    sMessage = @"Partial success setting device BIOS options.";
                }

                InvokeMethods.InvokeUpdateText(_textBoxStatus, sMessage); 
            }
        }  

        /// <summary>
        /// Called from main form thread to stop operations being
        /// handled by this class.
        /// </summary>
        public void RequestStop()
        {
            // The flag is cleared first so that the remaining lists are skipped. The current
            // operator is then told to stop whatever transfer it is running.
            _continueThread = false;
            if (_currentOperator != null)
            {
                // Only the operator created by the most recent Handle call is reachable here,
                // because each call replaces _currentOperator.
                _currentOperator.RequestStop();
            }
        }

        /// <summary>
        /// Sends BIOS options to the flagged devices.
        /// </summary>
        /// <param name="collection">A list of devices to attempt
        /// BIOS download to.</param>
        /// <returns>A list of the devices where the handling failed.</returns>
        private LinkedList<PraxisDeviceNode> HandleBIOSDownload(LinkedList<PraxisDeviceNode> collection, bool forceLoader, bool autoRestart)
        {
            // Runs Receive, then the file step, then Send on each operation list in turn. Each
            // step only gets the devices that passed the step before it. Returns every failure
            // found at every step.
            LinkedList<PraxisDeviceNode> validNodesToInstall = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> validNodesToInstall1 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> validNodesToInstall2 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> validNodesToInstall3 = new LinkedList<PraxisDeviceNode>();

            //Sort the devices into operation lists.
            BuildOperationLists(collection, validNodesToInstall1, validNodesToInstall2, validNodesToInstall3);

            // Passed to Send so that it can tell a retrieve run from a set run.
            bool BIOSWillBeRetrieved = false;
            if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)  //Retrieve
            {
                BIOSWillBeRetrieved = true;
            }

            BIOSSendReceive contactDeviceProcedure = new BIOSSendReceive(_infoCollector, _textBoxStatus);
            // Kept in a field so that RequestStop can abort the transfer in progress.
            _currentOperator = contactDeviceProcedure;

            //Send to all good lists.
            LinkedList<PraxisDeviceNode> completedReceive1;
            LinkedList<PraxisDeviceNode> completedFileHandling1 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> completedSend1 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> completedReceive2;
            LinkedList<PraxisDeviceNode> completedFileHandling2 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> completedSend2 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> completedReceive3;
            LinkedList<PraxisDeviceNode> completedFileHandling3 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> completedSend3 = new LinkedList<PraxisDeviceNode>();

            // The stop flag is checked only before each list starts. Once a list has begun, its
            // Receive, file step and Send all run.
            if (_continueThread == true)
            {
                completedReceive1 = contactDeviceProcedure.Receive(validNodesToInstall1, _setupFolder,
                                                                   forceLoader, autoRestart);

                foreach (PraxisDeviceNode node in completedReceive1)
                {
                    validNodesToInstall1.Remove(node);
                }

                // Options are read from or written to each device's dated file between the receive
                // and the send.
                completedFileHandling1 = HandleFileReadWrite(validNodesToInstall1);

                foreach (PraxisDeviceNode node in completedFileHandling1)
                {
                    validNodesToInstall1.Remove(node);
                }

                completedSend1 = contactDeviceProcedure.Send(validNodesToInstall1, _setupFolder,
                                                             forceLoader, autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                // After a stop the lists not yet handled count as failed, beside the failures
                // of the lists handled before it.
                completedReceive1 = validNodesToInstall1;
            }

            if (_continueThread == true)
            {
                completedReceive2 = contactDeviceProcedure.Receive(validNodesToInstall2, _setupFolder,
                                                                   forceLoader, autoRestart);
                
                foreach (PraxisDeviceNode node in completedReceive2)
                {
                    validNodesToInstall2.Remove(node);
                }
                
                completedFileHandling2 = HandleFileReadWrite(validNodesToInstall2);
                
                foreach (PraxisDeviceNode node in completedFileHandling2)
                {
                    validNodesToInstall2.Remove(node);
                }
                
                completedSend2 = contactDeviceProcedure.Send(validNodesToInstall2, _setupFolder,
                                                             forceLoader, autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                completedReceive2 = validNodesToInstall2;
            }

            if (_continueThread == true)
            {
                completedReceive3 = contactDeviceProcedure.Receive(validNodesToInstall3, _setupFolder, 
                                                                   forceLoader, autoRestart);

                foreach (PraxisDeviceNode node in completedReceive3)
                {
                    validNodesToInstall3.Remove(node);
                }
                
                completedFileHandling3 = HandleFileReadWrite(validNodesToInstall3);
                
                foreach (PraxisDeviceNode node in completedFileHandling3)
                {
                    validNodesToInstall3.Remove(node);
                }

                completedSend3 = contactDeviceProcedure.Send(validNodesToInstall3, _setupFolder,
                                                             forceLoader, autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                completedReceive3 = validNodesToInstall3;
            }

            //Populate the return list.
            foreach (PraxisDeviceNode node in completedReceive1)
            {
                // The result is grouped by list and by step: failures from list 1 come first
                // (receive, file, send), then list 2, then list 3.
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedFileHandling1)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedSend1)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedReceive2)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedFileHandling2)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedSend2)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedReceive3)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedFileHandling3)
            {
                validNodesToInstall.AddLast(node);
            }

            foreach (PraxisDeviceNode node in completedSend3)
            {
                validNodesToInstall.AddLast(node);
            }

            return validNodesToInstall;
        }

        /// <summary>
        /// Attempts to retrieve BIOS options from the flagged devices.
        /// </summary>
        private LinkedList<PraxisDeviceNode> HandleGetBIOS(LinkedList<PraxisDeviceNode> collection, bool forceLoader, bool autoRestart)
        {
            // Receive and the file read each get the whole collection. A device that fails both
            // steps therefore appears twice in the result. Removing it a second time from the
            // caller's list finds nothing, so the second removal has no effect.
            LinkedList<PraxisDeviceNode> validNodesToInstall = new LinkedList<PraxisDeviceNode>();

            BIOSSendReceive contactDeviceProcedure = new BIOSSendReceive(_infoCollector, _textBoxStatus);
            _currentOperator = contactDeviceProcedure;

            // If a stop was requested before this point, the method returns an empty failure list
            // and contacts no device.
            if (_continueThread == false)
            {
                return validNodesToInstall;
            }

            //Send to all good lists.
            LinkedList<PraxisDeviceNode> completedReceive;
            LinkedList<PraxisDeviceNode> completedFileHandling;

            completedReceive = contactDeviceProcedure.Receive(collection, _setupFolder);

            foreach (PraxisDeviceNode node in completedReceive)
            {
                validNodesToInstall.AddLast(node);
            }

            // This reads from the file name stored on each device's installation form, not from
            // the dated name built in HandleFileReadWrite.
            completedFileHandling = HandleFileRead(collection);

            foreach (PraxisDeviceNode node in completedFileHandling)
            {
                validNodesToInstall.AddLast(node);
            }

            return validNodesToInstall;
        }

        /// <summary>
        /// Reads or writes the dated BIOS options file of each device
        /// in the device's folder. Returns a list of devices where the
        /// handling failed.
        /// </summary>
        /// <param name="listToWrite">A list of devices to handle.</param>
        private LinkedList<PraxisDeviceNode> HandleFileReadWrite(LinkedList<PraxisDeviceNode> listToWrite)
        {
            LinkedList<PraxisDeviceNode> failList = new LinkedList<PraxisDeviceNode>();

            foreach (PraxisDeviceNode deviceToHandle in listToWrite)
            {
                //Compose pathname
                string fileLabel = DeviceStringRepresentation(deviceToHandle);
                string firstPartFileName = "BIOSXP";
                string secondPartFileName = @"_" + DateTime.Now.ToString("yyyyMMdd") + ".BIN";

                // For device 7 this gives "BIOSXP07_" followed by today's local date as yyyyMMdd
                // and ".BIN". The file is placed in _setupFolder + "XP\XP07", so _setupFolder must
                // end with a backslash. Because the date is taken on each call, runs on different
                // days use different files.
                string fileName = firstPartFileName + fileLabel + secondPartFileName;

                //Fix path location
                string fileDirectory = _setupFolder + @"XP\" + "XP" + fileLabel;

                // In retrieve mode the options are read into the device's form from the file.
                // Otherwise the form's options are written to the file.
                if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)
                {
                    if (!BIOSWriter.ReadOptions(deviceToHandle.biosForm, fileDirectory + @"\" + fileName))
                    {
                        failList.AddLast(deviceToHandle);
                    }
                }
                else
                {
                    if (!BIOSWriter.WriteOptions(deviceToHandle.biosForm, fileDirectory + @"\" + fileName))
                    {
                        failList.AddLast(deviceToHandle);
                    }
                }
            }

            return failList;
        }

        /// <summary>
        /// Handles all device BIOS file reads in best
        /// effort basis.
        /// </summary>
        /// <param name="listToRead">A list of higher level devices to
        /// affect.</param>
        private LinkedList<PraxisDeviceNode> HandleFileRead(LinkedList<PraxisDeviceNode> listToRead)
        {
            LinkedList<PraxisDeviceNode> failList = new LinkedList<PraxisDeviceNode>();

            foreach (PraxisDeviceNode deviceToHandle in listToRead)
            {
                //Read BIOS options for the device being requested.
                string fileName = deviceToHandle.installationForm.biosFileName;

                // Best effort: a failing device is recorded and the remaining devices are still
                // read.
                if (!BIOSWriter.ReadOptions(deviceToHandle.biosForm, fileName))
                {
                    failList.AddLast(deviceToHandle);
                }
            }

            return failList;
        }

        /// <summary>
        /// Sends BIOS options to flagged devices. Returns a list of
        /// devices where the handling failed.
        /// </summary>
        /// <param name="listToUpload">A list of devices to handle.</param>
        /// <returns>A list of devices where the handling failed.</returns>
        private LinkedList<PraxisDeviceNode> HandleBIOSUpload(LinkedList<PraxisDeviceNode> listToUpload, bool forceLoader, bool autoRestart)
        {
            // Each list gets two Send passes. The second pass goes only to the devices returned by
            // the first. If a stop is seen before any pass, the method returns an empty list.
            LinkedList<PraxisDeviceNode> failList = new LinkedList<PraxisDeviceNode>();

            LinkedList<PraxisDeviceNode> validNodesToInstall1 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> validNodesToInstall2 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> validNodesToInstall3 = new LinkedList<PraxisDeviceNode>();

            //Sort the devices into operation lists.
            BuildOperationLists(listToUpload, validNodesToInstall1, validNodesToInstall2, validNodesToInstall3);

            bool BIOSWillBeRetrieved = false;
            if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)  //Retrieve
            {
                BIOSWillBeRetrieved = true;
            }

            BIOSSendReceive contactDeviceProcedure = new BIOSSendReceive(_infoCollector, _textBoxStatus);
            _currentOperator = contactDeviceProcedure;

            //Send to all good lists.
            LinkedList<PraxisDeviceNode> uploadSuccessList;
            LinkedList<PraxisDeviceNode> uploadSuccessList1;
            LinkedList<PraxisDeviceNode> uploadSuccessList2;

            if (_continueThread == true)
            {
                uploadSuccessList = contactDeviceProcedure.Send(validNodesToInstall1, _setupFolder,
                                                                forceLoader, autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                return failList;
            }

            if (_continueThread == true)
            {
                uploadSuccessList1 = contactDeviceProcedure.Send(validNodesToInstall2, _setupFolder,
                                                                 forceLoader, autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                return failList;
            }

            if (_continueThread == true)
            {
                uploadSuccessList2 = contactDeviceProcedure.Send(validNodesToInstall3, _setupFolder, forceLoader,
                                                                 autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                return failList;
            }

            //Send a second time to the devices returned by the first send.
            if (_continueThread == true)
            {
                // Whatever Send returns is treated as failures, both as the input to this retry
                // and as the result added to failList.
                uploadSuccessList = contactDeviceProcedure.Send(uploadSuccessList, _setupFolder, forceLoader, 
                                                                autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                return failList;
            }

            if (_continueThread == true)
            {
                uploadSuccessList1 = contactDeviceProcedure.Send(uploadSuccessList1, _setupFolder, forceLoader, 
                                                                 autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                return failList;
            }

            if (_continueThread == true)
            {
                uploadSuccessList2 = contactDeviceProcedure.Send(uploadSuccessList2, _setupFolder, forceLoader, 
                                                                 autoRestart, BIOSWillBeRetrieved);
            }
            else
            {
                return failList;
            }

            //Populate the return list.
            foreach (PraxisDeviceNode node in uploadSuccessList)
            {
                failList.AddLast(node);
            }

            foreach (PraxisDeviceNode node in uploadSuccessList1)
            {
                failList.AddLast(node);
            }

            foreach (PraxisDeviceNode node in uploadSuccessList2)
            {
                failList.AddLast(node);
            }

            return failList;
        }

        /// <summary>
        /// Used to sort the list of devices to 
        /// operate on.
        /// </summary>
        /// <param name="collection">Collection of devices that may be flagged
        /// for handling.</param>
        /// <param name="list1">Represents the device nodes that will be flagged
        /// as 1 in the hardware I2C circuitry.</param>
        /// <param name="list2">Represents the device nodes that will be flagged
        /// as 2 in the hardware I2C circuitry.</param>
        /// <param name="list3">Loopback nodes.</param>
        private void BuildOperationLists(LinkedList<PraxisDeviceNode> collection, 
                                         LinkedList<PraxisDeviceNode> list1, 
                                         LinkedList<PraxisDeviceNode> list2,
                                         LinkedList<PraxisDeviceNode> list3)
        {
            //Return if there's nothing to do.
            if (collection.Count == 0)
            {
                return;
            }

            //Build two lists of XP devices.
            int counter = 0;
            // Qualifying devices are dealt alternately into list1 and list2, and the counter
            // advances only for qualifying devices. AddFirst leaves each list in reverse order.
            // For qualifying A, B, C, D this gives list1 = C, A and list2 = D, B.
            foreach (PraxisDeviceNode deviceNode in collection)
            {
                if (BIOSOptionsSet(deviceNode) || deviceNode.DeviceNumber == _XPNr)
                {
                    switch (counter % 2)
                    {
                        case 0:
                            {
                                //Put the node in the first linked list.
                                list1.AddFirst(deviceNode);
                                break;
                            }
                        case 1:
                            {
                                //Put the node in the second linked list.
                                list2.AddFirst(deviceNode);
                                break;
                            }
                        default:
                            {
                                // counter is never negative, so counter % 2 is always 0 or 1 and
                                // this branch is never reached.
                                continue;
                            }
                    }
                    counter++;
                }  
            }

            //Move the first device to the loopback list.
            PraxisDeviceNode nodeToCheck = collection.First.Value;

            // If the first device of the collection qualifies, it was the first device put into
            // list1. Because later devices are added in front of it, it sits at list1.Last, so
            // list1 cannot be empty here. In the example above, A moves to list3 and list1 is left
            // with C.
            if (BIOSOptionsSet(nodeToCheck) || nodeToCheck.DeviceNumber == _XPNr)
            {
                if (list1.Last.Value.Equals(nodeToCheck))
                {
                    list1.RemoveLast();
                    list3.AddLast(nodeToCheck);
                }
            }
        }

        /// <summary>
        /// Returns the number of PraxisDeviceNode objects
        /// in the list and builds a container list of devices to handle.
        /// </summary>
        /// <param name="collectionToInstall">A collection of device nodes.</param>
        /// <param name="installationList">A LinkedList container to 
        /// populate with PraxisDeviceNode objects to handle.</param>
        /// <returns>The number of devices to handle.</returns>
        private int NumberOfDevicesToSet(TreeNodeCollection collectionToInstall, LinkedList<PraxisDeviceNode> installationList)
        {
            // Only top-level nodes are looked at, and each one must be a PraxisDeviceNode. Any
            // other node type turns into null and throws when its properties are read.
            int numberOfNodesToBeSet = 0;

            for (int i = 0; i < collectionToInstall.Count; i++)
            {
                PraxisDeviceNode deviceNode = collectionToInstall[i] as PraxisDeviceNode;

                // With a device number set, the first node with that number is taken whether or
                // not it is checked, and the search stops there.
                if (_XPNr != 0)
                {
                    if (deviceNode.DeviceNumber != _XPNr)
                    {
                        continue;
                    }

                    numberOfNodesToBeSet = numberOfNodesToBeSet + 1;
                    installationList.AddLast(deviceNode);
                    break;
                }

                if (BIOSOptionsSet(deviceNode))
                {
                    numberOfNodesToBeSet = numberOfNodesToBeSet + 1;
                    installationList.AddLast(deviceNode);
                }
            }

            return numberOfNodesToBeSet;
        }

        /// <summary>
        /// Checks that a PraxisDeviceNode object meets the basic
        /// BIOS options needs before being returned.
        /// </summary>
        /// <param name="deviceToCheck">A PraxisDeviceNode to look at.</param>
        private bool BIOSOptionsSet(PraxisDeviceNode deviceToCheck)
        {
            // An unchecked device never qualifies.
            if (deviceToCheck.Checked == false)
            {
                return false;
            }

            DeviceBIOSForm biosForm = deviceToCheck.biosForm;
            if (biosForm.VLANMode || biosForm.LongCableSupport || biosForm.EdgePort ||
                biosForm.ShowDebugOptions || biosForm.ProtectCopyCheck)
            {
                return true;
            }

            // In retrieve mode every checked device qualifies, even one with none of the option
            // flags set.
            if (FormFirmwareTool.MyApp.iRetrieveBIOS == 1)  //Retrieve
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes a PraxisDeviceNode object and returns its device
        /// number as a string padded with a preceding zero to two digits,
        /// to be used in file names.
        /// </summary>
        /// <param name="nodeToHandle">The PraxisDeviceNode object
        /// to work with.</param>
        /// <returns></returns>
        private string DeviceStringRepresentation(PraxisDeviceNode nodeToHandle)
        {
            String deviceString = "";

            //Go through the two-digit number range.
            if (nodeToHandle.DeviceNumber < 10)
            {
                // Pads the number to two digits: 7 gives "07", 12 gives "12", and 123 stays "123".
                deviceString = "0" + nodeToHandle.DeviceNumber.ToString();
            }
            else
            {
                deviceString = nodeToHandle.DeviceNumber.ToString();
            }

            return deviceString;
        }

        /// <summary>
        /// Sets each device node in the collection to its default displayable state
        /// so that no results from a potential previous operation shine through.
        /// </summary>
        /// <param name="collectionToReset">A collection of TreeNode objects
        /// where each node represents a device.</param>
        private void ResetCollectionStatus(TreeNodeCollection collectionToReset)
        {
            // Clears the colours and upload results left by the previous run, both on the devices
            // and on their direct children.
            foreach (TreeNode item in collectionToReset)
            {
                PraxisDeviceNode deviceNode = item as PraxisDeviceNode;
                deviceNode.ForeColor = defaultColor;
                deviceNode.uploadResultForm.ResetForm();

                if (deviceNode.Nodes.Count > 0)
                {
                    foreach (TreeNode subItem in deviceNode.Nodes)
                    {
                        // Every child node must be a PraxisIOMNode. Any other type makes iomNode
                        // null, and the ResetForm call below then throws.
                        PraxisIOMNode iomNode = subItem as PraxisIOMNode;
                        subItem.ForeColor = defaultColor;
                        iomNode.uploadResultForm.ResetForm();
                    }
                }
            }
        }
    }
}
