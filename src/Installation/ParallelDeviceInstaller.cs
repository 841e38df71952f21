/*
 * Brings a batch of networked devices into their loader, installs firmware on each of them in
 * parallel and then restarts them into the application. InstallNew and Install are the entry
 * points. Each first switches the devices to the loader through one of the reset helpers, then
 * builds one DeviceInstaller and one ManualResetEvent per reachable device and queues the
 * installers on the thread pool, or runs them one after another on the calling thread in non-loop
 * mode. It then waits on the events and sorts the nodes into success and failure lists. The
 * volatile _allowThread flag is shared with RequestStop, which clears it from another thread and
 * waits on the events of the currently published batch. Panels that answer only on the .249 alias
 * have their number and address rewritten during the resets, and the entry points write the
 * configured values back before they return.
 */
using System.Net;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using log4net;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// Orchestrates one installation run at a time: the current batch of installers and their done
    /// events live in instance fields that RequestStop reads, so overlapping runs on the same
    /// instance would overwrite each other's batch.
    /// </summary>
    class ParallelDeviceInstaller
    {

        private static Color defaultColor = Color.Black;
        private static Color successfulUploadColor = Color.Green;
        private static Color failedUploadColor = Color.Red;
        private static Color timeoutUploadColor = Color.Orange;
        
        public const int ProgressBarIncrement = 70;

        private const int ResetModeApplication = 1;
        private const int ResetModeLoader = 2;

        /// <summary>
        /// Cleared only by RequestStop and set again at the start of each public run; volatile so
        /// that the polling loops and the installer threads see a stop request without locking.
        /// </summary>
        private volatile bool _allowThread;
        /// <summary>
        /// The batch RequestStop forwards its stop to; replaced by each install wave, so
        /// RequestStop always targets the wave that was published most recently.
        /// </summary>
        private volatile LinkedList<DeviceInstaller> _currentInstallationList;
        private volatile LinkedList<ManualResetEvent> _currentDoneEvents;
        /// <summary>
        /// Passed unchanged to every DeviceInstaller created afterwards, so SetTextBoxLocalRef must
        /// be called before a run for the installers to receive it.
        /// </summary>
        private TextBox _textBoxStatus;

        internal delegate void ChangeControlValueDel(ProgressBar progressBar, int iValue);
        /// <summary>
        /// Target of the ChangeControlValueDel delegate that InvokeChangeControlValue posts to the
        /// UI thread; the increment is added to the bar's current value, not assigned.
        /// </summary>
        internal void ChangeControlValue(ProgressBar progressBar, int iValue)
        {
            progressBar.Increment(iValue);
        }
        /// <summary>
        /// Safe to call from pool threads: when the bar belongs to another thread the increment is
        /// posted with BeginInvoke and the caller does not wait for it. A null bar is ignored.
        /// </summary>
        internal void InvokeChangeControlValue(ProgressBar progressBar, int iValue)
        {
            if (progressBar == null) return;
            if (progressBar.InvokeRequired)
            {
                progressBar.BeginInvoke(new ChangeControlValueDel(ChangeControlValue), new object[] { progressBar, iValue }
                );
            }
            else
            {
                progressBar.Increment(iValue);
            }
        }

        /// <summary>
        /// Stores the reference only; nothing is written to the box here.
        /// </summary>
        public void SetTextBoxLocalRef(TextBox textBoxStatus)
        {
            _textBoxStatus = textBoxStatus;
        }

        /// <summary>
        /// This re-enables the stop flag, so it can be used after a RequestStop. It returns the
        /// devices that never reported running the application within the time window. Devices
        /// reached at the .249 alias get back their configured number and address.
        /// </summary>
        public LinkedList<PraxisDeviceNode> CheckRestartToApplication(LinkedList<PraxisDeviceNode> listToRestart, FirmwareTool.Device.EthInfo_Collector infoCollector)
        {
            _allowThread = true;
            // The returned list holds the same node objects that are restored on the next line, so
            // the caller sees the failed nodes already carrying their configured number and
            // address.
            LinkedList<PraxisDeviceNode> failedList = ResetDevicesTApplication(listToRestart, infoCollector);
            RestoreAliasedDevices(listToRestart);
            return failedList;
        }

        /// <summary>
        /// Gives the devices switched to the .249 alias back their configured number and address.
        /// </summary>
        private static void RestoreAliasedDevices(LinkedList<PraxisDeviceNode> deviceList)
        {
            foreach (PraxisDeviceNode device in deviceList)
            {
                // Only nodes whose current number differs from the configured one are touched, so
                // nodes that never switched to the alias keep their current address object.
                if (device.DeviceNumber != device.DeviceNumberConfig)
                {
                    device.DeviceNumber = device.DeviceNumberConfig;
                    device.IPAddress = IPAddress.Parse(string.Format("{0}.1.{1}", Settings.device_network, device.DeviceNumber));
                }
            }
        }

        /// <summary>
        /// This method doesn't support retry mode.
        /// </summary>
        public LinkedList<PraxisDeviceNode> InstallNew(LinkedList<PraxisDeviceNode> listToInstall, FirmwareTool.Device.EthInfo_Collector infoCollector, InstallModes mode, ProgressBar progressBar, bool forceLoader = true, bool autoRestart = true, bool isNonLoopMode = false)
        {
            // Null or empty input returns a fresh empty list before _allowThread is touched, so an
            // earlier stop request stays in force.
            if (listToInstall == null || listToInstall.Count == 0)
            {
                return new LinkedList<PraxisDeviceNode>();
            }

            // Clears a stop left over from an earlier run; without this every loop below would
            // exit at once.
            _allowThread = true;

            LinkedList<PraxisDeviceNode> failedToInstall = new LinkedList<PraxisDeviceNode>();
            LinkedList<DeviceInstaller> deviceInstallers = new LinkedList<DeviceInstaller>();
            LinkedList<ManualResetEvent> doneEvents = new LinkedList<ManualResetEvent>();
            LinkedList<PraxisDeviceNode> sucessfulList = new LinkedList<PraxisDeviceNode>();

            // Builds a comma-separated list of device numbers for the console, e.g. devices 3, 5
            // and 7 give "3, 5, 7".
            string debug_list = "";
            foreach (var device in listToInstall) {
                if (string.IsNullOrEmpty(debug_list)) {
                    debug_list = string.Format("{0}", device.DeviceNumber.ToString());
                }
                else {
                    debug_list = string.Format("{0}, {1}", debug_list, device.DeviceNumber.ToString());
                }
            }
            Console.WriteLine("Send devices to loader: {0}", debug_list);
            // The loader switch runs first and returns the devices that never reported the loader;
            // those get no installer and go straight to the failure list below.
            LinkedList<PraxisDeviceNode> restartFailedList = ResetDevicesToLoader(listToInstall, infoCollector);

            //create list of device not restarted
            //list of device to install
            foreach (PraxisDeviceNode device in listToInstall)
            {
                // Membership is tested with LinkedList.Contains against the reset failures, so
                // each node of the input ends up either with an installer or in failedToInstall,
                // never both.
                if (!restartFailedList.Contains(device))
                {
                    // Created unsignaled; the WaitOne calls below and in RequestStop return only
                    // once the installer, or the stop path, sets it.
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    DeviceInstaller deviceInstaller = new DeviceInstaller(device, doneEvent, textBoxStatus: _textBoxStatus, infoCollector: infoCollector);
                    deviceInstallers.AddLast(deviceInstaller);
                    doneEvents.AddLast(doneEvent);
                }
                else
                {
                    // After a stop the message is suppressed, but the device is still recorded as
                    // failed.
                    if (_allowThread)
                        Console.WriteLine("Failed to reset device " + device.DeviceNumber + " into loader.");
                    failedToInstall.AddLast(device);
                }
            }


            // Published before any installer starts, so a RequestStop arriving while queuing sees
            // this batch and its events.
            _currentInstallationList = deviceInstallers;
            _currentDoneEvents = doneEvents;

            foreach (DeviceInstaller deviceInstaller in deviceInstallers)
            {
                // A stop request stops further queuing and returns only the loader failures
                // collected so far. Installers already queued keep running; those from this one
                // on never run, so their events are set for RequestStop, which waits on them. The
                // devices reached at the .249 alias get back their configured number and address.
                if (!_allowThread)
                {
                    for (LinkedListNode<DeviceInstaller> notQueued = deviceInstallers.Find(deviceInstaller); notQueued != null; notQueued = notQueued.Next)
                    {
                        notQueued.Value.DoneEvent.Set();
                    }
                    RestoreAliasedDevices(listToInstall);
                    return failedToInstall;
                }

                Console.WriteLine("Installing device " + deviceInstaller.DeviceNode.DeviceNumber + ".");

                // In non-loop mode each install runs to completion on the calling thread, one
                // device after another, and the wait below is skipped.
                if (isNonLoopMode)
                {
                    deviceInstaller.Install(new object[] { mode, forceLoader, autoRestart });
                }
                else
                {
                    // Install receives its settings as an object array whose order is mode,
                    // forceLoader, autoRestart; the same order is used in every call in this
                    // class.
                    ThreadPool.QueueUserWorkItem(
                        deviceInstaller.Install,
                        new object[]
                                {
                                    mode
                                    , forceLoader
                                    , autoRestart
                                });
                }

            }

            if (!isNonLoopMode)
            {
                // Blocks until every queued installer has signaled, so the result loop below reads
                // finished installers only.
                foreach (ManualResetEvent handle in doneEvents)
                {
                    handle.WaitOne();
                }
            }


            // Every installer of the batch lands in exactly one of the two lists according to its
            // SuccesfulInstall flag.
            foreach (DeviceInstaller deviceInstaller in deviceInstallers)
            {
                if (deviceInstaller.SuccesfulInstall)
                {
                    sucessfulList.AddLast(deviceInstaller.DeviceNode);
                }
                else
                {
                    failedToInstall.AddLast(deviceInstaller.DeviceNode);
                }
            }

            // A stop during installation skips the restart into the application; the nodes are
            // only given back their configured addresses.
            if (!_allowThread)
            {
                RestoreAliasedDevices(listToInstall);
                return failedToInstall;
            }

            // The list of devices that did not come back into the application is discarded, so
            // such devices are not reported in the returned list.
            ResetDevicesTApplication(sucessfulList, infoCollector);

            // set deicesnumber to right value because of aliasing for restart into loader
            foreach (PraxisDeviceNode device in listToInstall)
            {
                // Unlike RestoreAliasedDevices, this rewrites every input node, aliased or not,
                // with a new address built from its configured number.
                device.DeviceNumber = device.DeviceNumberConfig;
                device.IPAddress = IPAddress.Parse(string.Format("{0}.1.{1}", Settings.device_network, device.DeviceNumber));
            }

            return failedToInstall;
        }

        /// <summary>
        /// Returns the nodes of the given installers whose SuccesfulInstall flag is false, in
        /// installer order; an empty input gives an empty list.
        /// </summary>
        public LinkedList<PraxisDeviceNode> CheckFailedInstallations(LinkedList<DeviceInstaller> deviceInstallers)
        {
            LinkedList<PraxisDeviceNode> failedInstallationList = new LinkedList<PraxisDeviceNode>();
            foreach (DeviceInstaller deviceInstaller in deviceInstallers)
            {
                if (!deviceInstaller.SuccesfulInstall)
                {
                    failedInstallationList.AddLast(deviceInstaller.DeviceNode);
                }
            }

            return failedInstallationList;
        }


        /// <summary>
        /// Installs in two waves: the first wave uses the requested mode, and the second retries in
        /// Retry mode every device that failed the first reset or a retryable install. The returned
        /// list gathers failures marked DoNoRetry, second-wave install failures and devices that
        /// failed the second-wave reset.
        /// </summary>
        public LinkedList<PraxisDeviceNode> Install(LinkedList<PraxisDeviceNode> listToInstall, FirmwareTool.Device.EthInfo_Collector infoCollector, InstallModes mode, ProgressBar progressBar, bool forceLoader = true, bool autoRestart = true, bool isNonLoopMode = false)
        {
            if (listToInstall == null || listToInstall.Count == 0)
            {
                return new LinkedList<PraxisDeviceNode>();
            }

            // Clears a stop left over from an earlier run, as in InstallNew.
            _allowThread = true;

            LinkedList<PraxisDeviceNode> failedToInstall = new LinkedList<PraxisDeviceNode>();
            // reset only if we want to

            LinkedList<PraxisDeviceNode> restartFailedList = forceLoader ? new LinkedList<PraxisDeviceNode>() :   ResetDevices(listToInstall, infoCollector, ResetModeLoader);

            LinkedList<DeviceInstaller> deviceInstallers = new LinkedList<DeviceInstaller>();
            LinkedList<ManualResetEvent> doneEvents = new LinkedList<ManualResetEvent>();
            
            //create list of device not restarted
            //list of device to install
            foreach (PraxisDeviceNode device in listToInstall)
            {
                // Devices that failed the reset get no first-wave installer and are not marked
                // failed here; they stay in restartFailedList and are tried again in the second
                // wave.
                if (!restartFailedList.Contains(device))
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    DeviceInstaller deviceInstaller = new DeviceInstaller(device, doneEvent, textBoxStatus: _textBoxStatus, infoCollector: infoCollector);
                    deviceInstallers.AddLast(deviceInstaller);
                    doneEvents.AddLast(doneEvent);
                }
            }

            
            _currentInstallationList = deviceInstallers;
            _currentDoneEvents = doneEvents;

            foreach (DeviceInstaller deviceInstaller in deviceInstallers)
            {
                // A stop during the first wave returns failedToInstall, which is still empty at
                // this point, so the caller receives no failures for that run.
                if (!_allowThread)
                {
                    return failedToInstall;
                }

                Console.WriteLine("Installing device " + deviceInstaller.DeviceNode.DeviceNumber);
                // Logs the id of the queuing thread, not of the worker that will run the install.
                if (Settings.debug)
                    Console.WriteLine("Thread-id " + Thread.CurrentThread.ManagedThreadId);
                if (isNonLoopMode)
                {
                    deviceInstaller.Install(new object[] { mode, forceLoader, autoRestart });
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(
                        deviceInstaller.Install,
                        new object[] 
                                {
                                    mode
                                    , forceLoader
                                    , autoRestart
                                });
                }
            }
            
            if (!isNonLoopMode)
            {
                foreach (ManualResetEvent handle in doneEvents)
                {
                    handle.WaitOne();
                }
            }
            


            // Checked after all first-wave events have signaled; a stop here also returns the
            // still empty failure list and skips the retry wave and the restart.
            if (!_allowThread)
            {
                return failedToInstall;
            }

            #region RETRIES SECOND INSTALL WAVE
            // reset again and retry to install available && code baking mode
            LinkedList<DeviceInstaller> secondWaveDeviceInstallers = new LinkedList<DeviceInstaller>();
            LinkedList<ManualResetEvent> secondWaveDoneEvents = new LinkedList<ManualResetEvent>();

            //create list of device not restarted after second wave
            //second wave of device to install. It retries only on failed ones starting from 1st wave
            
            foreach (DeviceInstaller deviceInstaller in deviceInstallers)
            {
                // Nodes that failed but are marked DoNoRetry are never retried; they go straight
                // to the returned failure list.
                if (!deviceInstaller.SuccesfulInstall && !deviceInstaller.DoNoRetry)
                {
                    // For example, with forceLoader false, device 4 failing the reset and device 7
                    // failing its install without DoNoRetry, this list ends up holding 4 and then
                    // 7, and both are reset and reinstalled together.
                    restartFailedList.AddLast(deviceInstaller.DeviceNode);
                }
                else if (!deviceInstaller.SuccesfulInstall)
                {
                    failedToInstall.AddLast(deviceInstaller.DeviceNode);
                }
            }

            // The second reset is subject to the same forceLoader rule as the first; devices still
            // unreachable after it get no installer and are added to the failures near the end.
            LinkedList<PraxisDeviceNode> secondWaveRestartFailedList = forceLoader ? new LinkedList<PraxisDeviceNode>() : ResetDevices(restartFailedList, infoCollector, ResetModeLoader);

            foreach (PraxisDeviceNode device in restartFailedList)
            {
                if (!secondWaveRestartFailedList.Contains(device))
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    DeviceInstaller deviceInstaller = new DeviceInstaller(device, doneEvent, textBoxStatus: _textBoxStatus, infoCollector: infoCollector);
                    secondWaveDeviceInstallers.AddLast(deviceInstaller);
                    secondWaveDoneEvents.AddLast(doneEvent);
                }
            }


            // Replaces the published batch, so a later RequestStop stops and waits on the
            // second-wave installers only.
            _currentInstallationList = secondWaveDeviceInstallers;
            _currentDoneEvents = secondWaveDoneEvents;

            foreach (DeviceInstaller deviceInstaller in secondWaveDeviceInstallers)
            {
                // A stop while queuing the second wave returns only the DoNoRetry failures
                // gathered so far.
                if (!_allowThread)
                {
                    return failedToInstall;
                }

                if (isNonLoopMode)
                {
                    // The retry wave always runs in Retry mode, whatever mode the first wave used.
                    deviceInstaller.Install(new object[] { InstallModes.Retry, forceLoader, autoRestart });
                }
                else {
                    ThreadPool.QueueUserWorkItem(
                        deviceInstaller.Install,
                        new object[]
                                {
                                    InstallModes.Retry
                                    , forceLoader
                                    , autoRestart
                                });
                }

            }

            if (!isNonLoopMode)
            {
                // Waits for every second-wave installer before the restart step reads their
                // results.
                foreach (ManualResetEvent handle in secondWaveDoneEvents)
                {
                    handle.WaitOne();
                }
            }
            #endregion


            LinkedList<PraxisDeviceNode> successfulInstalled;

            // case where we want to install the new firmware
            if (mode == InstallModes.codebaking)
            {
                // list of devices to restart to application
                successfulInstalled = new LinkedList<PraxisDeviceNode>();

                //insert first wave good installed
                foreach (DeviceInstaller deviceInstaller in deviceInstallers)
                {
                    if (deviceInstaller.SuccesfulInstall)
                    {
                        successfulInstalled.AddLast(deviceInstaller.DeviceNode);
                    }
                }

                foreach (DeviceInstaller deviceInstaller in secondWaveDeviceInstallers)
                {
                    if (deviceInstaller.SuccesfulInstall)
                    {
                        successfulInstalled.AddLast(deviceInstaller.DeviceNode);
                    } else {
                        // Second-wave failures are added here; the loop below leaves out those
                        // already added, so no node is listed twice.
                        failedToInstall.AddLast(deviceInstaller.DeviceNode);
                    }

                }
                successfulInstalled = ResetDevices(successfulInstalled, infoCollector, ResetModeApplication);
                ResetDevices(successfulInstalled, infoCollector, ResetModeApplication);
            }
            else { // case where we want to reinstall the existing firmware
                successfulInstalled = ResetDevices(listToInstall, infoCollector, ResetModeApplication);
                ResetDevices(successfulInstalled, infoCollector, ResetModeApplication);
            }


            //insert second wave bad installed to final failed list
            foreach (DeviceInstaller deviceInstaller in secondWaveDeviceInstallers)
            {
                // In codebaking mode the failures were already listed above, so the Contains test
                // skips them; in other modes this is where second-wave failures enter the result.
                if (!deviceInstaller.SuccesfulInstall && !failedToInstall.Contains(deviceInstaller.DeviceNode))
                {
                    failedToInstall.AddLast(deviceInstaller.DeviceNode);
                }
            }

            //insert timedout devices
            foreach (PraxisDeviceNode device in secondWaveRestartFailedList)
            {
                // Devices that still could not be reached for the second loader reset have no
                // installer, so they are added here directly.
                failedToInstall.AddLast(device);
            }

            // set deicesnumber to right value because of aliasing for restart into loader
            foreach (PraxisDeviceNode device in listToInstall)
            {
                // Every input node gets its configured number and address back, whichever path it
                // took, before the list is returned.
                device.DeviceNumber = device.DeviceNumberConfig;
                device.IPAddress = IPAddress.Parse(string.Format("{0}.1.{1}", Settings.device_network, device.DeviceNumber));
            }
            
            return failedToInstall;

        }

        /// <summary>
        /// Meant to be called from a thread other than the one running an install; it blocks until
        /// every done event of the published batch is set.
        /// </summary>
        public void RequestStop()
        {
            _allowThread = false;
            
            // Gives the polling loops a short moment to notice the cleared flag before the
            // installers are told to stop.
            Thread.Sleep(50);

            if (_currentInstallationList != null)
            {
                foreach (DeviceInstaller deviceInstaller in _currentInstallationList)
                {
                    // Forwards the stop to each installer of the current wave so that it can end
                    // its work and set its event.
                    deviceInstaller.RequestStop();
                }

                // Returns only after each event of the current wave has been set.
                foreach (ManualResetEvent handle in _currentDoneEvents)
                {
                    handle.WaitOne();
                }
            }


        }

        /// <summary>
        /// Resets every reachable device into the given mode without reading its state first and
        /// without trying the .249 alias; returns the devices that never answered a ping.
        /// </summary>
        private LinkedList<PraxisDeviceNode> ResetDevices(LinkedList<PraxisDeviceNode> deviceList, int resetMode)
        {
            LinkedList<PraxisDeviceNode> failedRestartList = new LinkedList<PraxisDeviceNode>();
            XPUploading.PraxisUDP reset = new XPUploading.PraxisUDP();

            // send reset to all EMBs
            foreach (PraxisDeviceNode device in deviceList)
            {
                int result = 0;
                // After a stop the device is only colored as timed out; it is not added to the
                // returned list.
                if (!_allowThread)
                {
                    device.ForeColor = timeoutUploadColor;
                }
                else
                {
                    // Up to 10 rounds of up to 3 pings each; the loop also ends early once a stop
                    // is requested.
                    for (int counter = 0; counter < 10 && result == 0 && _allowThread; counter++)
                    {
                        result = XPPinger(device.IPAddress.ToString(), 3);
                    }

                    if (result == 1)
                    {
                        reset.fResetXProcessor(device.IPAddress.ToString(), resetMode);
                    }
                    else
                    {
                        failedRestartList.AddLast(device);
                    }
                }

                // Spaces the resets 500 ms apart, and 1000 ms more are waited at the end, so three
                // devices take at least 2.5 s.
                Thread.Sleep(500);
            }
            Thread.Sleep(1000);

            return failedRestartList;
        }

        /// <summary>
        /// Polls the devices until each reports the loader, sending a loader reset to any that
        /// stalls for more than five seconds. Returns every device that never reached the ready
        /// list; the nodes of the .249 panels are left on the alias.
        /// </summary>
        private LinkedList<PraxisDeviceNode> ResetDevicesToLoader(LinkedList<PraxisDeviceNode> deviceList, FirmwareTool.Device.EthInfo_Collector infoCollector)
        {
            const int getInfoMaxTries = 3;
            const int maxStallTime = 5;

            Stopwatch globalStopWatch = Stopwatch.StartNew();
            bool arpTableReseted = false;
            LinkedList<PraxisDeviceNode> failedList = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> readyList = new LinkedList<PraxisDeviceNode>();
            XPUploading.PraxisUDP reset = new XPUploading.PraxisUDP();
            bool success = false;
            int result;
            bool gotDevice;
            
            foreach (PraxisDeviceNode device in deviceList) // set only for retry mode
            {
                device.RetryCounter = 0;
            }

            // The 45-second window counts from the last reset sent, because every reset restarts
            // the stopwatch; the loop also ends on success or on a stop request.
            while (globalStopWatch.Elapsed < TimeSpan.FromSeconds(45) && success == false && _allowThread == true) // max processing time
            {
                foreach (PraxisDeviceNode device in deviceList)
                {
                    // Set flag for stuck
                    result = 0;
                    gotDevice = false;


                    // Success is noticed at the start of a device's turn; the current pass still
                    // finishes before the while condition ends the loop.
                    if (readyList.Count == deviceList.Count)
                    {
                        success = true;
                    }
                    else
                    {
                        // A device is given up after its counter exceeds getInfoMaxTries, that is
                        // after four resets; if every remaining device is given up, the loop runs
                        // on only until the 45-second window expires.
                        if (readyList.Contains(device) || device.RetryCounter > getInfoMaxTries)
                        {
                            continue;
                        }
                    }


                    // One call with three ping attempts; a result of 0 means the device did not
                    // answer on its current address.
                    result = XPPinger(device.IPAddress.ToString(), getInfoMaxTries);
                    if (result == 0)
                    {
                        // Panels of these types may answer only on the alias address .249 while in
                        // the loader. The node's number and address are overwritten here and stay
                        // overwritten until the caller restores them from DeviceNumberConfig. The
                        // collector is told of the alias so that its status replies are kept.
                        if (device.DeviceType.Contains("Fire Alarm Panel") || device.DeviceType.Contains("BNWAS Panel") || device.DeviceType.Contains("NaviLight Panel") || device.DeviceType.Contains("Window Wiper Panel") || device.DeviceType.Contains("16ch Alarm Panel"))
                        {
                            device.DeviceNumber = 249;
                            device.IPAddress = IPAddress.Parse(Settings.device_network + ".1.249");
                            infoCollector.AddSingleIP(device.IPAddress);
                            result = XPPinger(device.IPAddress.ToString(), getInfoMaxTries);
                        }
                    }


                    // From here on the device answered, either on its own address or on the alias.
                    if (result == 1)
                    {
                        ZalleLor_Global_DotNet.PraxisUDPMessage packet = new ZalleLor_Global_DotNet.PraxisUDPMessage();
                        // Up to three status requests, 100 ms apart, stopping at the first one
                        // that returns the device info.
                        for (int counter = 0; counter < getInfoMaxTries && gotDevice == false; counter++) // try to get device infostatus
                        {
                            gotDevice = infoCollector.GetDeviceInfo(device.IPAddress, packet);
                            Thread.Sleep(100);
                        }

                        if (gotDevice == true)
                        {
                            // A device already running the loader is marked ready and gets no
                            // reset.
                            if (GetLoaderStatus(packet)) // evaluate xp 340 status
                            {
                                 readyList.AddLast(device); 
                            }
                            else
                            {
                                // Only one reset per device per five seconds: LastReset throttles
                                // resets while the device is still rebooting. A device never reset
                                // before has the default LastReset, so the first stall resets it
                                // at once.
                                if ((DateTime.Now - device.LastReset).TotalSeconds > maxStallTime)
                                {
                                    reset.fResetXProcessor(device.IPAddress.ToString(), ResetModeLoader);
                                    Thread.Sleep(100);
                                    
                                    // Restarting the stopwatch gives the freshly reset device the
                                    // full 45 seconds to come back.
                                    globalStopWatch.Restart();
                                    device.LastReset = DateTime.Now;
                                    device.RetryCounter++;
                                }
                            }
                        }
                        else
                        {
                            if ((DateTime.Now - device.LastReset).TotalSeconds > maxStallTime)
                            {
                                reset.fResetXProcessor(device.IPAddress.ToString(), ResetModeLoader);
                                Thread.Sleep(100);
                                globalStopWatch.Restart();
                                device.LastReset = DateTime.Now;
                                device.RetryCounter++;

                                // When the collector's IO server is running, a device that gave no
                                // status is counted ready right after its reset, without
                                // confirming the loader state.
                                if (infoCollector.IOServerRunning)
                                {
                                    readyList.AddLast(device);
                                }
                            }
                        }

                    } else {

                        // Once per call, and only if the application setting allows it, the ARP
                        // cache is cleared with arp -d after 35 seconds, so stale address entries
                        // do not keep a reset device unreachable.
                        if ( FormFirmwareTool.MyApp.bResetArpTable && globalStopWatch.Elapsed > TimeSpan.FromSeconds(35) && arpTableReseted == false)
                        {
                            Process.Start(new ProcessStartInfo("arp", "-d") { CreateNoWindow = true, UseShellExecute = false });
                            arpTableReseted = true;
                        }
                        // Marking an unreachable device as just reset delays its first stall reset
                        // by five seconds after it starts answering again.
                        device.LastReset = DateTime.Now;
                    }
                }
            }

            // Everything not in the ready list is returned as failed, including devices given up
            // by the retry cap.
            foreach (PraxisDeviceNode device in deviceList)
            {
                if (!readyList.Contains(device))
                {
                    failedList.AddLast(device);
                }
            }

            return failedList;
        }

        /// <summary>
        /// Mirrors ResetDevicesToLoader, but aims for the application: a device counts as ready
        /// once its status is 0 or once it has been sent an application reset. Returns the devices
        /// that reached neither state within the time window.
        /// </summary>
        private LinkedList<PraxisDeviceNode> ResetDevicesTApplication(LinkedList<PraxisDeviceNode> deviceList, FirmwareTool.Device.EthInfo_Collector infoCollector)
        {
            const int getInfoMaxTries = 3;
            const int maxStallTime = 5;

            Stopwatch globalStopWatch = Stopwatch.StartNew();
            bool arpTableReseted = false;
            LinkedList<PraxisDeviceNode> failedList = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> readyList = new LinkedList<PraxisDeviceNode>();
            XPUploading.PraxisUDP reset = new XPUploading.PraxisUDP();
            bool success = false;
            int result;
            bool gotDevice;

            // An empty list returns at once, before the 45-second loop and the counter reset.
            if (deviceList.Count == 0) { return failedList; }

            foreach (PraxisDeviceNode device in deviceList) // set only for retry mode
            {
                device.RetryCounter = 0;
            }

            while (globalStopWatch.Elapsed < TimeSpan.FromSeconds(45) && success == false && _allowThread == true) // max processing time
            {
                foreach (PraxisDeviceNode device in deviceList)
                {
                    // Set flag for stuck
                    result = 0;
                    gotDevice = false;

                    // Unlike the loader variant there is no retry cap, so a device is polled until
                    // it is ready or the window ends.
                    if (readyList.Count == deviceList.Count)
                    {
                        success = true;
                    }
                    else
                    {
                        if (readyList.Contains(device))
                        {
                            continue;
                        }
                    }

                    result = XPPinger(device.IPAddress.ToString(), getInfoMaxTries);
                    if (result == 0)
                    {
                        if (device.DeviceType.Contains("Fire Alarm Panel") || device.DeviceType.Contains("BNWAS Panel") || device.DeviceType.Contains("NaviLight Panel") || device.DeviceType.Contains("Window Wiper Panel") || device.DeviceType.Contains("16ch Alarm Panel"))
                        {
                            device.DeviceNumber = 249;
                            device.IPAddress = IPAddress.Parse(Settings.device_network + ".1.249");
                            infoCollector.AddSingleIP(device.IPAddress);
                            result = XPPinger(device.IPAddress.ToString(), getInfoMaxTries);
                        }
                    }
                 

                    if (result == 1)
                    {
                        ZalleLor_Global_DotNet.PraxisUDPMessage packet = new ZalleLor_Global_DotNet.PraxisUDPMessage();
                        for (int counter = 0; counter < getInfoMaxTries && gotDevice == false; counter++) // try to get device infostatus
                        {
                            gotDevice = infoCollector.GetDeviceInfo(device.IPAddress, packet);
                            Thread.Sleep(100);
                        }

                        if (gotDevice == true)
                        {
                            // Status 0 here means running the application, in both layouts (see
                            // GetLoaderStatus, where 1 means the loader).
                            if (GetDeviceStatus(packet)==0) // evaluate xp 340 status
                            {
                                readyList.AddLast(device);
                            }
                            else
                            {
                                // After the stall reset the device is added to the ready list
                                // right away, without waiting for it to report the application.
                                if ((DateTime.Now - device.LastReset).TotalSeconds > maxStallTime)
                                {
                                    reset.fResetXProcessor(device.IPAddress.ToString(), ResetModeApplication);
                                    Thread.Sleep(100);

                                    readyList.AddLast(device);

                                    globalStopWatch.Restart();
                                    device.LastReset = DateTime.Now;
                                    device.RetryCounter++;
                                }
                            }
                        }
                        else
                        {
                            // A device that answers pings but gives no status is also reset and
                            // counted ready once it has stalled for five seconds.
                            if ((DateTime.Now - device.LastReset).TotalSeconds > maxStallTime)
                            {
                                reset.fResetXProcessor(device.IPAddress.ToString(), ResetModeApplication);
                                Thread.Sleep(100);

                                readyList.AddLast(device);

                                globalStopWatch.Restart();
                                device.LastReset = DateTime.Now;
                                device.RetryCounter++;
                            }
                        }
                    } else {

                        // The ARP reset follows the loader variant, but LastReset is not updated
                        // for unreachable devices here.
                        if (FormFirmwareTool.MyApp.bResetArpTable && globalStopWatch.Elapsed > TimeSpan.FromSeconds(35) && arpTableReseted == false)
                        {
                            Process.Start(new ProcessStartInfo("arp", "-d") { CreateNoWindow = true, UseShellExecute = false });
                            arpTableReseted = true;
                        }
                    }
                    
                }
            }


            // Only devices that never answered a ping, or never stalled long enough to be reset,
            // remain failed.
            foreach (PraxisDeviceNode device in deviceList)
            {
                if (!readyList.Contains(device))
                {
                    failedList.AddLast(device);
                }
            }

            return failedList;
        }

        /// <summary>
        /// Single pass over the devices: it pings each one, tries the .249 alias for the listed
        /// panel types, reads the device state and sends the reset only when the device is not
        /// already in the target state. Returns only the devices that could not be reached.
        /// </summary>
        private LinkedList<PraxisDeviceNode> ResetDevices(LinkedList<PraxisDeviceNode> deviceList, FirmwareTool.Device.EthInfo_Collector infoCollector, int resetMode)
        {

            LinkedList<PraxisDeviceNode> failedList = new LinkedList<PraxisDeviceNode>();
            XPUploading.PraxisUDP reset = new XPUploading.PraxisUDP();
            
            foreach (PraxisDeviceNode device in deviceList)
            {
                int result = 0;
                // After a stop the device is colored as timed out and is not reported as failed.
                if (!_allowThread)
                {
                    device.ForeColor = timeoutUploadColor;
                }
                else
                {
                    // try to ping the device
                    for (int counter = 0; counter < 10 && result == 0 && _allowThread; counter++)
                    {
                        result = XPPinger(device.IPAddress.ToString(), 3);
                    }

                    // The first ping loop makes up to 10 calls of 3 attempts each before the alias
                    // is tried.
                    string deviceType = device.DeviceType;

                    // if the device is not pinged try alias because some bnwas422 are not setup in the loader
                    if (result == 0)
                    {
                        if (deviceType.Contains("Fire Alarm Panel") || deviceType.Contains("BNWAS Panel") || deviceType.Contains("NaviLight Panel") || deviceType.Contains("Window Wiper Panel") || deviceType.Contains("16ch Alarm Panel"))
                        {
                            device.DeviceNumber = 249;
                            device.IPAddress = IPAddress.Parse(Settings.device_network + ".1.249");
                            infoCollector.AddSingleIP(device.IPAddress);
                            // The alias address gets the same 10 rounds; the node keeps the alias
                            // afterwards, and the callers restore the configured number at the end
                            // of a run.
                            for (int counter = 0; counter < 10 && result == 0 && _allowThread; counter++)
                            {
                                result = XPPinger(device.IPAddress.ToString(), 3);
                            }
                        }

                    }

                    if (result == 1)
                    {

                        // try to evaluate device status
                        ZalleLor_Global_DotNet.PraxisUDPMessage packet = new ZalleLor_Global_DotNet.PraxisUDPMessage();
                        bool gotDevice = false;
                        // Three status requests at most, 100 ms apart; a device that gives no
                        // status is reset blindly into the requested mode.
                        for (int counter = 0; counter < 3 && gotDevice == false; counter++)
                        {
                            gotDevice = infoCollector.GetDeviceInfo(device.IPAddress, packet);
                            Thread.Sleep(100);
                        }
                        if (!gotDevice)
                        {
                            reset.fResetXProcessor(device.IPAddress.ToString(), resetMode);
                        }
                        else
                        {
                            // A device already in the loader is reset only when a mode other than
                            // the loader is requested. A device that is not in the loader,
                            // including one whose status layout is unknown, is reset only toward
                            // the loader.
                            if (GetLoaderStatus(packet)) // evaluate xp 340 status
                            {
                                if (resetMode!=ResetModeLoader)
                                {
                                    reset.fResetXProcessor(device.IPAddress.ToString(), resetMode);
                                }
                            }
                            else
                            {
                                if (resetMode==ResetModeLoader)
                                {
                                    reset.fResetXProcessor(device.IPAddress.ToString(), resetMode);
                                }
                            }
                        }
                    }
                    else
                    {
                        failedList.AddLast(device);
                    }

                }
                // The 500 ms pause between devices applies even when the device was skipped after
                // a stop.
                Thread.Sleep(500);

            }

            
            Thread.Sleep(1000);
            return failedList;
        }

        /// <summary>
        /// Returns the raw mode value read from the type payload; the callers treat 0 as running
        /// the application and any other value as not ready.
        /// </summary>
        static private int GetDeviceStatus(ZalleLor_Global_DotNet.PraxisUDPMessage patMSG)
        {
            byte[] data = GetTYPE_MSG_Data(patMSG);
            // A missing type message yields 0, so the caller counts such a device as running the
            // application.
            if (data == null) { return 0; }

            int result;
            // The payload length selects the layout. For 14, 26, 38 and 110 bytes byte 4 holds the
            // mode; for 28, 42 and 126 bytes only bit 0 of byte 2 does. In both, 0 is the
            // application and 1 the loader.
            switch (data.Length)
            {
                case 14:
                case 26:
                case 38:
                case 110:
                    result = data[4]; // app mode, 1=loader, 0-application
                    break;
                case 28:
                case 42:
                case 126:
                    result = data[2] & 0x01; // app mode, 1=loader, 0-application		
                    break;
                default:
                    if (Settings.log_patmsg) { LogManager.GetLogger(typeof(ZalleLor_Global_DotNet.PraxisMessage)).Debug(string.Format("PAT_MSG_TYPE (5): invalid size {0}bytes", data.Length)); }
                    // Unknown payload sizes give 255, which is never 0, so such a device is not
                    // counted as running the application.
                    result = 255;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads the same mode value as GetDeviceStatus and reports whether the device is in the
        /// loader.
        /// </summary>
        static private bool GetLoaderStatus(ZalleLor_Global_DotNet.PraxisUDPMessage patMSG)
        {
            byte[] data = GetTYPE_MSG_Data(patMSG);
            if (data == null) { return false; }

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
                    loaderStatus = data[2] & 0x01;
                    break;
                default:
                    if (Settings.log_patmsg) { LogManager.GetLogger(typeof(ZalleLor_Global_DotNet.PraxisMessage)).Debug(string.Format("PAT_MSG_TYPE (4): invalid size {0}bytes", data.Length)); }
                    loaderStatus = 255;
                    break;
            }

            // Only the value 1 means the loader; 0, 255 and any other byte value give false.
            switch (loaderStatus)
            {
                case 0: return false;
                case 1: return true;
                default: return false;
            }

        }

        /// <summary>
        /// Extracts the type payload from a status reply, first from the plain type message and
        /// otherwise from the variant combined with a CRC. Returns null when neither message is
        /// present or the combined payload is too short.
        /// </summary>
        static private byte[] GetTYPE_MSG_Data(ZalleLor_Global_DotNet.PraxisUDPMessage patMSG)
        {

            ZalleLor_Global_DotNet.PraxisMessage patMSG_temp; // without crc
            try
            {
                // A lookup that throws is treated the same as a missing message, and the CRC
                // variant is tried next.
                patMSG_temp = patMSG.Messages[ZalleLor_Global_DotNet.PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch (Exception)
            {
                patMSG_temp = null;
            }

            byte[] data = null;
            if (patMSG_temp != null)
            {
                // The plain message is returned as it is, with no offset.
                data = patMSG_temp.Data.Data;
            }
            else
            {
                try
                {
                    // If the CRC variant is missing too, null is returned and the callers apply
                    // their own default.
                    patMSG_temp = patMSG.Messages[ZalleLor_Global_DotNet.PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                }
                catch (Exception)
                {                    
                    return null;
                }
                byte[] data1 = patMSG_temp.Data.Data;
                // The combined-with-CRC variant carries 21 leading bytes before the type payload;
                // they are skipped so both variants yield the same layout. A payload of 35 bytes
                // gives data of 14 bytes, which GetLoaderStatus and GetDeviceStatus then read the
                // same way as the plain message. A shorter payload holds no type data.
                if (data1.Length < 21) { return null; }
                // For a combined payload of 47 bytes, 26 bytes remain after the 21 skipped ones,
                // which matches one of the sizes the status readers accept; exactly 21 bytes give
                // an empty array, which falls into their invalid-size case.
                data = new byte[data1.Length - 21];
                const int off = 21;
                for (int i = 0; i < data.Length; i++) { data[i] = data1[i + off]; }
            }

            return data;
        }

        /// <returns>1 = hardware exist, 0 = no hardware, 2 = resource temprarily not available</returns>
        static internal int XPPinger(string sIPAddress, int iTries)
        {
            // Every ping waits up to 500 ms; the same value also scales the back-off after a
            // "resource not available" answer.
            const int iTimeout = 500;

            int iResult = 0;
            // Returns 1 at the first successful ping; after all attempts fail it returns 0, so
            // callers only ever see 0 or 1.
            for (int i = 0; i < iTries; i++)
            {
                // send ping message to device
                iResult = FormFirmwareTool.MyApp.DoPingFunction(sIPAddress, iTimeout);
                // evaluate result
                if (iResult == 1) // device
                {
                    return 1;
                }
                else if (iResult == 2) // resource not available
                {
                    // The back-off grows with the number of tries: with iTries of 3 each busy
                    // answer adds 1500 ms, so three busy answers add 4.5 s of sleep.
                    Thread.Sleep(iTimeout * iTries);
                }
            }

            // device not found or not working properly
            return 0;
        }
    }
}
