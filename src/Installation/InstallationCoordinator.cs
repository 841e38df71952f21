/*
 * Runs one firmware installation pass over a tree of device nodes and reports the outcome in a
 * status text box. Install resets node colors and result forms, counts flagged devices, files and
 * IO module sets, and sizes the progress bar. It then installs device files, checks that the
 * devices restarted into their application, and installs IO modules, choosing the final status
 * text and color from the failure lists. Device files go in three passes, each failed pass retried
 * once. _continueThread is checked between steps so RequestStop can end the run. Progress comes
 * from callbacks on checked nodes that decrement InstallFileNumber.
 */
using FirmwareTool.Device;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// Holds one installer for devices and one for IO modules, reused across runs, plus references
    /// to the tree, the status box and the progress bar it updates.
    /// </summary>
    class InstallationCoordinator
    {
        /// <summary>
        /// Set true at the start of each Install and cleared by RequestStop, which may run on
        /// another thread; volatile makes the installing thread see the cleared value at its next
        /// check.
        /// </summary>
        private volatile bool _continueThread;
        /// <summary>
        /// RequestStop forwards to this instance, so it must be the same object Install uses.
        /// </summary>
        ParallelDeviceInstaller _currentDeviceInstaller = new ParallelDeviceInstaller();
        ParallelIOMInstaller _currentIOMInstaller = new ParallelIOMInstaller();
        EthInfo_Collector _infoCollector;
        TreeNodeCollection _deviceCollection;
        ProgressBar _progressBar;
        private static Color defaultColor = Color.Black;
        private static Color successfulUploadColor = Color.Green;
        private static Color failedUploadColor = Color.Red;
        private static Color timeoutUploadColor = Color.Orange;
        private string _firmwareFolder;
        private string _firmwareFolderStdAlone;
        private TextBox _textBoxStatus;

        /// <summary>
        /// Remaining file count; Install assigns this field directly so the initial value does not
        /// step the bar.
        /// </summary>
        private int installFileNumber;

        public int InstallFileNumber
        {
            get => installFileNumber;
            // Steps the bar once per change, whether up or down, and does nothing when the value
            // is unchanged; the per-file callbacks set here by NumberOfFilesToInstall call it with
            // a decrement.
            set
            {
                if (installFileNumber == value) return;
                installFileNumber = value;
                // BeginInvoke queues PerformStep on the bar's UI thread without waiting, so a
                // worker thread is not blocked by the UI.
                if (_progressBar.InvokeRequired) _progressBar.BeginInvoke((MethodInvoker)(() => _progressBar.PerformStep()));
                else _progressBar.PerformStep();
            }
        }


        public InstallationCoordinator(TreeNodeCollection deviceCollection, EthInfo_Collector infoCollector, TextBox textBoxStatus, ProgressBar progressBar)
        {
            _deviceCollection = deviceCollection;
            _textBoxStatus = textBoxStatus;
            _infoCollector = infoCollector;
            _progressBar = progressBar;

            // Both installers write their progress messages to the same status box as this class.
            _currentDeviceInstaller.SetTextBoxLocalRef(textBoxStatus);
            _currentIOMInstaller.SetTextBoxLocalRef(textBoxStatus);
        }

        /// <summary>
        /// Sequence is reset, count, size the bar, install devices, check restart into application,
        /// install IO modules, then report; any exception skips the remaining steps and lands in
        /// the catch.
        /// </summary>
        public void Install(string firmwareFolder, bool forceLoader, bool autoRestart, string firmwareFolderStdAlone, bool isNonLoopMode)
        {
            LinkedList<PraxisDeviceNode> nonStartableDevices = new LinkedList<PraxisDeviceNode>();

            try
            {
                this._continueThread = true;
                this._firmwareFolder = firmwareFolder;
                this._firmwareFolderStdAlone = firmwareFolderStdAlone;
                // Set Installation Status as Starting
                InvokeChangeControlText(_textBoxStatus, "Installation in progress.");

                // Runs before counting so colors and result forms from a previous run do not carry
                // over.
                ResetCollectionStatus(_deviceCollection);

                int numberOfDevicesToInstall = NumberOfDevicesToInstall(_deviceCollection);
                // NumberOfFilesToInstall also attaches the decrement callbacks, so it must run
                // before any installer starts.
                installFileNumber = NumberOfFilesToInstall(_deviceCollection);
                int numberOfIOMSets = NumberofIOMSets(_deviceCollection);
                // With nothing flagged the box is returned to the neutral control color and the
                // installers are never called.
                if (numberOfDevicesToInstall == 0 && numberOfIOMSets == 0)
                {
                    StatusBoxColorChange(SystemColors.Control);
                    InvokeChangeControlText(_textBoxStatus, "No device or IOModules flagged for installation");
                    return;
                }

                if (_progressBar.InvokeRequired)
                    _progressBar.BeginInvoke((MethodInvoker)(() =>
                    {
                        _progressBar.Maximum = 100;
                        // Step is integer-divided from a fixed maximum of 100. For example, 8
                        // files give a Step of 12, and 8 completions fill 96 of 100. The bar
                        // therefore ends close to full rather than exactly at the end. No file
                        // (only IO modules without files) counts as one.
                        _progressBar.Step = 100 / Math.Max(1, InstallFileNumber);
                    }));
                else
                {
                    _progressBar.Maximum = 100;
                    _progressBar.Step = 100 / Math.Max(1, InstallFileNumber);
                }

                nonStartableDevices = HandleDeviceInstallation(forceLoader, autoRestart, isNonLoopMode);
                // All nodes with files or checked IO modules are checked, not only those whose
                // file install succeeded; the result lists devices treated as unavailable for the
                // IO module step.
                LinkedList<PraxisDeviceNode> streamCheckList = HandleCheckDeviceInApp(forceLoader, autoRestart, isNonLoopMode);
                LinkedList<PraxisDeviceNode> nonStartableIOMModules = HandleIOMInstallation(streamCheckList);

                // Success needs no failures and no stop; if FormFirmwareTool.MyApp.iDoErrorColor
                // is nonzero, neither color nor text is changed here and the box keeps
                // "Installation in progress.".
                if (nonStartableDevices.Count == 0 && nonStartableIOMModules.Count == 0 && _continueThread)
                {
                    if (FormFirmwareTool.MyApp.iDoErrorColor == 0)
                    {
                        StatusBoxColorChange(successfulUploadColor);
                        InvokeChangeControlText(_textBoxStatus, "Installation successful.");
                    }
                }
                else if (nonStartableDevices.Count == numberOfDevicesToInstall && nonStartableIOMModules.Count == numberOfIOMSets)
                {
                    StatusBoxColorChange(failedUploadColor);
                    InvokeChangeControlText(_textBoxStatus, "Full installation failure.");
                }
                else
                {
                    StatusBoxColorChange(timeoutUploadColor);
                    InvokeChangeControlText(_textBoxStatus, "Partial installation success.");
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run, shown as a failure in the status box.
                Console.WriteLine(ex.Message);
                StatusBoxColorChange(failedUploadColor);
                InvokeChangeControlText(_textBoxStatus, "Installation failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Clearing the flag stops later passes from starting; ending a pass already running is
        /// left to each installer's own RequestStop.
        /// </summary>
        public void RequestStop()
        {
            _continueThread = false;
            if (_currentDeviceInstaller != null)
            {
                _currentDeviceInstaller.RequestStop();
            }

            if (_currentIOMInstaller != null)
            {
                _currentIOMInstaller.RequestStop();
            }
        }

        /// <summary>
        /// Installs list1, list2 and list3 in that order, then gives each list's failures one more
        /// InstallNew call, and returns the failures left after that retry, concatenated in list
        /// order.
        /// </summary>
        private LinkedList<PraxisDeviceNode> HandleDeviceInstallation(bool forceLoader, bool autoRestart, bool isNonLoopMode)
        {
            
            LinkedList <PraxisDeviceNode> remainingDevices = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> list1 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> list2 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> list3 = new LinkedList<PraxisDeviceNode>();

            LinkedList<PraxisDeviceNode> nonStartableDevices1 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> nonStartableDevices2 = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> nonStartableDevices3 = new LinkedList<PraxisDeviceNode>();

            BuildDeviceInstallationLists(list1, list2, list3);

            ParallelDeviceInstaller currentDeviceInstaller = _currentDeviceInstaller;

            if (_continueThread)
            {
                nonStartableDevices1 = currentDeviceInstaller.InstallNew(list1, _infoCollector, InstallModes.New_Attempt, _progressBar, forceLoader, autoRestart, isNonLoopMode);
            }

            if (_continueThread)
            {
                nonStartableDevices2 = currentDeviceInstaller.InstallNew(list2, _infoCollector, InstallModes.New_Attempt, _progressBar, forceLoader, autoRestart, isNonLoopMode);
            }
         
            if (_continueThread)
            {
                nonStartableDevices3 = currentDeviceInstaller.InstallNew(list3, _infoCollector, InstallModes.New_Attempt, _progressBar, forceLoader, autoRestart, isNonLoopMode);
            }

            foreach (PraxisDeviceNode item in nonStartableDevices1)
            {
                remainingDevices.AddLast(item);
            }
            foreach (PraxisDeviceNode item in nonStartableDevices2)
            {
                remainingDevices.AddLast(item);
            }
            foreach (PraxisDeviceNode item in nonStartableDevices3)
            {
                remainingDevices.AddLast(item);
            }

            // Builds a comma-separated device list only for the console log, e.g. devices 3 and 5
            // give "3, 5".
            string retries = "";
            foreach (PraxisDeviceNode item in remainingDevices)
            {
                if (string.IsNullOrEmpty(retries))
                {
                    retries = $"{item.DeviceNumber}";
                }
                else
                {
                    retries = $"{retries}, {item.DeviceNumber}";
                }
            }

            // Each retry replaces that list's failures with the retry's failures; if a stop skips
            // a retry, the failures from the first pass are kept for that list.
            if (_continueThread)
            {
                if (remainingDevices.Count > 0)
                {
                    Console.WriteLine("Retry devices: {0}", retries);
                }
                nonStartableDevices1 = currentDeviceInstaller.InstallNew(nonStartableDevices1, _infoCollector, InstallModes.New_Attempt, _progressBar, forceLoader, autoRestart, isNonLoopMode);
            }
            
            if (_continueThread)
            {
                nonStartableDevices2 = currentDeviceInstaller.InstallNew(nonStartableDevices2, _infoCollector, InstallModes.New_Attempt, _progressBar, forceLoader, autoRestart, isNonLoopMode);
            }

            if (_continueThread)
            {
                nonStartableDevices3 = currentDeviceInstaller.InstallNew(nonStartableDevices3, _infoCollector, InstallModes.New_Attempt, _progressBar, forceLoader, autoRestart, isNonLoopMode);
            }

            // Rebuilt from the retry results so the returned list reflects the final state, not
            // the first pass.
            remainingDevices.Clear();

            foreach (PraxisDeviceNode item in nonStartableDevices1)
            {
                remainingDevices.AddLast(item);
            }
            foreach (PraxisDeviceNode item in nonStartableDevices2)
            {
                remainingDevices.AddLast(item);
            }
            foreach (PraxisDeviceNode item in nonStartableDevices3)
            {
                remainingDevices.AddLast(item);
            }

            return remainingDevices;
        }

        /// <summary>
        /// Not guarded by _continueThread, so the restart check still runs after a stop.
        /// </summary>
        private LinkedList<PraxisDeviceNode> HandleCheckDeviceInApp (bool forceLoader, bool autoRestart, bool isNonLoopMode)
        {
            LinkedList<PraxisDeviceNode> re_list = new LinkedList<PraxisDeviceNode>();

            foreach (PraxisDeviceNode item in _deviceCollection)
            {
                if (FlaggedForInstall(item) || IOModulesToUpload(item))
                {
                    re_list.AddLast(item);
                }
            }

            return _currentDeviceInstaller.CheckRestartToApplication (re_list, _infoCollector);
        }

        /// <summary>
        /// Installs IO modules on every device with a checked child, except devices listed as
        /// unavailable; those are skipped and reported as failed along with the sets that still
        /// fail after one retry.
        /// </summary>
        private LinkedList<PraxisDeviceNode> HandleIOMInstallation(LinkedList<PraxisDeviceNode> failedDeviceInstallations)
        {
            LinkedList<PraxisDeviceNode> iomInstallationList = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> skippedIOMList = new LinkedList<PraxisDeviceNode>();
            LinkedList<PraxisDeviceNode> NonStartableIOMModules = new LinkedList<PraxisDeviceNode>();

            BuildIOMInstallationList(iomInstallationList);

            // On a stop every IO module set is returned as failed, which Install counts against
            // numberOfIOMSets.
            if (!_continueThread)
            {
                return iomInstallationList;
            }

            // Contains and Remove on a LinkedList match by Equals, so the same node objects from
            // the tree are compared.
            foreach (PraxisDeviceNode item in failedDeviceInstallations)
            {
                if (iomInstallationList.Contains(item))
                {
                    Console.WriteLine ($"Device {item.DeviceNumber}: not available, skip IOModule installation");
                    iomInstallationList.Remove(item);
                    skippedIOMList.AddLast(item);
                }
            }

            NonStartableIOMModules = _currentIOMInstaller.InstallNew(iomInstallationList, _infoCollector, _firmwareFolder);

            // After a stop the retry is skipped, but skipped devices are still merged so they are
            // counted as failures.
            if (!_continueThread)
            {
                foreach (PraxisDeviceNode item in skippedIOMList)
                {
                    if (!NonStartableIOMModules.Contains(item))
                    {
                        NonStartableIOMModules.AddLast(item);
                    }
                }
                return NonStartableIOMModules;
            }

            // The retry only covers sets that failed the first attempt.
            NonStartableIOMModules = _currentIOMInstaller.InstallNew(NonStartableIOMModules, _infoCollector, _firmwareFolder);

            if (NonStartableIOMModules.Count != 0)
            {
                Console.WriteLine ("2nd retry of IOModule installation failed. Failed devices are in possible need of further operator diagnoses.");
            }

            // Added only if absent, so no device is counted twice in the failure total.
            foreach (PraxisDeviceNode item in skippedIOMList)
            {
                if (!NonStartableIOMModules.Contains(item))
                {
                    NonStartableIOMModules.AddLast(item);
                }
            }

            return NonStartableIOMModules;
        }

        /// <summary>
        /// Splits flagged devices by tree position into list1 (even) and list2 (odd), then moves
        /// the node at index 0 into list3 so it is installed in its own final pass. AddFirst
        /// reverses the order: flagged devices at 0 to 4 give list1 = 4, 2, list2 = 3, 1, list3 =
        /// 0.
        /// </summary>
        private void BuildDeviceInstallationLists(LinkedList<PraxisDeviceNode> list1, LinkedList<PraxisDeviceNode> list2, LinkedList<PraxisDeviceNode> list3)
        {
            for (int positionIndex = 0; positionIndex < _deviceCollection.Count; positionIndex++)
            {
                //Exclude gateway to prevent failure of the last gateway in case of unsuccesful upload.
                PraxisDeviceNode nodeToAdd = _deviceCollection[positionIndex] as PraxisDeviceNode;
                if (FlaggedForInstall(nodeToAdd))
                {
                    // positionIndex is never negative, so the remainder is only 0 or 1 and no
                    // default case is needed.
                    switch (positionIndex % 2)
                    {
                        case 0:
                            list1.AddFirst(nodeToAdd);
                            break;
                        case 1:
                            list2.AddFirst(nodeToAdd);
                            break;
                    }
                }
            }

            PraxisDeviceNode gateway = _deviceCollection[0] as PraxisDeviceNode;
            if (FlaggedForInstall(gateway))
            {
                // When index 0 is flagged it was the first node added to list1, and AddFirst keeps
                // it at the tail, so this match holds whenever the outer check passes.
                if (list1.Last.Value.Equals(gateway))
                {
                    list1.RemoveLast();
                    list3.AddLast(gateway);
                }
            }
        }

        private void BuildIOMInstallationList(LinkedList<PraxisDeviceNode> iomInstallList)
        {
            foreach (var item in _deviceCollection)
            {
                PraxisDeviceNode nodeToInstallIOMs = item as PraxisDeviceNode;
                if (IOModulesToUpload(nodeToInstallIOMs))
                {
                    iomInstallList.AddLast(nodeToInstallIOMs);
                }
            }
        }

        /// <summary>
        /// A device counts only when it is checked and at least one of its nine file flags is set;
        /// a checked device with no file flags is skipped.
        /// </summary>
        private bool FlaggedForInstall(PraxisDeviceNode nodeToCheck)
        {
            if (!nodeToCheck.Checked)
            {
                return false;
            }

            if (nodeToCheck.installationForm.loaderFile ||
                nodeToCheck.installationForm.applicationFile ||
                nodeToCheck.installationForm.setupFile ||
                nodeToCheck.installationForm.retainFile ||
                nodeToCheck.installationForm.factoryDefaultFile ||
                nodeToCheck.installationForm.p1131rFile ||
                nodeToCheck.installationForm.p1131gFile ||
                nodeToCheck.installationForm.lpFile  ||
                nodeToCheck.installationForm.afasFile)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True as soon as any direct child is checked; only the first level of children is
        /// examined.
        /// </summary>
        private bool IOModulesToUpload(PraxisDeviceNode nodeToHandle)
        {
            if (nodeToHandle.Nodes.Count <= 0)
            {
                return false;
            }

            for (int i = 0; i < nodeToHandle.Nodes.Count; i++)
            {
                if (nodeToHandle.Nodes[i].Checked)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each top-level node must be a PraxisDeviceNode and each child a PraxisIOMNode; otherwise
        /// the as cast yields null, the next access throws, and Install reports the run as failed.
        /// </summary>
        private void ResetCollectionStatus(TreeNodeCollection collectionToReset)
        {
            foreach (var item in collectionToReset)
            {
                PraxisDeviceNode nodeToReset = item as PraxisDeviceNode;
                nodeToReset.ForeColor = defaultColor;
                nodeToReset.uploadResultForm.ResetForm();
                if (nodeToReset.Nodes.Count <= 0)
                {
                    continue;
                }
                foreach (TreeNode childToReset in nodeToReset.Nodes)
                {
                    PraxisIOMNode castedChild = childToReset as PraxisIOMNode;
                    childToReset.ForeColor = defaultColor;
                    castedChild.uploadResultForm.ResetForm();
                }
            }
        }

        /// <summary>
        /// Sums one per set file flag on each checked device plus, for each checked IO module
        /// child, its loader and application flags from iomSetupFiles at the same index. A checked
        /// device with loader and application set and one checked child with only loader gives 3.
        /// </summary>
        private int NumberOfFilesToInstall(TreeNodeCollection collectionToInstall)
        {
            int numberOfFilesToInstall = 0;
            for (int positionIndex = 0; positionIndex < collectionToInstall.Count; positionIndex++)
            {
                PraxisDeviceNode nodeToCheck = collectionToInstall[positionIndex] as PraxisDeviceNode;
                if (nodeToCheck.Checked)
                {
                    // Assigned, not added, so repeated runs replace the callback rather than
                    // stacking several decrements per file.
                    nodeToCheck.FileInstallFinished = () => { InstallFileNumber--; };
                    numberOfFilesToInstall += ((nodeToCheck.installationForm.loaderFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.applicationFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.setupFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.retainFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.factoryDefaultFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.p1131rFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.p1131gFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.lpFile ? 1 : 0) +
                                               (nodeToCheck.installationForm.afasFile ? 1 : 0));
                }
                // IO module children are counted even when their parent device is unchecked.
                if (nodeToCheck.Nodes.Count == 0)
                {
                    continue;
                }
                for (int iomIndex = 0; iomIndex < nodeToCheck.Nodes.Count; iomIndex++)
                {
                    if (nodeToCheck.Nodes[iomIndex].Checked)
                    {
                        (nodeToCheck.Nodes[iomIndex] as PraxisIOMNode).FileInstallFinished = () => { InstallFileNumber--; };
                        // iomSetupFiles must have an entry for every child index, because the
                        // child's position selects its setup entry.
                        numberOfFilesToInstall += ((nodeToCheck.installationForm.iomSetupFiles[iomIndex].loaderFile ? 1 : 0) +
                                                   (nodeToCheck.installationForm.iomSetupFiles[iomIndex].applicationFile ? 1 : 0));
                    }
                }
            }
            return numberOfFilesToInstall;
        }

        /// <summary>
        /// Uses the same rule as BuildDeviceInstallationLists, so it matches the number of devices
        /// placed in the three lists.
        /// </summary>
        private int NumberOfDevicesToInstall(TreeNodeCollection collectionToInstall)
        {
            int numberOfDevicesToInstall = 0;
            for (int positionIndex = 0; positionIndex < collectionToInstall.Count; positionIndex++)
            {
                PraxisDeviceNode nodeToCheck = collectionToInstall[positionIndex] as PraxisDeviceNode;
                numberOfDevicesToInstall += (FlaggedForInstall(nodeToCheck) ? 1 : 0);
            }

            return numberOfDevicesToInstall;
        }

        /// <summary>
        /// Counts devices, not modules: a device with three checked IO modules adds 1, matching one
        /// entry per device in the IO module failure list.
        /// </summary>
        private int NumberofIOMSets(TreeNodeCollection collectionToInstall)
        {
            int numberOfIOMSets = 0;
            for (int positionIndex = 0; positionIndex < collectionToInstall.Count; positionIndex++)
            {
                PraxisDeviceNode nodeToCheck = collectionToInstall[positionIndex] as PraxisDeviceNode;
                numberOfIOMSets += (IOModulesToUpload(nodeToCheck) ? 1 : 0);
            }

            return numberOfIOMSets;
        }

        #region Async textBoxStatus change
        #region Controle text/color change
        /// <summary>
        /// Runs on the UI thread, queued there by StatusBoxColorChange.
        /// </summary>
        internal void textBoxColorChange(Color color)
        {
            _textBoxStatus.BackColor = color;
        }

        internal delegate void UpdateLogColor(Color color);

        internal void ChangeControlText(Control control, string text)
        {
            control.Text = text;
        }

        internal delegate void ChangeControlTextDel(Control control, string text);
        #endregion
        /// <summary>
        /// Always posts through BeginInvoke, even on the UI thread, so the color changes after the
        /// current message finishes; the text box must already have a window handle.
        /// </summary>
        internal void StatusBoxColorChange(Color color)
        {
            _textBoxStatus.BeginInvoke(new UpdateLogColor(textBoxColorChange), color);
        }

        /// <summary>
        /// A null control is ignored; off the UI thread the change is queued, otherwise the text is
        /// set at once.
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
            }
            else
            {
                control.Text = text;
            }
        }
        #endregion

    }
}
