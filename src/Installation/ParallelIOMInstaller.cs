/*
 * Uploads loader and application firmware over TFTP to the checked IO modules of a set of devices,
 * with one IOModuleInstaller per device. InstallNew and Install build an installer and a
 * ManualResetEvent for each device. They queue the installers on the thread pool, or in Install's
 * non-loop mode run them one after another, then block on every event and collect the devices
 * whose installer did not succeed. Install also pings and resets the devices before the uploads so
 * each is in the state its upload expects, and resets them to the application afterwards.
 * RequestStop clears the shared _allowThread flag, forwards the stop to the installers stored by
 * the latest install call, and waits for their events.
 */
using FirmwareTool.Device;
using log4net;
using ZalleLor_Global_DotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using XPUploading;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// Keeps the installers and events of the latest InstallNew or Install call so that
    /// RequestStop, called from another thread, can reach them. A later call overwrites these
    /// fields, so RequestStop only reaches the newest batch.
    /// </summary>
    internal class ParallelIOMInstaller
    {
        static System.Drawing.Color defaultColor = Color.Black;
        /// <summary>
        /// Colours written to tree nodes' ForeColor: green and red mark a module's upload outcome
        /// in IOMUploadHandler, and orange marks a device that ResetDevices skipped because a stop
        /// was requested.
        /// </summary>
        static System.Drawing.Color successfulUploadColor = Color.Green;
        static System.Drawing.Color failedUploadColor = Color.Red;
        static System.Drawing.Color timeoutUploadColor = Color.Orange;

        /// <summary>
        /// Cleared by RequestStop and read by the build loops and ResetDevices; volatile so a stop
        /// set on one thread is seen by the thread running the install without locking.
        /// </summary>
        volatile bool _allowThread;
        /// <summary>
        /// References to the current batch's arrays, index-aligned: installer i signals
        /// doneEvents[i] when its device is finished.
        /// </summary>
        volatile IOModuleInstaller[] _iomInstallers;
        volatile ManualResetEvent[] _currentDoneEvents;

        /// <summary>
        /// TFTP block size in bytes for ordinary devices; the uploaders switch to 512 for
        /// stand-alone panels.
        /// </summary>
        const int _iomTFTPBlockSize = 128;

        /// <summary>
        /// Placeholder name the installation form holds when no firmware file exists; an uploader
        /// that sees it returns 1 without sending anything, which counts as success.
        /// </summary>
        const string noAvailableFile = "No File Available";

        /// <summary>
        /// Status box every installer writes progress to; it must be set before an install call,
        /// since each installer copies the reference when it is created.
        /// </summary>
        TextBox _textBoxStatus;

        public void SetTextBoxLocalRef(TextBox textBoxStatus)
        {
            _textBoxStatus = textBoxStatus;
        }

        /// <summary>
        /// True when the device's hardware ID matches one of the five board-type constants listed;
        /// such panels are sent to the loader before uploading, get fixed firmware files, and use
        /// 512-byte TFTP blocks.
        /// </summary>
        public static bool IsStandAlonePanel(DeviceFileInformation devInfo)
        {
            bool retVal = false;
            switch (devInfo.EthID_HW)
            {
                case GlobalApp._brdType_WinWipers:
                case GlobalApp._brdType_NavLight:
                case GlobalApp._brdType_16chAP:
                case GlobalApp._brdType_FireAP:
                case GlobalApp._brdType_Bnwas:
                    retVal = true;
                    break;
                default:
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// True when either the hardware ID is the TCP board type or the application's type string
        /// for device number iXPNr is exactly "TCP"; either source alone is enough.
        /// </summary>
        public static bool IsTCPPanel(DeviceFileInformation devInfo, int iXPNr)
        {
            bool retVal = false;

            string typeString = FormFirmwareTool.MyApp.GetType(iXPNr);

            switch (devInfo.EthID_HW)
            {
                case GlobalApp._brdType_TCP:
                    retVal = true;
                    break;
               default:
                    break;
            }

            if (typeString == "TCP")
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Same flow as Install without the resets and the non-loop option: builds one installer
        /// per device, runs them all on the thread pool, waits for each, and returns the devices
        /// with failed modules. A null or empty list returns an empty list at once.
        /// </summary>
        public LinkedList<PraxisDeviceNode> InstallNew(LinkedList<PraxisDeviceNode> listToInstall, EthInfo_Collector infoCollector, string firmwareFolder)
        {
            if (listToInstall == null || listToInstall.Count == 0)
            {
                return new LinkedList<PraxisDeviceNode>();
            }

            // Re-armed for this batch, so a stop left over from an earlier batch doesn't cancel
            // this one.
            _allowThread = true;

            LinkedList<PraxisDeviceNode> failedDevices = new LinkedList<PraxisDeviceNode>();
            IOModuleInstaller[] installers = new IOModuleInstaller[listToInstall.Count];
            ManualResetEvent[] doneEvents = new ManualResetEvent[listToInstall.Count];

            // Published before any worker starts, so RequestStop can reach this batch as soon as
            // it is stored.
            _iomInstallers = installers;
            _currentDoneEvents = doneEvents;

            int i = 0;
            foreach (PraxisDeviceNode deviceNode in listToInstall)
            {
                // A stop arriving while the installers are built returns the whole input list, so
                // every device counts as failed and no upload has begun.
                if (_allowThread == false)
                {
                    return listToInstall;
                }

                bool bStandAlonePanel = IsStandAlonePanel(deviceNode.DeviceFileInfo);

                // Stays unsignalled until the installer's Install returns; the waits below depend
                // on every installer setting its event.
                ManualResetEvent doneEvent = new ManualResetEvent(false);
                IOModuleInstaller installer = new IOModuleInstaller(deviceNode, infoCollector, firmwareFolder, doneEvent, _textBoxStatus);
                doneEvents[i] = doneEvent;
                installers[i] = installer;
                i++;
            }

            // Start a worker thread for each device.
            foreach (IOModuleInstaller iomInstaller in installers)
            {
                ThreadPool.QueueUserWorkItem(iomInstaller.Install);
            }

            // Blocks the calling thread until every worker has set its event; a ManualResetEvent
            // stays set, so an event signalled before its wait returns at once.
            for (int j = 0; j < doneEvents.Length; j++)
            {
                doneEvents[j].WaitOne();
            }

            // Verify if installation sucessful.
            foreach (IOModuleInstaller iomInstaller in installers)
            {
                if (iomInstaller.SuccessfulInstall == false)
                {
                    PraxisDeviceNode failedNode = iomInstaller.DeviceNode;
                    // Expansion is posted with BeginInvoke so the tree is changed on its own
                    // thread; the failed device is opened to show its modules.
                    failedNode.TreeView.BeginInvoke(new ExpandNode(NodeExpander), failedNode);
                    failedDevices.AddLast(iomInstaller.DeviceNode);
                }
            }

            return failedDevices;
        }
        

        /// <summary>
        /// Methods begins installation of the IOModules belonging to the provided list of devices.
        /// Each IOModule will be processed on a new worker thread in order to run in parallel.
        /// The method then loops through the doneEvents, waiting for them to be set.
        /// In doing so, it ensures all the worker threads have finished.
        /// </summary>
        /// <param name="listToInstall"></param>
        /// <param name="infoCollector"></param>
        /// <param name="firmwareFolder"></param>
        /// <returns>The list of devices whose IOModules weren't all installed successfully.</returns>
        public LinkedList<PraxisDeviceNode> Install(LinkedList<PraxisDeviceNode> listToInstall, EthInfo_Collector infoCollector, string firmwareFolder, bool isNonLoopMode)
        {
            if (listToInstall == null || listToInstall.Count == 0)
            {
                return new LinkedList<PraxisDeviceNode>();
            }

            _allowThread = true;

            LinkedList<PraxisDeviceNode> failedDevices = new LinkedList<PraxisDeviceNode>();
            IOModuleInstaller[] installers = new IOModuleInstaller[listToInstall.Count];
            ManualResetEvent[] doneEvents = new ManualResetEvent[listToInstall.Count];

            _iomInstallers = installers;
            _currentDoneEvents = doneEvents;

            int i = 0;
            foreach (PraxisDeviceNode deviceNode in listToInstall)
            {
                if (_allowThread == false)
                {
                    return listToInstall;
                }

                bool bStandAlonePanel = IsStandAlonePanel(deviceNode.DeviceFileInfo);

                ManualResetEvent doneEvent = new ManualResetEvent(false);
                IOModuleInstaller installer = new IOModuleInstaller(deviceNode, infoCollector, firmwareFolder, doneEvent, _textBoxStatus);
                doneEvents[i] = doneEvent;
                installers[i] = installer;
                i++;
            }

            // ResetDevices 1 = App, 2 = Loader, 3 = HW
            ResetDevices(listToInstall, infoCollector, 3);
            // The one-second pause gives the reset devices time before their installers start
            // pinging them.
            Thread.Sleep(1000);

            // Start a worker thread for each device.
            foreach (IOModuleInstaller iomInstaller in installers)
            {
                // In non-loop mode each installer runs on this thread in list order, so devices
                // are installed one after another and each event is already set when its Install
                // returns; the waits below are then skipped.
                if (isNonLoopMode)
                {
                    iomInstaller.Install(null);
                    continue;
                }

                ThreadPool.QueueUserWorkItem(iomInstaller.Install);
            }

            if (!isNonLoopMode)
            {
                for (int j = 0; j < doneEvents.Length; j++)
                {
                    doneEvents[j].WaitOne();
                }
            }

            // Verify if installation sucessful.
            foreach (IOModuleInstaller iomInstaller in installers)
            {
                if (iomInstaller.SuccessfulInstall == false)
                {
                    PraxisDeviceNode failedNode = iomInstaller.DeviceNode;
                    failedNode.TreeView.BeginInvoke(new ExpandNode(NodeExpander), failedNode);
                    failedDevices.AddLast(iomInstaller.DeviceNode);
                }
            }

            // After a stop the devices are left in whatever state they reached; otherwise they get
            // three seconds to settle before every reachable one is reset to its application with
            // mode 1.
            if (_allowThread == false)
            {
                return failedDevices;
            }

            Thread.Sleep(3000);
            ResetDevices(listToInstall, 1);  // ResetDevices 1 = App, 2 = Loader, 3 = HW
            return failedDevices;
        }

        /// <summary>
        /// Can be called from any thread. Besides stopping the workers, it makes the build loops
        /// and ResetDevices skip their remaining devices. It returns only after every event of the
        /// latest batch is set, so the caller blocks until each worker finishes its device; if no
        /// batch has started it returns at once.
        /// </summary>
        public void RequestStop()
        {
            _allowThread = false;
            if (_iomInstallers == null)
            {
                return;
            }
            // Notify all running threads that a stop has been requested.
            foreach (IOModuleInstaller iomInstaller in _iomInstallers)
            {
                iomInstaller.RequestStop();
            }
            // Wait until all running threads are done.
            foreach (ManualResetEvent resetEvent in _currentDoneEvents)
            {
                resetEvent.WaitOne();
            }
        }

        /// <summary>
        /// This method resets the devices in the deviceList using XPUploading's PraxisUDP class.
        /// XPUploading.PraxisUDP's fResetXProcessor method resets the target device and waits for response.
        /// </summary>
        /// <param name="deviceList"></param>
        /// <param name="infoCollector"></param>
        /// <returns>The list of devices whose IOModules haven't successfully reset.</returns>
        private LinkedList<PraxisDeviceNode> ResetDevices(LinkedList<PraxisDeviceNode> deviceList, EthInfo_Collector infoCollector, int resetMode)
        {
            LinkedList<PraxisDeviceNode> failedDevices = new LinkedList<PraxisDeviceNode>();
            PraxisUDP udpInstallation = new PraxisUDP();

            // Starts as the requested mode; only mode 3 is rewritten per device, and any other
            // mode is used unchanged for every device.
            int internalResetMode = resetMode;
            int pingStatus;
            bool bStandAlonePanel = false;
            foreach (PraxisDeviceNode deviceNode in deviceList)
            {
                bStandAlonePanel = IsStandAlonePanel(deviceNode.DeviceFileInfo);

                // Hardware reset: stand-alone panels go to the loader, all others to the application.
                if (resetMode == 3)
                {
                    if (bStandAlonePanel)
                    {
                        internalResetMode = 2;
                    }
                    else
                    {
                        internalResetMode = 1;
                    }
                }

                // Reset per device so one device's answer doesn't carry over to the next.
                pingStatus = 0;
                if (_allowThread == false)
                {
                    deviceNode.ForeColor = timeoutUploadColor;
                }
                else
                {
                    // Up to 10 rounds of XPPinger with 3 tries each; a stop ends the rounds early
                    // and leaves pingStatus at 0, so the device is listed as failed.
                    for (int i = 0; i < 10 && pingStatus == 0 && _allowThread == true; i++)  // Device should answer within 500ms
                    {
                        pingStatus = XPPinger(deviceNode.IPAddress.ToString(), 3);
                    }
                    if (pingStatus == 1)
                    {
                        // Fresh message per device, filled by GetDeviceInfo; up to three queries
                        // 100 ms apart until one succeeds.
                        PraxisUDPMessage udpMsg = new PraxisUDPMessage();
                        bool udpMsgStatus = false;
                        for (int i = 0; i < 3 && udpMsgStatus == false; i++)
                        {
                            udpMsgStatus = infoCollector.GetDeviceInfo(deviceNode.IPAddress, udpMsg);
                            Thread.Sleep(100);
                        }

                        if (udpMsgStatus && !bStandAlonePanel)   // Stand alone panels can't answer in the right way
                        {
                            if (GetLoaderStatus(udpMsg))    // Loaded -> it's IOMLoaderUploader process
                            {
                                // A device in its loader is reset only when the target is not the
                                // loader, and one in its application only when the target is the
                                // loader, so a device already in the target state keeps running.
                                // For example, mode 1 on a device reporting loader state 1 sends a
                                // reset with mode 1.
                                if (internalResetMode != 2)
                                {
                                    udpInstallation.fResetXProcessor(deviceNode.IPAddress.ToString(), internalResetMode);
                                }
                            }
                            else    // Not loaded -> it's IOMApplicationUploader process
                            {
                                if (internalResetMode == 2)
                                {
                                    udpInstallation.fResetXProcessor(deviceNode.IPAddress.ToString(), internalResetMode);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unreachable devices are reported back and not reset.
                        failedDevices.AddLast(deviceNode);
                    }
                }

                // Half-second gap between devices, kept even after a stop; one more second follows
                // the last device.
                Thread.Sleep(500);
            }
            Thread.Sleep(1000);
            return failedDevices;
        }

        /// <summary>
        /// Unconditional variant: pings each device as the other overload does and resets every
        /// reachable one with resetMode, whatever state it reports and whether or not it is a
        /// stand-alone panel. Devices are handled one after another with the same 500 ms gaps.
        /// </summary>
        private LinkedList<PraxisDeviceNode> ResetDevices(LinkedList<PraxisDeviceNode> deviceList, int resetMode)
        {
            LinkedList<PraxisDeviceNode> failedDevices = new LinkedList<PraxisDeviceNode>();
            PraxisUDP udpInstallation = new PraxisUDP();
            int pingStatus;
            bool bStandAlonePanel = false;
            foreach (PraxisDeviceNode deviceNode in deviceList)
            {
                bStandAlonePanel = IsStandAlonePanel(deviceNode.DeviceFileInfo);

                pingStatus = 0;
                if (_allowThread == false)
                {
                    deviceNode.ForeColor = timeoutUploadColor;
                }
                else
                {
                    for (int i = 0; i < 10 && pingStatus == 0 && _allowThread == true; i++)  // Device should answer within 500ms
                    {
                        pingStatus = XPPinger(deviceNode.IPAddress.ToString(), 3);
                    }

                    if (pingStatus == 1)
                    {
                        udpInstallation.fResetXProcessor(deviceNode.IPAddress.ToString(), resetMode);
                    }
                    else
                    {
                        failedDevices.AddLast(deviceNode);
                    }
                }

                Thread.Sleep(500);
            }
            Thread.Sleep(1000);
            return failedDevices;
        }

        /// <summary>
        /// Reads whether a device reports running its loader from the type payload of its UDP
        /// status message.
        /// </summary>
        internal static bool GetLoaderStatus(PraxisUDPMessage patMSG)
        {
            byte[] patMsgData = GetTYPE_MSG_Data(patMSG);

            if (patMsgData == null)
            {
                return false;
            }

            int loaderStatus;
            // The payload length selects the layout: 14, 26, 38 and 110 bytes carry the loader flag
            // in byte 4, while 28, 42 and 126 bytes carry it in bit 0 of byte 2. Any other length is
            // logged and treated as unknown (255), which reads as not loaded.
            if ((patMsgData.Length == 14) || (patMsgData.Length == 26) ||
                (patMsgData.Length == 38) || (patMsgData.Length == 110))
            {
                loaderStatus = patMsgData[4];
            }
            else if ((patMsgData.Length == 28) || (patMsgData.Length == 42) || (patMsgData.Length == 126))
            {
                // Only the lowest bit counts here, so a byte of 3 reads as 1 and a byte of 2 as 0.
                loaderStatus = patMsgData[2] & 1;
            }
            else
            {
                if (Settings.log_patmsg)
                {
                    // Logged only when the log_patmsg setting is on; the message names the
                    // unexpected length.
                    log4net.LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (3): invalid size " + patMsgData.Length + "bytes");
                }
                loaderStatus = 255;
            }

            // Only 1 means the device is running its loader; 0, unknown values and missing data all
            // report false, so a device whose status can't be read is treated as in the
            // application.
            switch (loaderStatus)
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
        /// Returns the type payload of a status message, preferring MG_ES_MT_TYPE and falling back
        /// to MG_ES_MT_TYPE_AND_CRC; null when neither can be read.
        /// </summary>
        internal static byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
        {
            PraxisMessage patTypeMSG = null;

            try
            {
                // Any exception from the lookup counts as the message being absent, so the
                // fallback is tried.
                patTypeMSG = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch
            {
                patTypeMSG = null;
            }

            byte[] MsgData = null;

            if (patTypeMSG != null)
            {
                MsgData = patTypeMSG.Data.Data;
            }
            else
            {
                try
                {
                    patTypeMSG = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                }
                catch
                {
                    // No usable message of either kind ends with null, which GetLoaderStatus reads
                    // as not loaded.
                    return null;
                }

                byte[] dataNotStripped = patTypeMSG.Data.Data;

                // The TYPE_AND_CRC payload carries 21 leading bytes before the type data, which
                // are dropped here so GetLoaderStatus sees the same layout as MG_ES_MT_TYPE. A
                // payload of 30 bytes yields 9; one shorter than 21 bytes holds no type data.
                if (dataNotStripped.Length < 21)
                {
                    return null;
                }
                // Bytes from index 21 onward are copied into a new array; the message's own buffer
                // is only read.
                MsgData = new byte[dataNotStripped.Length - 21];
                for (int i = 0; i < MsgData.Length; i++)
                {
                    MsgData[i] = dataNotStripped[i + 21];
                }
            }

            return MsgData;
        }

        /// <summary>
        /// Pings an address up to iTries times with a 500 ms timeout and returns 1 at the first
        /// answer, otherwise 0. An unreachable result (2) also waits iTimeOut × iTries before the
        /// next try, for example 500 × 3 = 1500 ms, while a not-pingable result (0) retries at
        /// once.
        /// </summary>
        internal static int XPPinger(string sIPAddress, int iTries)
        {
            int iTimeOut = 500;
            int iStatus = 0;
            for (int i = 0; i < iTries; i++)
            {
                iStatus = FormFirmwareTool.MyApp.DoPingFunction(sIPAddress, iTimeOut);      // 2: unreachable, 1: pingable, 0: not pingable
                if (iStatus == 1)
                {
                    return 1;
                }
                else if (iStatus == 2)
                {
                    System.Threading.Thread.Sleep(iTimeOut * iTries);
                }
            }
            return 0;
        }

        /// <summary>
        /// Delegate type for NodeExpander so it can be posted onto the tree's thread with
        /// BeginInvoke.
        /// </summary>
        internal delegate void ExpandNode(TreeNode node);

        internal void NodeExpander(TreeNode node)
        {
            node.Expand();
        }

        /// <summary>
        /// Installs the checked IO modules of one device on a worker thread. Install processes the
        /// whole device and then signals the event passed in, which is how the owner waits for it;
        /// SuccessfulInstall is read after that event is set. Its own _allowThread flag is cleared
        /// by RequestStop and checked between modules and between upload steps.
        /// </summary>
        class IOModuleInstaller
        {
            internal delegate void ChangeControlTextDel(Control control, string text);
            private delegate void TreeNodeCheckChangeDel(TreeNode control, bool checkStatus);

            internal void ChangeControlText(Control control, string text)
            {
                control.Text = text;
            }

            /// <summary>
            /// A null control is ignored, so an installer can run without a status box. From a
            /// worker thread the change is posted with BeginInvoke and not awaited, so the text may
            /// update after the worker has moved on.
            /// </summary>
            internal void InvokeChangeControlText(Control control, string text)
            {
                if (control == null)
                {
                    return;
                }
                if (control.InvokeRequired)
                {
                    control.BeginInvoke(new ChangeControlTextDel(ChangeControlText), control, text);
                    return;
                }
                control.Text = text;
            }

            /// <summary>
            /// Read by the owner after the wait to report and expand failed devices.
            /// </summary>
            public PraxisDeviceNode DeviceNode;
            public string FirmwareFolder;

            /// <summary>
            /// Stays false unless IOMCollectionHandler counts as many uploaded modules as checked
            /// ones.
            /// </summary>
            bool _successfulInstall;
            public bool SuccessfulInstall
            {
                get { return _successfulInstall; }
                private set { _successfulInstall = value; }
            }

            ManualResetEvent _mrEvent;
            TextBox _textBoxStatus;
            EthInfo_Collector _infoCollector;
            /// <summary>
            /// Per-installer stop flag, separate from the owner's; volatile because it is cleared
            /// on the stopping thread and read on the worker.
            /// </summary>
            volatile bool _allowThread;


            public IOModuleInstaller(PraxisDeviceNode deviceNode, EthInfo_Collector infoCollector, string firmwareFolder, ManualResetEvent mrEvent, TextBox textBox)
            {
                this.DeviceNode = deviceNode;
                this.FirmwareFolder = firmwareFolder;
                this._infoCollector = infoCollector;
                this._mrEvent = mrEvent;
                this._textBoxStatus = textBox;
                // Set here and not when the worker starts, so a stop requested before then holds.
                this._allowThread = true;
            }

            /// <summary>
            /// Matches WaitCallback so it can be queued on the thread pool; threadContext is
            /// ignored. The event is set only after the whole device is processed.
            /// </summary>
            public void Install(Object threadContext)
            {
                IOMCollectionHandler(DeviceNode);
                _mrEvent.Set();
            }

            public void RequestStop()
            {
                _allowThread = false;
            }

            /// <summary>
            /// Walks the device's child nodes in order. For each checked module it waits until the
            /// device answers pings, reads its status, puts a stand-alone panel into the loader
            /// once, refuses a device still in its loader, then uploads. A failed ping or loader
            /// check stops the remaining modules. With none checked the counts are 0 = 0 and the
            /// device counts as successful, while a break after counting a module leaves the counts
            /// unequal.
            /// </summary>
            private void IOMCollectionHandler(PraxisDeviceNode nodeToUpload)
            {
                // Up to 90 rounds of XPPinger with 2 tries each before giving up on the device; an
                // unreachable answer makes each try wait another 1000 ms.
                int maxPing = 90, pingTries = 2, pingStatus = 0;
                // Stays true until a stand-alone panel has been sent to its loader, so that reset
                // happens only for the first checked module.
                bool agreeIP = true;

                string deviceIP = nodeToUpload.IPAddress.ToString();
                TFTPClient deviceTFTP = new TFTPClient(deviceIP);

                int checkedIOM = 0;
                int uploadedIOM = 0;

                string myLocalString;

                PraxisUDPMessage xpUDPStatus;
                bool udpMsgStatus;
                bool isStandAlone;
                bool isTCPPanel;

                for (int i = 0; i < nodeToUpload.Nodes.Count && _allowThread; i++)
                {
                    PraxisIOMNode iomNodeToUpload = nodeToUpload.Nodes[i] as PraxisIOMNode;
                    // Each child's result form is cleared, checked or not, until the loop stops.
                    iomNodeToUpload.uploadResultForm.ResetForm();

                    if (iomNodeToUpload.Checked)
                    {
                        checkedIOM += 1;
                        myLocalString = "Installing Device " + nodeToUpload.DeviceNumber + ", IOModule " + (iomNodeToUpload.Index + 1);
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);

                        pingStatus = 0;
                        for (int j = 0; j < maxPing && pingStatus == 0; j++)
                        {
                            pingStatus = XPPinger(deviceIP, pingTries);
                        }

                        if (pingStatus != 1)    // Communication failed with the device. Cease all IOM uploads
                        {
                            myLocalString = "Device " + nodeToUpload.DeviceNumber + " could not be communicated with. Stopping IOModule installation.";
                            Console.WriteLine(myLocalString);
                            InvokeChangeControlText(_textBoxStatus, myLocalString);
                            break;
                        }

                        xpUDPStatus = new PraxisUDPMessage();
                        udpMsgStatus = false;

                        for (int j = 0; j < 3 && udpMsgStatus == false; j++)
                        {
                            udpMsgStatus = _infoCollector.GetDeviceInfo(nodeToUpload.IPAddress, xpUDPStatus);
                            Thread.Sleep(100);
                        }

                        isStandAlone = IsStandAlonePanel(nodeToUpload.DeviceFileInfo);
                        isTCPPanel = IsTCPPanel(nodeToUpload.DeviceFileInfo, nodeToUpload.DeviceNumber);

                        if (isStandAlone && agreeIP)     // Put standAlone into the loader
                        {
                            PraxisUDP udpInstallation = new PraxisUDP();
                            udpInstallation.fResetXProcessor(nodeToUpload.IPAddress.ToString(), 2);  // 2 = Loader
                            myLocalString = "Put Stand-Alone Panel into the Loader, Wait for respond";
                            Console.WriteLine(myLocalString);
                            InvokeChangeControlText(_textBoxStatus, myLocalString);

                            // Polls the status every 5 s, up to 10 times, so a panel gets up to 50
                            // s to come back from the reset; the last result replaces udpMsgStatus
                            // either way.
                            for (int j = 1; j <= 10; j++)
                            {
                                Thread.Sleep(5000);
                                udpMsgStatus = _infoCollector.GetDeviceInfo(nodeToUpload.IPAddress, xpUDPStatus);
                                if (udpMsgStatus == true) break;
                            }
                            agreeIP = false;
                        }

                        // A device that answered and still reports its loader did not start its
                        // application, so none of its remaining modules are uploaded.
                        if (udpMsgStatus && !isStandAlone && GetLoaderStatus(xpUDPStatus))
                        // Stand alone panels can't answer the question, loader is activated after downloading
                        {
                            myLocalString = "Device " + nodeToUpload.DeviceNumber + " could not be started in application. Stopping IOModule installation.";
                            Console.WriteLine(myLocalString);
                            InvokeChangeControlText(_textBoxStatus, myLocalString);
                            break;
                        }

                        // IOMUploadHandler returns 1 only when both the loader and the application
                        // steps succeeded for this module.
                        uploadedIOM += IOMUploadHandler(iomNodeToUpload, deviceTFTP, isStandAlone, isTCPPanel);
                    }
                }

                if (checkedIOM == uploadedIOM)
                {
                    SuccessfulInstall = true;
                }
            }

            /// <summary>
            /// This method processes the provided iomModule ensuring it is valid , attempts to upload its load and firmware files,
            /// changes checked status and color based on the outcome.
            /// </summary>
            /// <returns>Number of files that were successful</returns>
            private int IOMUploadHandler(PraxisIOMNode iomNodeToUpload, TFTPClient deviceTFTP, bool bStandAlonePanel, bool bTCPPanel)
            {
                iomNodeToUpload.uploadResultForm.ResetForm();
                int uploadResult = 0;

                // The loader step counts 1 when its file was sent or when nothing had to be sent;
                // FileInstallFinished is raised only if a handler is attached.
                if (_allowThread == true)
                {
                    int loaderUpload = IOMLoaderUploader(iomNodeToUpload, deviceTFTP, bStandAlonePanel);
                    uploadResult += loaderUpload;

                    if (loaderUpload > 0)
                    {
                        iomNodeToUpload.FileInstallFinished?.Invoke();
                    }
                }

                if (_allowThread == true)
                {
                    const int maxAttempts = 3;
                    // Each attempt waits 1 s first. Stand-alone and TCP panels, and every retry,
                    // wait 12 s more, so an ordinary device's second attempt starts after 13 s and
                    // a stand-alone panel's first attempt also waits 13 s.
                    for (int attempts = 0; attempts < maxAttempts; attempts++) // maximum 3 attempts
                    {
                        Thread.Sleep(1000);
                        if (bStandAlonePanel || bTCPPanel || attempts >= 1)
                        {
                            Thread.Sleep(12000);
                        }
                        int applicationUpload = IOMApplicationUploader(iomNodeToUpload, deviceTFTP, bStandAlonePanel);
                        uploadResult += applicationUpload;

                        // Success ends the retries, so the application adds at most 1 here; failed
                        // attempts add 0.
                        if (applicationUpload == 1)
                        {
                            iomNodeToUpload.FileInstallFinished?.Invoke();
                            break;
                        }
                    }
                }

                // The loader adds 1 and the application adds 1 only once it succeeds, so fewer
                // than 2 means one of them failed; after a stop the uploaders return 1 without
                // uploading, so a stopped module fails too.
                if (uploadResult < 2 || _allowThread == false)    // Load or firmware upload failed
                {
                    iomNodeToUpload.ForeColor = ParallelIOMInstaller.failedUploadColor;
                    return 0;
                }

                iomNodeToUpload.ForeColor = ParallelIOMInstaller.successfulUploadColor;
                this.InvokeCheckboxCheckChange(iomNodeToUpload, false);    // successful uploads don't need to be uploaded in the future.

                return 1;
            }

            private void ControlCheckChange(TreeNode control, bool checkStatus)
            {
                control.Checked = checkStatus;
            }

            /// <summary>
            /// Posts the check change onto the tree's thread when needed; a node not in a tree is
            /// changed directly.
            /// </summary>
            private void InvokeCheckboxCheckChange(TreeNode control, bool checkStatus)
            {
                TreeView tview = control.TreeView;
                if (tview != null && tview.InvokeRequired)
                {
                    tview.BeginInvoke(new TreeNodeCheckChangeDel(ControlCheckChange), control, checkStatus);
                    return;
                }
                control.Checked = checkStatus;
            }

            /// <summary>
            /// Returns 1 when the loader was sent, when the form has no loader file selected, when
            /// the name is the placeholder, or when a stop was requested; 0 only when the TFTP put
            /// throws.
            /// </summary>
            private int IOMLoaderUploader(PraxisIOMNode iomNodeToUpload, TFTPClient deviceTFTP, bool bStandAlonePanel)
            {
                if ((iomNodeToUpload.installationForm.loaderFile == true) && _allowThread == true)
                {
                    UInt16 blockSize = (UInt16)_iomTFTPBlockSize;
                    string loadFileName = iomNodeToUpload.installationForm.loaderFileName;

                    if (loadFileName.Equals(noAvailableFile))
                    {
                        return 1;
                    }

                    string loadFilePath;
                    if (!bStandAlonePanel)
                    {
                        // Ordinary devices use the file chosen in the form, appended directly to
                        // FirmwareFolder, so the folder must end with a separator; stand-alone
                        // panels always get the fixed file from the standalone-panels subfolder.
                        loadFilePath = FirmwareFolder + loadFileName;
                    }
                    else
                    {
                        loadFilePath = FirmwareFolder + "standalone-panels" + "\\" + "IOB-BL.bin";
                        if (loadFilePath.Equals(noAvailableFile))
                        {
                            return 1;
                        }
                    }
                    
                    string deviceNumberStr = (iomNodeToUpload.DeviceNumber).ToString();
                    string deviceMasterNumber = (DeviceNode.DeviceNumber).ToString();
                    // The target name comes from the module's number, for example module 3 gives
                    // io3_cl.bin, or IO3_CL.BIN with 512-byte blocks on a stand-alone panel.
                    string deviceTargetFile = "io" + deviceNumberStr + "_cl.bin";
                    if (bStandAlonePanel)
                    {
                        deviceTargetFile = deviceTargetFile.ToUpper();
                        blockSize = (UInt16)512;
                    }

                    string myLocalString;

                    myLocalString = "Installing Device " + deviceMasterNumber + " IOModule " + (iomNodeToUpload.Index + 1) + " loader.";
                    Console.WriteLine(myLocalString);
                    InvokeChangeControlText(_textBoxStatus, myLocalString);
                    try
                    {
                        deviceTFTP.Put(deviceTargetFile, loadFilePath, blockSize);
                        // The result form is updated before the status text; on failure it records
                        // a failed attempt instead.
                        iomNodeToUpload.uploadResultForm.loaderUpload = (int)IOMUploadResultForm.UploadSuccess.Successful;
                        myLocalString = "Device " + deviceMasterNumber + " IOModule " + (iomNodeToUpload.Index + 1) + " loader successfully installed.";
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);
                    }
                    catch (Exception)
                    {
                        myLocalString = "Error in installing file. Error in reading file or with device communication.";
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);
                        iomNodeToUpload.uploadResultForm.loaderUpload = (int)IOMUploadResultForm.UploadSuccess.FailedAttempt;
                        myLocalString = "Device " + deviceMasterNumber + " IOModule " + (iomNodeToUpload.Index + 1) + " loader installation failed.";
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);
                        return 0;
                    }
                }

                return 1;
            }

            /// <summary>
            /// Same return rules as IOMLoaderUploader, applied to the form's application file:
            /// IOBoards.bin for stand-alone panels, and a target such as io3_fw.bin for module 3.
            /// </summary>
            private int IOMApplicationUploader(PraxisIOMNode iomNodeToUpload, TFTPClient deviceTFTP, bool bStandAlonePanel)
            {
                if ((iomNodeToUpload.installationForm.applicationFile == true) && _allowThread == true)
                {
                    UInt16 blockSize = (UInt16)_iomTFTPBlockSize;
                    string fileName = iomNodeToUpload.installationForm.applicationFileName;

                    if (fileName.Equals(noAvailableFile))
                    {
                        return 1;
                    }

                    string deviceTransferFilePath;
                    if (!bStandAlonePanel)
                    {
                        deviceTransferFilePath = FirmwareFolder + fileName;
                    }
                    else
                    {
                        deviceTransferFilePath = FirmwareFolder + "standalone-panels" + "\\" + "IOBoards.bin";
                       if (deviceTransferFilePath.Equals(noAvailableFile))
                        {
                            return 1;
                        }
                    }

                    string deviceNumberStr = (iomNodeToUpload.DeviceNumber).ToString();
                    string deviceMasterNumber = (DeviceNode.DeviceNumber).ToString();
                    string deviceTargetFile = "io" + deviceNumberStr + "_fw.bin";
                    if (bStandAlonePanel)
                    {
                        deviceTargetFile = deviceTargetFile.ToUpper();
                        blockSize = (UInt16)512;
                    }

                    string myLocalString;

                    myLocalString = "Installing Device " + deviceMasterNumber + " IOModule " + (iomNodeToUpload.Index + 1) + " application.";
                    Console.WriteLine(myLocalString);
                    InvokeChangeControlText(_textBoxStatus, myLocalString);
                    try
                    {
                        // A failure returns 0, which lets IOMUploadHandler try again up to its
                        // attempt limit; the result form then shows the outcome of the last
                        // attempt that ran.
                        deviceTFTP.Put(deviceTargetFile, deviceTransferFilePath, blockSize);
                        iomNodeToUpload.uploadResultForm.applicationUpload = (int)IOMUploadResultForm.UploadSuccess.Successful;
                        myLocalString = "Device " + deviceMasterNumber + " IOModule " + (iomNodeToUpload.Index + 1) + " application successfully installed.";
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);
                    }
                    catch (Exception)
                    {
                        myLocalString = "Error in installing file. Error in reading file or with device communication.";
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);
                        iomNodeToUpload.uploadResultForm.applicationUpload = (int)IOMUploadResultForm.UploadSuccess.FailedAttempt;
                        myLocalString = "Device " + deviceMasterNumber + " IOModule " + (iomNodeToUpload.Index + 1) + " application installation failed.";
                        Console.WriteLine(myLocalString);
                        InvokeChangeControlText(_textBoxStatus, myLocalString);
                        return 0;
                    }
                }

                return 1;
            }
        }
    }
}
