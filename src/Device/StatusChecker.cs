/*
 * Keeps each device node's status icon in step with two separate checks: a repeating reachability
 * poll and an on-demand comparison of the node's expected product against the setup file in its
 * folder. The icon has four states, so the ping path only flips online and offline and keeps any
 * warning, while the compatibility path only adds or clears the warning and keeps online or
 * offline. StartPingCheck blocks its caller and runs rounds that ping every node in parallel on
 * the thread pool. It waits for all of them, then pauses, and RequestStop clears the shared flag
 * that ends the loop.
 */
namespace FirmwareTool.Device
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Forms;
    using System.IO;

    class StatusChecker
    {
        // construction
        public StatusChecker(TreeNodeCollection nodes)
        {
            _nodes = nodes;
        }

        // public methods
        public void StartPingCheck()
        {
            // The flag is set before looping, so a RequestStop made before this call has no
            // effect; a stop only counts while the loop is running.
            _continuePingCheck = true;
            while (_continuePingCheck)
            {
                LinkedList<ManualResetEvent> resetEvents = new LinkedList<ManualResetEvent>();
                LinkedList<StatusChecker.DeviceDetector> detectors = new LinkedList<StatusChecker.DeviceDetector>();
                // The foreach casts every node to PraxisDeviceNode, so any other node type throws
                // InvalidCastException. Each node gets its own event, handed to its detector, so
                // the wait below can tell when all pings are done.
                foreach (PraxisDeviceNode nodeToPing in _nodes)
                {
                    ManualResetEvent resetEvent = new ManualResetEvent(false);
                    DeviceDetector detector = new DeviceDetector(nodeToPing, resetEvent);
                    resetEvents.AddLast(resetEvent);
                    detectors.AddLast(detector);
                    ThreadPool.QueueUserWorkItem(new WaitCallback(detector.DetectDevice));
                }
                // Waits for every detector in the round, so one slow ping holds back the next
                // round and each node is pinged at most once per round.
                foreach (ManualResetEvent resetEvent in resetEvents)
                {
                    resetEvent.WaitOne();
                }
                // The stop flag is only read after this pause, so ending the loop can take a full
                // round plus this delay.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Resolves the device's setup folder, reads the product ID of the setup file chosen there,
        /// and compares it with the ID the node's device file expects.
        /// </summary>
        public void CheckCompatibility(PraxisDeviceNode deviceNode, string setupFolder, Dictionary<string, DeviceFileInformation> deviceTableCollection)
        {
            string deviceFolder = GetDeviceFolder(deviceNode.DeviceNumber, setupFolder);
            string setupIDProduct = GetSetupIDProduct(deviceFolder, deviceNode.DeviceNumber);

            // An exact match counts as compatible, and so does an empty or null ID, which is what
            // a missing folder gives. In that case the warning text is cleared and any warn icon
            // goes back to its plain online or offline form.
            if (deviceNode.DeviceFileInfo.idBlockProduct.Equals(setupIDProduct) || setupIDProduct == null || setupIDProduct.Length < 1)
            {
                // no error
                InvokeMethods.InvokeUpdateToolTip(deviceNode, null);

                switch (deviceNode.ImageIndex)
                {
                    // online with warning
                    case (int)ImgIndex.ONLINE_WARN:
                        InvokeMethods.InvokeUpdateStatusIcon(deviceNode, (int)ImgIndex.ONLINE);
                        break;
                    // offline with warning
                    case (int)ImgIndex.OFFLINE_WARN:
                        InvokeMethods.InvokeUpdateStatusIcon(deviceNode, (int)ImgIndex.OFFLINE);
                        break;
                    default:
                        break;
                }

                return;
            }

            string settingText = @"Folder Setup\XP\XP" + GetNumberString(deviceNode.DeviceNumber);
            // Known product IDs map to a device description, so the tooltip can name the type that
            // the setup file belongs to.
            if (deviceTableCollection.ContainsKey(setupIDProduct))
            {
                DeviceFileInformation deviceFileInfo = deviceTableCollection[setupIDProduct];
                string deviceTypeName = deviceFileInfo.deviceTypeName + " - " + deviceFileInfo.deviceFunctionName;
                string tooltipError = settingText + " contains a setup.bin file for device type " + deviceTypeName + ". \nPlease ensure that assigned device type is correct.";
                // error
                InvokeMethods.InvokeUpdateToolTip(deviceNode, tooltipError);
            }
            else
            {
                string tooltipError = settingText + " contains a setup.bin file for an unknown device type. Please ensure the assigned device type is correct.";
                InvokeMethods.InvokeUpdateToolTip(deviceNode, tooltipError);
            }

            // Only plain icons gain the warning here; an icon already in a warn state, or any
            // other index, is left as it is.
            switch (deviceNode.ImageIndex)
            {
                // online
                case (int)ImgIndex.ONLINE:
                    InvokeMethods.InvokeUpdateStatusIcon(deviceNode, (int)ImgIndex.ONLINE_WARN);
                    break;
                // offline
                case (int)ImgIndex.OFFLINE:
                    InvokeMethods.InvokeUpdateStatusIcon(deviceNode, (int)ImgIndex.OFFLINE_WARN);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This only ends StartPingCheck's loop; pings already queued still finish and update their
        /// nodes.
        /// </summary>
        public void RequestStop()
        {
            _continuePingCheck = false;
        }

        // private methods
        private string GetDeviceFolder(int deviceNumber, string setupDirectory)
        {
            // For example, setup folder S and device 3 give S\XP\XP03.
            string numberString = GetNumberString(deviceNumber);
            return setupDirectory + @"\XP\XP" + numberString;
        }

        private string GetSetupIDProduct(string deviceFolder, int deviceNumber)
        {
            string setupIDProduct = "";

            string numberString = GetNumberString(deviceNumber);

            // Device 3 searches for files named SetupXP03_*.
            string fileNameStart = "SetupXP" + numberString + "_";

            if (Directory.Exists(deviceFolder))
            {
                string[] files = Directory.GetFiles(deviceFolder, fileNameStart + "*");
                string setupFileName = "";
                // Walks the matches from last to first and keeps the first one that passes the
                // CPL_SETUP signature check.
                if (files != null && files.Length > 0)
                {
                    // assumes that setup files are alpha sorted and picks the last one
                    for (int i = files.Length - 1; i >= 0; i--)
                    {
                        FirmwareChecker.FirmwareCheckResults fileCheckerResult = FirmwareChecker.FileCheck(files[i], FirmwareChecker.BinaryTypeSignatures.CPL_SETUP);
                        if (fileCheckerResult == FirmwareChecker.FirmwareCheckResults.Passed)
                        {
                            setupFileName = files[i];
                            break;
                        }
                    }
                }
                // When no file passes, setupFileName is still empty and that empty name is what
                // gets passed on.
                setupIDProduct = FirmwareChecker.GetIDProduct(setupFileName);
            }
            // A missing folder returns the empty string, which CheckCompatibility treats as no
            // conflict.
            return setupIDProduct;
        }
        
        /// <summary>
        /// Pads one-character numbers to two digits: 7 gives 07, while 12 and longer numbers stay
        /// as they are.
        /// </summary>
        private static string GetNumberString(int number)
        {
            string numberString = number.ToString();
            if (numberString.Length == 1) 
            {
                numberString = @"0" + numberString;
            }
            return numberString;
        }

        // fields
        private TreeNodeCollection _nodes;
        private bool _continuePingCheck;

        // classes
        private class DeviceDetector
        {
            public DeviceDetector(PraxisDeviceNode nodeToPing, ManualResetEvent doneEvent)
            {
                _currentNode = nodeToPing;
                _doneEvent = doneEvent;
            }

            /// <summary>
            /// Runs on a thread-pool thread. A successful ping turns offline into online and
            /// offline-warn into online-warn, and a failed ping does the reverse; any other index
            /// stays. Icon changes go through BeginInvoke, so one may be applied after the event
            /// below is set.
            /// </summary>
            internal void DetectDevice(object threadContext)
            {
                int pingResult = FormFirmwareTool.MyApp.DoPingFunction(_currentNode.IPAddress.ToString(), 500);

                if (pingResult == (int)ERROR_CODE.NO_ERROR)
                {
                    switch (_currentNode.ImageIndex)
                    {
                        // offline
                        case (int)ImgIndex.OFFLINE:
                            InvokeMethods.InvokeUpdateStatusIcon(_currentNode, (int)ImgIndex.ONLINE);
                            break;
                        // offline with warning
                        case (int)ImgIndex.OFFLINE_WARN:
                            InvokeMethods.InvokeUpdateStatusIcon(_currentNode, (int)ImgIndex.ONLINE_WARN);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (_currentNode.ImageIndex)
                    {
                        // online
                        case (int)ImgIndex.ONLINE:
                            InvokeMethods.InvokeUpdateStatusIcon(_currentNode, (int)ImgIndex.OFFLINE);
                            break;
                        // online with warning
                        case (int)ImgIndex.ONLINE_WARN:
                            InvokeMethods.InvokeUpdateStatusIcon(_currentNode, (int)ImgIndex.OFFLINE_WARN);
                            break;
                        default:
                            break;
                    }
                }
                // Signals StartPingCheck that this node's ping for the round is finished.
                _doneEvent.Set();
            }

            private ManualResetEvent _doneEvent;

            private PraxisDeviceNode _currentNode;
        }
    }
}
