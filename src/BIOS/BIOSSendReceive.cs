/*
 * Moves BIOS files over TFTP between the PC and a set of networked devices, in both directions.
 * Send and the four-argument Receive first ping each device and send it a UDP reset through
 * ResetDevices. They then queue one worker per reachable device on the thread pool and block on
 * the workers' ManualResetEvents. A second reset-and-transfer round covers devices that failed or
 * could not be reached. The volatile flags _allowThread and _otherProcessStarted let RequestStop
 * cut a run short and make a call that overlaps a running one return at once. The _current* fields
 * point at the workers and events of the round now running, and status lines go to the shared
 * TextBox.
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

namespace FirmwareTool.BIOS
{
    public class BIOSSendReceive
    {
        /// <summary>
        /// Cleared by RequestStop and at the end of each completed run. The queuing loops, the
        /// checks after each wait and ResetDevices' ping loop read it, so a stop only takes effect
        /// at those points.
        /// </summary>
        private volatile bool _allowThread;

        /// <summary>
        /// Set on entry to Send or either Receive. A call that finds it set returns at once: Send
        /// with an empty list, Receive with every node marked failed. Each return path after it is
        /// set clears it again.
        /// </summary>
        private volatile bool _otherProcessStarted;

        /// <summary>
        /// Receive workers of the round now running; RequestStop walks this list to tell each one
        /// to stop.
        /// </summary>
        private volatile LinkedList<BIOSSendReceive.BIOSReciever> _currentReceiveList;

        private volatile LinkedList<BIOSSendReceive.BIOSSender> _currentSendList;

        /// <summary>
        /// Done events of the current round, in worker order. Send and Receive both assign it, so
        /// it holds whichever round was started last.
        /// </summary>
        private volatile LinkedList<ManualResetEvent> _currentDoneEvents;

        private EthInfo_Collector _infoCollector;

        private TextBox _textBoxStatus;

        private static Color defaultColor = Color.Black;

        private static Color successfulUploadColor = Color.Green;

        private static Color failedUploadColor = Color.Red;

        /// <summary>
        /// Orange marks nodes a ping loop gave up on, and nodes ResetDevices skipped because a stop
        /// was requested.
        /// </summary>
        private static Color timeoutUploadColor = Color.Orange;

        /// <summary>
        /// The collector serves the info queries in ResetDevices, and the text box receives status
        /// lines from every worker.
        /// </summary>
        public BIOSSendReceive(EthInfo_Collector infoCollector, TextBox textBoxStatus)
        {
            this._infoCollector = infoCollector;
            this._textBoxStatus = textBoxStatus;
        }

        /// <summary>
        /// Returns the devices whose BIOS was not sent. Round one resets with mode 2 and sends to
        /// each device that answered the reset's ping. Round two resets and sends again to devices
        /// unreachable in round one plus those whose send failed. Every input device not returned
        /// as failed then gets mode 1 resets. With resetOnly no transfer happens, and only devices
        /// that missed a ping are returned.
        /// </summary>
        public LinkedList<PraxisDeviceNode> Send(LinkedList<PraxisDeviceNode> listToSend, string setupFolder, bool forceLoader, bool autoRestart, bool resetOnly)
        {
            // Stays empty until the retry round ends, so the early return for an overlapping call
            // reports no failures.
            LinkedList<PraxisDeviceNode> failedList = new LinkedList<PraxisDeviceNode>();
            if (this._otherProcessStarted)
            {
                return failedList;
            }
            this._otherProcessStarted = true;
            this._allowThread = true;
            if (resetOnly)
            {
                // Only a mode 1 reset is done here, and the devices that never answered a ping are
                // the result.
                LinkedList<PraxisDeviceNode> unreachableList = this.ResetDevices(listToSend, this._infoCollector, 1);
                this._allowThread = false;
                this._otherProcessStarted = false;
                return unreachableList;
            }
            // The unreachable devices seed the retry list, so they get no worker in round one and
            // a second reset-and-send in round two.
            LinkedList<PraxisDeviceNode> retryList = this.ResetDevices(listToSend, this._infoCollector, 2);
            LinkedList<BIOSSendReceive.BIOSSender> senders = new LinkedList<BIOSSendReceive.BIOSSender>();
            LinkedList<ManualResetEvent> doneEvents = new LinkedList<ManualResetEvent>();
            foreach (PraxisDeviceNode node in listToSend)
            {
                if (!retryList.Contains(node))
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    BIOSSendReceive.BIOSSender sender = new BIOSSendReceive.BIOSSender(node, doneEvent, this._textBoxStatus);
                    senders.AddLast(sender);
                    doneEvents.AddLast(doneEvent);
                }
            }
            this._currentSendList = senders;
            this._currentDoneEvents = doneEvents;
            foreach (BIOSSendReceive.BIOSSender sender in senders)
            {
                if (!this._allowThread)
                {
                    // Workers already queued keep running after this early return, and the whole
                    // input list is returned as failed.
                    this._otherProcessStarted = false;
                    return listToSend;
                }
                // The array order (folder, forceLoader, autoRestart) must match the casts in
                // BIOSSender.Send.
                ThreadPool.QueueUserWorkItem(new WaitCallback(sender.Send), new object[] { setupFolder, forceLoader, autoRestart });
            }
            // Waits on each event in turn, so the loop ends only once every worker of this round
            // has set its event.
            foreach (ManualResetEvent doneEvent in doneEvents)
            {
                doneEvent.WaitOne();
            }
            // A stop requested during the round returns the whole input list, with no retry and no
            // restart.
            if (!this._allowThread)
            {
                this._otherProcessStarted = false;
                return listToSend;
            }
            LinkedList<BIOSSendReceive.BIOSSender> retrySenders = new LinkedList<BIOSSendReceive.BIOSSender>();
            LinkedList<ManualResetEvent> retryDoneEvents = new LinkedList<ManualResetEvent>();
            // Failed senders join the devices unreachable at the first reset. Example: 5 devices,
            // 1 unreachable and 1 failed send give a retry list of 2.
            foreach (BIOSSendReceive.BIOSSender sender in senders)
            {
                if (!sender.SuccessfulUpload)
                {
                    retryList.AddLast(sender.DeviceNode);
                }
            }
            // Devices that miss this reset's ping get no retry worker and are counted as failed
            // below.
            LinkedList<PraxisDeviceNode> unreachableRetryList = this.ResetDevices(retryList, this._infoCollector, 2);
            foreach (PraxisDeviceNode node in retryList)
            {
                if (!unreachableRetryList.Contains(node))
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    BIOSSendReceive.BIOSSender sender = new BIOSSendReceive.BIOSSender(node, doneEvent, this._textBoxStatus);
                    retrySenders.AddLast(sender);
                    retryDoneEvents.AddLast(doneEvent);
                }
            }
            // Replacing the current lists makes RequestStop see only the retry workers from here
            // on.
            this._currentSendList = retrySenders;
            this._currentDoneEvents = retryDoneEvents;
            foreach (BIOSSendReceive.BIOSSender sender in retrySenders)
            {
                if (!this._allowThread)
                {
                    this._otherProcessStarted = false;
                    return listToSend;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(sender.Send), new object[] { setupFolder, forceLoader, autoRestart });
            }
            foreach (ManualResetEvent doneEvent in retryDoneEvents)
            {
                doneEvent.WaitOne();
            }
            // Devices that failed the retry too, or could not be reached for it, are returned as
            // failed and are not restarted below.
            foreach (BIOSSendReceive.BIOSSender sender in retrySenders)
            {
                if (!sender.SuccessfulUpload)
                {
                    failedList.AddLast(sender.DeviceNode);
                }
            }
            foreach (PraxisDeviceNode node in unreachableRetryList)
            {
                failedList.AddLast(node);
            }
            // Every input device not in failedList is restarted, including devices that only
            // succeeded on the retry.
            LinkedList<PraxisDeviceNode> restartList = new LinkedList<PraxisDeviceNode>();
            foreach (PraxisDeviceNode node in listToSend)
            {
                if (!failedList.Contains(node))
                {
                    restartList.AddLast(node);
                }
            }
            // The first mode 1 pass returns the devices it could not ping, and the second call
            // runs on just that list. Example: of 4 restarts, if 1 misses its ping, only that 1 is
            // tried again.
            restartList = this.ResetDevices(restartList, this._infoCollector, 1);
            this.ResetDevices(restartList, this._infoCollector, 1);
            this._allowThread = false;
            this._otherProcessStarted = false;
            return failedList;
        }

        /// <summary>
        /// Fetches each device's BIOS into setupFolder and returns the devices with no successful
        /// retrieve. The result starts as a copy of the whole input, and a device leaves it only
        /// when one of its workers succeeds. Every early return therefore reports all remaining
        /// devices as failed. The flow matches Send's two rounds with mode 2 resets, but has no
        /// restart step at the end.
        /// </summary>
        public LinkedList<PraxisDeviceNode> Receive(LinkedList<PraxisDeviceNode> listToRetrieve, string setupFolder, bool forceLoader, bool autoRestart)
        {
            LinkedList<PraxisDeviceNode> failedList = new LinkedList<PraxisDeviceNode>();
            foreach (PraxisDeviceNode node in listToRetrieve)
            {
                failedList.AddLast(node);
            }
            if (this._otherProcessStarted)
            {
                return failedList;
            }
            this._otherProcessStarted = true;
            this._allowThread = true;
            // Devices that miss this reset's ping get no first-round worker and go straight to the
            // retry round.
            LinkedList<PraxisDeviceNode> retryList = this.ResetDevices(listToRetrieve, this._infoCollector, 2);
            LinkedList<BIOSSendReceive.BIOSReciever> receivers = new LinkedList<BIOSSendReceive.BIOSReciever>();
            LinkedList<ManualResetEvent> doneEvents = new LinkedList<ManualResetEvent>();
            foreach (PraxisDeviceNode node in listToRetrieve)
            {
                if (!retryList.Contains(node))
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    BIOSSendReceive.BIOSReciever receiver = new BIOSSendReceive.BIOSReciever(node, doneEvent, this._textBoxStatus);
                    receivers.AddLast(receiver);
                    doneEvents.AddLast(doneEvent);
                }
            }
            this._currentReceiveList = receivers;
            this._currentDoneEvents = doneEvents;
            foreach (BIOSSendReceive.BIOSReciever receiver in receivers)
            {
                if (!this._allowThread)
                {
                    this._otherProcessStarted = false;
                    return failedList;
                }
                // The array order must match the casts in BIOSReciever.Recieve.
                ThreadPool.QueueUserWorkItem(new WaitCallback(receiver.Recieve), new object[] { setupFolder, forceLoader, autoRestart });
            }
            foreach (ManualResetEvent doneEvent in doneEvents)
            {
                doneEvent.WaitOne();
            }
            // After a stop, devices whose retrieve succeeded are still listed as failed, because
            // removal happens only below.
            if (!this._allowThread)
            {
                this._otherProcessStarted = false;
                return failedList;
            }
            LinkedList<BIOSSendReceive.BIOSReciever> retryReceivers = new LinkedList<BIOSSendReceive.BIOSReciever>();
            LinkedList<ManualResetEvent> retryDoneEvents = new LinkedList<ManualResetEvent>();
            // Failed retrieves are added after the devices unreachable at the first reset, and
            // successes leave failedList now.
            foreach (BIOSSendReceive.BIOSReciever receiver in receivers)
            {
                if (!receiver.SuccessfulRetrieve)
                {
                    retryList.AddLast(receiver.DeviceNode);
                }
                else
                {
                    failedList.Remove(receiver.DeviceNode);
                }
            }
            // Devices unreachable again get no worker and remain in failedList.
            LinkedList<PraxisDeviceNode> unreachableRetryList = this.ResetDevices(retryList, this._infoCollector, 2);
            foreach (PraxisDeviceNode node in retryList)
            {
                if (!unreachableRetryList.Contains(node))
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    BIOSSendReceive.BIOSReciever receiver = new BIOSSendReceive.BIOSReciever(node, doneEvent, this._textBoxStatus);
                    retryReceivers.AddLast(receiver);
                    retryDoneEvents.AddLast(doneEvent);
                }
            }
            this._currentReceiveList = retryReceivers;
            this._currentDoneEvents = retryDoneEvents;
            foreach (BIOSSendReceive.BIOSReciever receiver in retryReceivers)
            {
                if (!this._allowThread)
                {
                    this._otherProcessStarted = false;
                    return failedList;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(receiver.Recieve), new object[] { setupFolder, forceLoader, autoRestart });
            }
            foreach (ManualResetEvent doneEvent in retryDoneEvents)
            {
                doneEvent.WaitOne();
            }
            // Only retry successes are removed. Anything else left in failedList is returned,
            // including devices unreachable both times.
            foreach (BIOSSendReceive.BIOSReciever receiver in retryReceivers)
            {
                if (receiver.SuccessfulRetrieve)
                {
                    failedList.Remove(receiver.DeviceNode);
                }
            }
            this._allowThread = false;
            this._otherProcessStarted = false;
            return failedList;
        }

        /// <summary>
        /// Runs one retrieve round with no resets and no retry: every device gets a worker at once,
        /// forceLoader and autoRestart are passed as false, and devices without a successful
        /// retrieve are returned.
        /// </summary>
        public LinkedList<PraxisDeviceNode> Receive(LinkedList<PraxisDeviceNode> listToRetrieve, string setupFolder)
        {
            LinkedList<PraxisDeviceNode> failedList = new LinkedList<PraxisDeviceNode>();
            foreach (PraxisDeviceNode node in listToRetrieve)
            {
                failedList.AddLast(node);
            }
            if (this._otherProcessStarted)
            {
                return failedList;
            }
            this._otherProcessStarted = true;
            this._allowThread = true;
            LinkedList<BIOSSendReceive.BIOSReciever> receivers = new LinkedList<BIOSSendReceive.BIOSReciever>();
            LinkedList<ManualResetEvent> doneEvents = new LinkedList<ManualResetEvent>();
            foreach (PraxisDeviceNode node in listToRetrieve)
            {
                ManualResetEvent doneEvent = new ManualResetEvent(false);
                BIOSSendReceive.BIOSReciever receiver = new BIOSSendReceive.BIOSReciever(node, doneEvent, this._textBoxStatus);
                receivers.AddLast(receiver);
                doneEvents.AddLast(doneEvent);
            }
            this._currentReceiveList = receivers;
            this._currentDoneEvents = doneEvents;
            foreach (BIOSSendReceive.BIOSReciever receiver in receivers)
            {
                if (!this._allowThread)
                {
                    this._otherProcessStarted = false;
                    return failedList;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(receiver.Recieve), new object[] { setupFolder, false, false });
            }
            foreach (ManualResetEvent doneEvent in doneEvents)
            {
                doneEvent.WaitOne();
            }
            // A stop reports every device as failed, even those whose retrieve finished.
            if (!this._allowThread)
            {
                this._otherProcessStarted = false;
                return failedList;
            }
            foreach (BIOSSendReceive.BIOSReciever receiver in receivers)
            {
                if (receiver.SuccessfulRetrieve)
                {
                    failedList.Remove(receiver.DeviceNode);
                }
            }
            this._allowThread = false;
            this._otherProcessStarted = false;
            return failedList;
        }

        /// <summary>
        /// Pings each device and sends a UDP reset chosen from its reported loader status, then
        /// returns the devices that never answered a ping. Mode 2 goes only to devices whose loader
        /// status reads false, and mode 1 only to those reading true. Either mode goes to a device
        /// whose info could not be read. Example: mode 2 on a device reporting loader status true
        /// sends nothing.
        /// </summary>
        private LinkedList<PraxisDeviceNode> ResetDevices(LinkedList<PraxisDeviceNode> deviceList, EthInfo_Collector infoCollector, int resetMode)
        {
            LinkedList<PraxisDeviceNode> unreachableList = new LinkedList<PraxisDeviceNode>();
            PraxisUDP praxisUDP = new PraxisUDP();
            foreach (PraxisDeviceNode node in deviceList)
            {
                int pingResult = 0;
                // After a stop, the remaining devices are only colored orange and are not added to
                // the unreachable list, so callers do not count them as unreachable.
                if (!this._allowThread)
                {
                    node.ForeColor = BIOSSendReceive.timeoutUploadColor;
                }
                else
                {
                    // Up to 10 rounds of 3 pings each; the loop ends at the first answer or when a
                    // stop is requested.
                    for (int i = 0; i < 10 && pingResult == 0 && this._allowThread; i++)
                    {
                        pingResult = BIOSSendReceive.XPPinger(node.IPAddress.ToString(), 3, this._textBoxStatus, i);
                    }
                    if (pingResult == 1)
                    {
                        PraxisUDPMessage message = new PraxisUDPMessage();
                        bool gotInfo = false;
                        // Up to 3 info queries, each followed by a 100 ms pause, including the
                        // successful one.
                        for (int i = 0; i < 3 && !gotInfo; i++)
                        {
                            gotInfo = infoCollector.GetDeviceInfo(node.IPAddress, message);
                            Thread.Sleep(100);
                        }
                        // A device that answers ping but not the info query is reset with the
                        // requested mode, whatever its loader state.
                        if (!gotInfo)
                        {
                            praxisUDP.fResetXProcessor(node.IPAddress.ToString(), resetMode);
                        }
                        else if (BIOSSendReceive.GetLoaderStatus(message))
                        {
                            if (resetMode != 2)
                            {
                                praxisUDP.fResetXProcessor(node.IPAddress.ToString(), resetMode);
                            }
                        }
                        else if (resetMode == 2)
                        {
                            praxisUDP.fResetXProcessor(node.IPAddress.ToString(), resetMode);
                        }
                    }
                    else
                    {
                        unreachableList.AddLast(node);
                    }
                }
                // Fixed pauses of 500 ms per device and 1000 ms at the end: resetting 4 devices
                // sleeps 3 seconds on top of pings and queries.
                Thread.Sleep(500);
            }
            Thread.Sleep(1000);
            return unreachableList;
        }

        /// <summary>
        /// Clears the shared flag, waits 50 ms, tells each receive worker of the current round to
        /// stop, then blocks until every event in _currentDoneEvents is set. Nothing is waited on
        /// when no receive list has ever been assigned, and send workers get no stop request.
        /// </summary>
        public void RequestStop()
        {
            this._allowThread = false;
            Thread.Sleep(50);
            if (this._currentReceiveList != null)
            {
                foreach (BIOSSendReceive.BIOSReciever receiver in this._currentReceiveList)
                {
                    receiver.RequestStop();
                }
                foreach (ManualResetEvent doneEvent in this._currentDoneEvents)
                {
                    doneEvent.WaitOne();
                }
            }
        }

        /// <summary>
        /// Reads the loader flag from the type payload, choosing the layout by length. Lengths 14,
        /// 26, 38 and 110 take byte 4 as it stands, and lengths 28, 42 and 126 take bit 0 of byte
        /// 2. Only a value of exactly 1 gives true. Example: a 28-byte payload with byte 2 = 0x03
        /// gives 1, true, while a 14-byte payload with byte 4 = 2 gives false.
        /// </summary>
        private static bool GetLoaderStatus(PraxisUDPMessage patMSG)
        {
            byte[] data = BIOSSendReceive.GetTYPE_MSG_Data(patMSG);
            // A missing payload counts as not in loader.
            if (data == null)
            {
                return false;
            }
            int loaderStatus;
            switch (data.Length)
            {
                case 14:
                case 26:
                case 38:
                case 110:
                    loaderStatus = data[4];
                    break;
                case 28:
                case 42:
                case 126:
                    loaderStatus = data[2] & 1;
                    break;
                default:
                    // Any other length is logged when Settings.log_patmsg is on and yields 255, so
                    // the result is false.
                    if (Settings.log_patmsg)
                    {
                        LogManager.GetLogger(typeof(PraxisMessage)).Debug(string.Concat("PAT_MSG_TYPE (13): invalid size ", data.Length, "bytes"));
                    }
                    loaderStatus = 255;
                    break;
            }
            return loaderStatus == 1;
        }

        /// <summary>
        /// Returns the type payload: from the plain type message if it can be fetched, else from
        /// the combined type-and-CRC message with its first 21 bytes dropped. Any exception from a
        /// lookup counts as absence. Null means neither message was usable.
        /// </summary>
        private static byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
        {
            PraxisMessage message;
            try
            {
                message = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch
            {
                message = null;
            }
            byte[] data = null;
            if (message != null)
            {
                data = message.Data.Data;
            }
            else
            {
                try
                {
                    message = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                }
                catch
                {
                    return null;
                }
                byte[] fullData = message.Data.Data;
                if (fullData.Length < 21)
                {
                    return null;
                }
                // Example: a 47-byte combined payload yields bytes 21 through 46 as a 26-byte
                // array. A 21-byte payload yields an empty array, which GetLoaderStatus treats as
                // an invalid size.
                data = new byte[fullData.Length - 21];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = fullData[i + 21];
                }
            }
            return data;
        }

        /// <summary>
        /// Makes up to iTries pings with a 500 ms timeout each and returns 1 on the first result of
        /// 1, else 0, so a result of 2 is never passed on. The status text gains a dot per try, so
        /// the third try shows two dots after the address.
        /// </summary>
        internal static int XPPinger(string sIPAddress, int iTries, TextBox textBoxStatus, int iRetryCnt)
        {
            int timeout = 500;
            int pingResult = 0;
            string statusText = string.Concat("Start Ping (", iRetryCnt.ToString(), ") with ", sIPAddress, " ");
            for (int i = 0; i < iTries; i++)
            {
                InvokeMethods.InvokeUpdateText(textBoxStatus, statusText);
                statusText = string.Concat(statusText, ".");
                pingResult = FormFirmwareTool.MyApp.DoPingFunction(sIPAddress, timeout);
                if (pingResult == 1)
                {
                    return 1;
                }
                // A result of 2 adds a pause of timeout × iTries before the next try, which is
                // 1500 ms with 3 tries. Any other result retries at once.
                if (pingResult == 2)
                {
                    Thread.Sleep(timeout * iTries);
                }
            }
            return 0;
        }

        /// <summary>
        /// Thread-pool worker that fetches one device's BIOS over TFTP; the coordinator reads
        /// SuccessfulRetrieve after this worker's done event is set.
        /// </summary>
        private class BIOSReciever
        {
            /// <summary>
            /// Block size passed to every TFTP Get.
            /// </summary>
            private const int deviceTFTPBlockSize = 512;

            public PraxisDeviceNode DeviceNode;

            private bool _successfulRetrieve;

            /// <summary>
            /// Set true when Recieve starts and cleared by RequestStop. It is read between ping
            /// rounds and before the transfer, not during the transfer.
            /// </summary>
            private volatile bool _allowThread;

            private ManualResetEvent _doneEvent;

            private TextBox _textBoxStatus;

            public ManualResetEvent DoneEvent
            {
                get
                {
                    return this._doneEvent;
                }
            }

            public bool SuccessfulRetrieve
            {
                get
                {
                    return this._successfulRetrieve;
                }
                private set
                {
                    this._successfulRetrieve = value;
                }
            }

            public BIOSReciever(PraxisDeviceNode deviceNode, ManualResetEvent mrEvent, TextBox textBoxStatus)
            {
                this.DeviceNode = deviceNode;
                this._doneEvent = mrEvent;
                this._textBoxStatus = textBoxStatus;
            }

            /// <summary>
            /// Unpacks the arguments in the order the coordinator packs them and runs the handler.
            /// It then sets the done event the coordinator is blocked on.
            /// </summary>
            public void Recieve(object threadContext)
            {
                object[] threadArgs = (object[])threadContext;
                string setupFolder = (string)threadArgs[0];
                bool forceLoader = (bool)threadArgs[1];
                bool autoRestart = (bool)threadArgs[2];
                this._allowThread = true;
                this.BIOSDownloadHandler(this.DeviceNode, setupFolder, forceLoader, autoRestart);
                this._doneEvent.Set();
            }

            public void RequestStop()
            {
                this._allowThread = false;
            }

            private void BIOSDownloadHandler(PraxisDeviceNode nodeToDownload, string setupFolder, bool forceLoader, bool autoRestart)
            {
                string ipAddress = nodeToDownload.IPAddress.ToString();
                TFTPClient tftpClient = new TFTPClient(ipAddress);
                int pingRounds = 120;
                int pingTries = 2;
                int pingResult = 0;
                // Up to 120 rounds of 2 pings, ending at the first answer or when stopped.
                for (int i = 0; i < pingRounds && pingResult == 0 && this._allowThread; i++)
                {
                    pingResult = BIOSSendReceive.XPPinger(ipAddress, pingTries, this._textBoxStatus, i);
                }
                // A device that never answered, or a stop during the ping loop, gets colored
                // orange and leaves SuccessfulRetrieve false.
                if (pingResult != 1)
                {
                    nodeToDownload.ForeColor = BIOSSendReceive.timeoutUploadColor;
                    string message = string.Concat("No Update, Ping Error, No Communication With ", ipAddress);
                    Console.WriteLine(message);
                    InvokeMethods.InvokeUpdateText(this._textBoxStatus, message);
                    return;
                }
                // A stop after a successful ping skips the transfer, again leaving the result
                // false.
                if (this._allowThread)
                {
                    this._successfulRetrieve = this.BIOSDownload(nodeToDownload, tftpClient, setupFolder);
                }
            }

            /// <summary>
            /// Deletes each file in the folder whose name starts with BIOSXP and ends with .BIN,
            /// matched case-sensitively, so after a retrieve only the newest such file remains. A
            /// missing folder is a no-op.
            /// </summary>
            public void DeleteOldBIOSFiles(string strFolder)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(strFolder);
                if (!Directory.Exists(strFolder))
                {
                    return;
                }
                FileInfo[] files = directoryInfo.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fileInfo = files[i];
                    if (fileInfo.Name.StartsWith("BIOSXP") && fileInfo.Name.EndsWith(".BIN"))
                    {
                        fileInfo.Delete();
                    }
                }
            }

            /// <summary>
            /// Builds the target as setupFolder +
            /// XP\XP&lt;nn&gt;\BIOSXP&lt;nn&gt;_&lt;yyyyMMdd&gt;.BIN. setupFolder is joined with no
            /// separator, so it needs a trailing backslash. Example: device 7 with folder C:\Setup\
            /// gives C:\Setup\XP\XP07\BIOSXP07_&lt;yyyyMMdd&gt;.BIN.
            /// </summary>
            private bool BIOSDownload(PraxisDeviceNode nodeToHandle, TFTPClient deviceTFTPClient, string setupFolder)
            {
                string deviceString = this.DeviceStringRepresentation(nodeToHandle);
                DateTime now = DateTime.Now;
                string fileName = string.Concat("BIOSXP", deviceString, "_", now.ToString("yyyyMMdd"), ".BIN");
                string fileDirectory = string.Concat(setupFolder, "XP", "\\", "XP", deviceString);
                string startMessage = string.Concat("Retrieving BIOS file from device number: ", deviceString, ".");
                Console.WriteLine(startMessage);
                InvokeMethods.InvokeUpdateText(this._textBoxStatus, startMessage);
                try
                {
                    // An old file that cannot be deleted fails this retrieve like a failed Get.
                    this.DeleteOldBIOSFiles(fileDirectory);
                    if (!Directory.Exists(fileDirectory))
                    {
                        Directory.CreateDirectory(fileDirectory);
                    }
                    // The name on the device side is fixed; the local copy goes to the path built
                    // above.
                    deviceTFTPClient.Get("bios.bin", string.Concat(fileDirectory, "\\", fileName), deviceTFTPBlockSize);
                    // The path is recorded on the node only after Get returns without an
                    // exception.
                    nodeToHandle.installationForm.biosFileName = string.Concat(fileDirectory, "\\", fileName);
                    string doneMessage = string.Concat("Device ", deviceString, " BIOS file retrieved.");
                    Console.WriteLine(doneMessage);
                    InvokeMethods.InvokeUpdateText(this._textBoxStatus, doneMessage);
                }
                catch
                {
                    // An exception from folder creation or the Get also lands here and makes the
                    // result false.
                    string failMessage = string.Concat("Failed to retrieve BIOS file from device ", deviceString, ".");
                    Console.WriteLine(failMessage);
                    InvokeMethods.InvokeUpdateText(this._textBoxStatus, failMessage);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Pads device numbers below 10 to two digits (7 gives 07, 12 stays 12). The same
            /// string goes into both the folder and the file name.
            /// </summary>
            private string DeviceStringRepresentation(PraxisDeviceNode nodeToHandle)
            {
                string deviceString = "";
                if (nodeToHandle.DeviceNumber >= 10)
                {
                    deviceString = nodeToHandle.DeviceNumber.ToString();
                }
                else
                {
                    deviceString = string.Concat("0", nodeToHandle.DeviceNumber.ToString());
                }
                return deviceString;
            }
        }

        /// <summary>
        /// Thread-pool worker that sends one device's BIOS file over TFTP and reports the outcome
        /// through SuccessfulUpload once its done event is set.
        /// </summary>
        private class BIOSSender
        {
            private const int deviceTFTPBlockSize = 512;

            public PraxisDeviceNode DeviceNode;

            private bool _successfulUpload;

            private volatile bool _allowThread;

            private ManualResetEvent _doneEvent;

            private TextBox _textBoxStatus;

            public ManualResetEvent DoneEvent
            {
                get
                {
                    return this._doneEvent;
                }
            }

            public bool SuccessfulUpload
            {
                get
                {
                    return this._successfulUpload;
                }
                private set
                {
                    this._successfulUpload = value;
                }
            }

            public BIOSSender(PraxisDeviceNode deviceNode, ManualResetEvent mre, TextBox textBoxStatus)
            {
                this.DeviceNode = deviceNode;
                this._doneEvent = mre;
                this._textBoxStatus = textBoxStatus;
            }

            /// <summary>
            /// Same argument order as the receive worker; setting the done event at the end is what
            /// releases the waiting coordinator.
            /// </summary>
            public void Send(object threadContext)
            {
                object[] threadArgs = (object[])threadContext;
                string setupFolder = (string)threadArgs[0];
                bool forceLoader = (bool)threadArgs[1];
                bool autoRestart = (bool)threadArgs[2];
                this._allowThread = true;
                this.BIOSUploadHandler(this.DeviceNode, setupFolder, forceLoader, autoRestart);
                this._doneEvent.Set();
            }

            private void BIOSUploadHandler(PraxisDeviceNode nodeToUpload, string setupFolder, bool forceLoader, bool autoRestart)
            {
                string ipAddress = nodeToUpload.IPAddress.ToString();
                TFTPClient tftpClient = new TFTPClient(ipAddress);
                int pingRounds = 120;
                int pingTries = 2;
                int pingResult = 0;
                for (int i = 0; i < pingRounds && pingResult == 0 && this._allowThread; i++)
                {
                    pingResult = BIOSSendReceive.XPPinger(ipAddress, pingTries, this._textBoxStatus, i);
                }
                // A device that never answered, or a stop during the ping loop, gets colored
                // orange and leaves SuccessfulUpload false.
                if (pingResult != 1)
                {
                    nodeToUpload.ForeColor = BIOSSendReceive.timeoutUploadColor;
                    string message = string.Concat("No Update, Ping Error, No Communication With ", ipAddress);
                    Console.WriteLine(message);
                    InvokeMethods.InvokeUpdateText(this._textBoxStatus, message);
                    return;
                }
                if (this._allowThread)
                {
                    this._successfulUpload = this.BIOSUpload(nodeToUpload, tftpClient, setupFolder);
                }
            }

            /// <summary>
            /// Sends the local file at the path BIOSDownload builds for the same device, dated
            /// today, so it names the file a same-day retrieve would have written. Any exception
            /// from Put gives false.
            /// </summary>
            private bool BIOSUpload(PraxisDeviceNode nodeToHandle, TFTPClient deviceTFTPClient, string setupFolder)
            {
                string deviceString = this.DeviceStringRepresentation(nodeToHandle);
                DateTime now = DateTime.Now;
                string fileName = string.Concat("BIOSXP", deviceString, "_", now.ToString("yyyyMMdd"), ".BIN");
                string fileDirectory = string.Concat(setupFolder, "XP", "\\", "XP", deviceString);
                string startMessage = string.Concat("Sending BIOS file to device number: ", deviceString, ".");
                Console.WriteLine(startMessage);
                InvokeMethods.InvokeUpdateText(this._textBoxStatus, startMessage);
                try
                {
                    deviceTFTPClient.Put("bios.bin", string.Concat(fileDirectory, "\\", fileName), deviceTFTPBlockSize);
                    string doneMessage = string.Concat("Device ", deviceString, " BIOS file sent.");
                    Console.WriteLine(doneMessage);
                    InvokeMethods.InvokeUpdateText(this._textBoxStatus, doneMessage);
                }
                catch
                {
                    string failMessage = string.Concat("Failed to send BIOS file to device ", deviceString, ".");
                    Console.WriteLine(failMessage);
                    InvokeMethods.InvokeUpdateText(this._textBoxStatus, failMessage);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same two-digit padding as the receive worker, so both workers build identical paths.
            /// </summary>
            private string DeviceStringRepresentation(PraxisDeviceNode nodeToHandle)
            {
                string deviceString = "";
                if (nodeToHandle.DeviceNumber >= 10)
                {
                    deviceString = nodeToHandle.DeviceNumber.ToString();
                }
                else
                {
                    deviceString = string.Concat("0", nodeToHandle.DeviceNumber.ToString());
                }
                return deviceString;
            }
        }
    }
}
