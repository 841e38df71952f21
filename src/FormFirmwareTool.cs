/*
 * Runs the main window, which ties a tree of network devices to the installation, retrieval,
 * export and BIOS panels. The constructor builds the objects the panels share: the address
 * collector, the installation coordinator, the export tree populator and the BIOS director. These
 * share the tree's node collection and the status box. The load handler reads the device catalogue
 * from the program's folder and starts the collector, so catalogue lookups and scans depend on it
 * having run. Choosing a setup folder builds the device tree, starts a ping thread and watches the
 * folder for export files. Long jobs run on background threads and return to the UI thread through
 * BeginInvoke to redraw the selected node's panels. Closing the form stops those threads before
 * the collector is ended.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using log4net.Config;

using FirmwareTool.BIOS;
using FirmwareTool.Device;
using FirmwareTool.Device.Upload_XmlData;
using FirmwareTool.Export;
using FirmwareTool.Installation;

namespace FirmwareTool
{
    /// <summary>
    /// The main window: the device tree, the installation, retrieval, export and BIOS panels, the
    /// status box, the log box and the progress bar. Long jobs run on threads of their own and
    /// report through the status box.
    /// </summary>
    public partial class FormFirmwareTool : Form
    {
        /// <summary>
        /// Static, so every part of the program reaches the same instance through the form type; it
        /// is created again whenever a form is constructed. It holds the setup folder, the device
        /// table collection and the BIOS retrieval flag.
        /// </summary>
        public static GlobalApp MyApp;

        // The device catalogue shipped beside the program.
        private const string deviceCatalogueFile = "DeviceConfiguration.xml";
        /// <summary>
        /// Type name given to _defaultDevice, the fallback device information handed to the
        /// configuration loader and the device inductor.
        /// </summary>
        private const string unknownDevice = "Device Unknown";

        /// <summary>
        /// The one collector for device addresses, shared with the coordinator, the BIOS director,
        /// the inductor, the properties dialog and the jobs. Addresses join it through AddSingleIP;
        /// it starts in the load handler and ends when the form closes.
        /// </summary>
        private EthInfo_Collector _infoCollector;
        /// <summary>
        /// Maps the names the installation panel requests to keys of MyApp.deviceTableCollection;
        /// it stays null until the load handler has read the catalogue.
        /// </summary>
        private Dictionary<string, string> _deviceTableTranslator;
        /// <summary>
        /// IO-module set-ups keyed by name; IOMApplication maps the keys "Standard" and
        /// "Standalone" to short codes.
        /// </summary>
        private Dictionary<string, IOModuleConfigurationInformation> _iomConfigCollection;
        /// <summary>
        /// Fallback device information for devices whose type is not matched; its type name is set
        /// in the constructor.
        /// </summary>
        private DeviceFileInformation _defaultDevice = new DeviceFileInformation(0, "");
        /// <summary>
        /// Set by the first scan and not cleared in this class, so later scan clicks return early
        /// while it is set.
        /// </summary>
        private DeviceDetector _deviceDetector;
        private DeviceInductor _deviceInductor;
        /// <summary>
        /// The checker whose ping thread runs over the tree; StartStatusChecker replaces it and
        /// closing asks it to stop.
        /// </summary>
        private StatusChecker _statusChecker;
        private InstallationCoordinator _installationCoordinator;
        private ExportFileTreePopulator _exportTreePopulator;
        /// <summary>
        /// Created with the form, so AssignBIOSPanelGroups can fill it from the constructor.
        /// </summary>
        private BIOSPanelHandler _biosPanelHandler = new BIOSPanelHandler();

        public FormFirmwareTool()
        {
            // Must come first: the steps below use controls that it creates, such as the log box,
            // the image list and the tree.
            InitializeComponent();

            // MyApp is created before the BIOS director is attached to it and before the load
            // handler fills its device tables.
            MyApp = new GlobalApp();
            MyApp.bResetArpTable = Properties.Settings.Default.ResetARPTable;

            // Everything written to the console shows in the log box.
            Console.SetOut(new TextBoxStreamWriter(textBoxLog));
            // Configures log4net from the application's configuration file.
            XmlConfigurator.Configure();

            // Blank placeholder images: offline, online, offline with warning, online with
            // warning, IO module.
            Color[] imageColors = { Color.Gray, Color.Green, Color.Orange, Color.YellowGreen, Color.SteelBlue };
            // The images are added in the array's order, so index 0 is the gray image and index 4
            // is the steel-blue IO-module image.
            foreach (Color imageColor in imageColors)
            {
                // Each image is a 16 by 16 bitmap with a circle 10 pixels across starting at (3,
                // 3), which leaves a 3-pixel margin on every side (3 + 10 + 3 = 16).
                Bitmap image = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.FillEllipse(new SolidBrush(imageColor), 3, 3, 10, 10);
                }
                imageListDevices.Images.Add(image);
            }

            // The type name is set before the inductor and the loader receive this object.
            _defaultDevice.deviceTypeName = unknownDevice;

            _infoCollector = new EthInfo_Collector();
            // The coordinator is given the tree's node collection, the status box and the progress
            // bar, so installation jobs report straight to those controls.
            _installationCoordinator = new InstallationCoordinator(treeViewDevices.Nodes, _infoCollector, textBoxStatus, progressBarInstall);
            _exportTreePopulator = new ExportFileTreePopulator(treeViewExport);
            // The BIOS director lives on MyApp; the Get BIOS and Set BIOS buttons later reach it
            // through MyApp.SetBIOS.
            MyApp.CreateBiosDirector(treeViewDevices.Nodes, _infoCollector, textBoxStatus);
            // This needs the panel controls that InitializeComponent made.
            AssignBIOSPanelGroups();
        }

        private void FormFirmwareTool_Load(object sender, EventArgs e)
        {
            try
            {
                // A failure here only reaches the console, which the constructor routed to the log
                // box; loading goes on without it.
                FirmwareToolFirewallHandler.SetFirewallPermissions(Application.ExecutablePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Firewall permission could not be set: " + ex.Message);
            }

            // The catalogue is read from the program's own folder, not from the working directory.
            string applicationLocation = MyApp.PathAddBackslash(AppDomain.CurrentDomain.BaseDirectory);
            DeviceConfigurationExtractor deviceConfig = new DeviceConfigurationExtractor(applicationLocation, deviceCatalogueFile);
            // The catalogue must be parsed before any of the getters below are called.
            deviceConfig.PopulateDeviceInformation();
            MyApp.deviceTableCollection = deviceConfig.GetDeviceTableCollection();
            _deviceTableTranslator = deviceConfig.GetDeviceTableTranslator();
            _iomConfigCollection = deviceConfig.GetIOMConfigCollection();

            userControlInstallation.PopulateDeviceComboBox(deviceConfig.GetDeviceFileInfoCollection());
            string[] iomApplications = deviceConfig.GetIOMFileInfo().GetApplicationFiles();
            // When the catalogue yields no IO-module applications, the IO-module combo box is left
            // unfilled.
            if (iomApplications != null)
            {
                userControlInstallation.PopulateIOMAppComboBox(iomApplications);
            }

            // The inductor needs the catalogue tables, so it is built here and not in the
            // constructor; scans rely on it existing.
            _deviceInductor = new DeviceInductor(MyApp.deviceTableCollection, _iomConfigCollection, _defaultDevice, _infoCollector);
            // Collection starts only after the catalogue is loaded.
            _infoCollector.CollectionStart();
        }

        private void FormFirmwareTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The detector and the status checker exist only after a scan or a setup folder, so
            // they may still be null here.
            if (_deviceDetector != null)
            {
                _deviceDetector.RequestStop();
            }
            if (_statusChecker != null)
            {
                _statusChecker.RequestStop();
            }
            // The coordinator and the export populator are always created in the constructor, so
            // they need no null check.
            _installationCoordinator.RequestStop();
            _exportTreePopulator.RequestStop();
            // Watching stops before the collector ends, so no folder events reach the populator
            // while the form closes.
            fileSystemWatcherExport.EnableRaisingEvents = false;
            _infoCollector.CollectionEnd();
        }

        #region Folders

        /// <summary>
        /// Lets the user pick a folder; returns it with a trailing separator, or null on cancel.
        /// </summary>
        private string ChooseFolder()
        {
            // Shared by the three folder buttons; a cancelled dialog leaves every folder as it
            // was.
            if (folderBrowserDialogFolder.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            return MyApp.PathAddBackslash(folderBrowserDialogFolder.SelectedPath);
        }

        private void buttonSetupFolder_Click(object sender, EventArgs e)
        {
            string folder = ChooseFolder();
            if (folder != null)
            {
                SetSetupFolder(folder);
            }
        }

        private void buttonFirmwareFolder_Click(object sender, EventArgs e)
        {
            string folder = ChooseFolder();
            if (folder != null)
            {
                SetFirmwareFolder(folder);
            }
        }

        private void buttonFirmwareFolderStdAlone_Click(object sender, EventArgs e)
        {
            string folder = ChooseFolder();
            if (folder != null)
            {
                SetFirmwareFolderStdAlone(folder);
            }
        }

        /// <summary>
        /// Takes the setup folder, builds the device tree from it and fills the export tree from
        /// its device folders.
        /// </summary>
        public void SetSetupFolder(string setupFolder)
        {
            // The folder is given to the text box, to MyApp and to both panels before any loading,
            // because the loaders and the refresh read it from there.
            textBoxSetupFolder.Text = setupFolder;
            MyApp.strSetupFolder = setupFolder;
            userControlInstallation.SetupFolder = setupFolder;
            userControlRetrieve.SetupFolder = setupFolder;

            // The system tables are loaded before the start-up configuration that builds the
            // device nodes.
            SystemTables_Loader.LoadTables(setupFolder);
            PraxisDeviceNode[] devices = StartUpConfig_Loader.LoadConfiguration(userControlInstallation.FirmwareFolder, setupFolder,
                MyApp.deviceTableCollection, _iomConfigCollection, contextMenuStripDevice, _defaultDevice, this);
            // A null result leaves the current tree and ping thread as they are; the export part
            // below still runs.
            if (devices != null)
            {
                treeViewDevices.Nodes.Clear();
                // This checker is used only for the compatibility check of each loaded device; the
                // ping thread gets its own checker in StartStatusChecker.
                StatusChecker compatibilityChecker = new StatusChecker(treeViewDevices.Nodes);
                foreach (PraxisDeviceNode device in devices)
                {
                    treeViewDevices.Nodes.Add(device);
                    // Each loaded device's address is registered with the collector as it joins
                    // the tree.
                    _infoCollector.AddSingleIP(device.IPAddress);
                    compatibilityChecker.CheckCompatibility(device, setupFolder, MyApp.deviceTableCollection);
                }
                // The forms are refreshed only once the whole tree is built, and pinging starts
                // after that.
                RefreshInstallationForms();
                StartStatusChecker();
            }

            // The export tree is filled and watched even when no devices were loaded.
            _exportTreePopulator.SetupFolder = setupFolder;
            _exportTreePopulator.Populate();
            // The path is set before events are enabled, so the watcher starts on the new folder.
            fileSystemWatcherExport.Path = setupFolder;
            fileSystemWatcherExport.EnableRaisingEvents = true;
        }

        public void SetFirmwareFolder(string firmwareFolder)
        {
            textBoxFirmwareFolder.Text = firmwareFolder;
            userControlInstallation.FirmwareFolder = firmwareFolder;
            // This does nothing to the forms until a setup folder is chosen, since the refresh
            // returns early without one.
            RefreshInstallationForms();
        }

        public void SetFirmwareFolderStdAlone(string firmwareFolderStdAlone)
        {
            textBoxFirmwareFolderStdAlone.Text = firmwareFolderStdAlone;
            userControlInstallation.FirmwareFolderStdAlone = firmwareFolderStdAlone;
            RefreshInstallationForms();
        }

        /// <summary>
        /// Locates each device's files in the firmware and setup folders again.
        /// </summary>
        private void RefreshInstallationForms()
        {
            // The forms' files are located in the setup folder; choosing one refreshes them.
            if (MyApp.strSetupFolder == null)
            {
                return;
            }
            // Only top-level device nodes are refreshed here; the IO-module nodes below them are
            // not visited in this loop.
            foreach (PraxisDeviceNode device in treeViewDevices.Nodes)
            {
                InstallationFormHandler.RefreshForm(device, device.DeviceFileInfo, userControlInstallation.FirmwareFolder,
                    userControlInstallation.SetupFolder, userControlInstallation.FirmwareFolderStdAlone);
            }
            // The panels are redrawn so the selected node shows its refreshed form.
            ShowSelectedNode();
        }

        #endregion

        #region Device tree

        /// <summary>
        /// Starts pinging the devices of the tree, once the tree exists.
        /// </summary>
        private void StartStatusChecker()
        {
            // The previous checker is asked to stop before a new one takes its place over the same
            // nodes.
            if (_statusChecker != null)
            {
                _statusChecker.RequestStop();
            }
            _statusChecker = new StatusChecker(treeViewDevices.Nodes);
            Thread statusThread = new Thread(_statusChecker.StartPingCheck);
            // A background thread does not keep the process alive once the form has closed.
            statusThread.IsBackground = true;
            statusThread.Start();
        }

        private void treeViewDevices_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowSelectedNode();
        }

        /// <summary>
        /// Shows the selected device's or IO module's forms in the panels.
        /// </summary>
        private void ShowSelectedNode()
        {
            // At most one of these casts succeeds; when neither does, or nothing is selected, the
            // panels are left as they were.
            PraxisDeviceNode deviceNode = treeViewDevices.SelectedNode as PraxisDeviceNode;
            PraxisIOMNode iomNode = treeViewDevices.SelectedNode as PraxisIOMNode;
            if (deviceNode != null)
            {
                userControlInstallation.Update(deviceNode, deviceNode.DeviceFileInfo, deviceNode.IOMConfigInfo);
                // The retrieval form is reloaded from the setup folder path followed by "XP", and
                // the node goes in by ref before its panel is updated.
                RetrievalFormHandler.ReloadForm(ref deviceNode, MyApp.strSetupFolder + "XP");
                userControlRetrieve.UpdatePanel(deviceNode);
                _biosPanelHandler.UpdatePanel(deviceNode.biosForm);
            }
            else if (iomNode != null)
            {
                // An IO-module node's parent is its device node, so the installation panel uses
                // the device's file and IO-module information.
                PraxisDeviceNode parentNode = iomNode.Parent as PraxisDeviceNode;
                userControlInstallation.Update(iomNode, parentNode.DeviceFileInfo, parentNode.IOMConfigInfo);
            }
        }

        private void treeViewDevices_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A right click selects the node, so the context menu acts on it.
            if (e.Button == MouseButtons.Right)
            {
                treeViewDevices.SelectedNode = e.Node;
            }
        }

        private void toolStripMenuItemProperties_Click(object sender, EventArgs e)
        {
            // The properties dialog is offered only for device nodes; IO-module nodes are ignored.
            PraxisDeviceNode deviceNode = treeViewDevices.SelectedNode as PraxisDeviceNode;
            if (deviceNode == null)
            {
                return;
            }
            DeviceProperties properties = new DeviceProperties(MyApp.deviceTableCollection, deviceNode, _infoCollector);
            properties.ShowDialog();
        }

        /// <summary>
        /// Maps the chosen device type through the catalogue and gives it to the selected device.
        /// </summary>
        private void userControlInstallation_DeviceChangeRequest(object sender, UserControlInstallation.DeviceChangeEventArgs e)
        {
            PraxisDeviceNode deviceNode = userControlInstallation.CurrentDevice;
            // Nothing changes when no device is current or the requested name is not in the
            // catalogue.
            if (deviceNode == null || !_deviceTableTranslator.ContainsKey(e.DeviceRequest))
            {
                return;
            }
            // The lookup has two steps: the requested name maps to a catalogue key, and that key
            // maps to the device information.
            DeviceFileInformation devInfo = MyApp.deviceTableCollection[_deviceTableTranslator[e.DeviceRequest]];
            IOModuleConfigurationInformation iomConfigInfo = null;
            // The IO-module set-up is attached only if the device names one that the catalogue
            // also holds; otherwise null is passed on.
            if (devInfo.iomoduleConfiguration != null && _iomConfigCollection.ContainsKey(devInfo.iomoduleConfiguration))
            {
                iomConfigInfo = _iomConfigCollection[devInfo.iomoduleConfiguration];
            }
            deviceNode.SetDeviceType(devInfo, iomConfigInfo);
            // The form's files are located in the setup folder; choosing one refreshes them.
            if (MyApp.strSetupFolder != null)
            {
                InstallationFormHandler.RefreshForm(deviceNode, devInfo, userControlInstallation.FirmwareFolder,
                    userControlInstallation.SetupFolder, userControlInstallation.FirmwareFolderStdAlone);
            }
            // The panel is updated with the new information even when no setup folder lets the
            // form be refreshed.
            userControlInstallation.Update(deviceNode, devInfo, iomConfigInfo);
        }

        #endregion

        #region Scan

        private void buttonScan_Click(object sender, EventArgs e)
        {
            if (_deviceDetector != null)
            {
                return;
            }
            // The handler is subscribed before the thread starts, so no detection can be raised
            // without it.
            _deviceDetector = new DeviceDetector();
            _deviceDetector.DevicesDetected += deviceDetector_DevicesDetected;
            Thread scanThread = new Thread(_deviceDetector.StartProbe);
            scanThread.IsBackground = true;
            scanThread.Start();
            textBoxStatus.Text = "Scanning for devices.";
        }

        /// <summary>
        /// Runs on the scan thread: registers the found addresses, waits for their replies and
        /// adds them to the tree typed from those replies.
        /// </summary>
        private void deviceDetector_DevicesDetected(object sender, DevicesDetectedEventArgs e)
        {
            // This runs on the scan thread. The found addresses are registered first, so the
            // collector queries them during the wait below.
            foreach (IPAddress deviceIP in e.DevicesFound)
            {
                _infoCollector.AddSingleIP(deviceIP);
            }
            // The status requests go out once a second.
            Thread.Sleep(1500);
            // The inductor types each new device from the collected replies and returns only the
            // nodes it added.
            LinkedList<PraxisDeviceNode> addedNodes = _deviceInductor.InductNewDevices(e.DevicesFound, contextMenuStripDevice, treeViewDevices, MyApp.strSetupFolder);
            if (addedNodes.Count > 0)
            {
                // Marshalled to the UI thread because starting the checker and refreshing the
                // forms touch the tree and panels.
                BeginInvoke((MethodInvoker)(() =>
                {
                    // Pinging starts here when the tree was built by a scan and no setup folder
                    // had started it.
                    if (_statusChecker == null)
                    {
                        StartStatusChecker();
                    }
                    RefreshInstallationForms();
                }));
            }
        }

        #endregion

        #region System configuration

        private void buttonSaveConfig_Click(object sender, EventArgs e)
        {
            // The configuration file is written into the setup folder, so saving needs one.
            if (MyApp.strSetupFolder == null)
            {
                textBoxStatus.Text = "Choose a setup folder first.";
                return;
            }
            // Only top-level device nodes become entries; their IO modules are nested inside each
            // entry.
            LinkedList<SystemConfigDevice> deviceList = new LinkedList<SystemConfigDevice>();
            foreach (PraxisDeviceNode deviceNode in treeViewDevices.Nodes)
            {
                // The file names the language pack inside the firmware folder, or "none".
                string languagePack = deviceNode.installationForm.lpFileName == null ? "none" : Path.GetFileName(deviceNode.installationForm.lpFileName);
                SystemConfigDevice device = new SystemConfigDevice(deviceNode.DeviceNumber, deviceNode.IPAddress,
                    deviceNode.DeviceFileInfo.idBlockProduct, languagePack, deviceNode.Checked);
                foreach (PraxisIOMNode iomNode in deviceNode.Nodes)
                {
                    // IO-module numbers start at 1, so module 1 goes into slot 0 and module 3 into
                    // slot 2.
                    device._iomConfigCollection[iomNode.DeviceNumber - 1] = new SystemConfigIOM(iomNode.DeviceNumber, iomNode.Checked,
                        IOMApplication(iomNode.installationForm.applicationFileName), iomNode.installationForm.loaderFile, iomNode.installationForm.applicationFile);
                }
                DeviceBIOSForm biosForm = deviceNode.biosForm;
                // NetworkSettings is true only when all three flags are set; the network settings
                // box sets all three together.
                device.BIOSOptions.NetworkSettings = biosForm.EdgePort && biosForm.LongCableSupport && biosForm.VLANMode;
                device.BIOSOptions.LCSSupport = biosForm.LongCableSupportValue;
                device.BIOSOptions.VLANPort = biosForm.VlanPortValue;
                device.BIOSOptions.EdgePort = biosForm.EdgePortValue;
                device.BIOSOptions.DebugMode = biosForm.DebugModeValue;
                device.BIOSOptions.DebugPorts = biosForm.DebugPortsValue;
                deviceList.AddLast(device);
            }
            // The file name is appended directly to the setup folder, which carries a trailing
            // separator when it comes from ChooseFolder.
            string configFile = MyApp.strSetupFolder + "firmwaretool_sysconfig.xml";
            FirmwareTool_SystemConfigWriter.WriteConfigFile(configFile, "System", deviceList);
            textBoxStatus.Text = "Configuration saved to " + configFile + ".";
        }

        /// <summary>
        /// The configuration file names an IO module's application by the IO-module set-up whose
        /// first module runs it, with "STD" for Standard and "SAB" for Standalone (the reader
        /// upper-cases it); "STD" when no set-up starts with that file.
        /// </summary>
        private string IOMApplication(string applicationFileName)
        {
            // Only the first module of each set-up is compared, and the first matching set-up in
            // the dictionary's order wins.
            foreach (KeyValuePair<string, IOModuleConfigurationInformation> iomConfig in _iomConfigCollection)
            {
                if (iomConfig.Value.GetIOMCollection()[0].ApplicationFile == applicationFileName)
                {
                    // For example, a set-up keyed "Standard" gives "STD", one keyed "Standalone"
                    // gives "SAB", and any other key is returned unchanged.
                    return iomConfig.Key == "Standard" ? "STD" : iomConfig.Key == "Standalone" ? "SAB" : iomConfig.Key;
                }
            }
            return "STD";
        }

        private void buttonLoadConfig_Click(object sender, EventArgs e)
        {
            if (openFileDialogConfig.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The assigner changes the types of the devices already in the tree, so the forms are
            // refreshed afterwards to match.
            DeviceConfigFile_Assigner.AssignDevices(treeViewDevices.Nodes, openFileDialogConfig.FileName, MyApp.deviceTableCollection, _iomConfigCollection);
            RefreshInstallationForms();
            textBoxStatus.Text = "Configuration " + openFileDialogConfig.FileName + " loaded.";
        }

        #endregion

        #region Installation

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            userControlInstallation.SelectAllFiles();
        }

        /// <summary>
        /// Lists the checked device nodes.
        /// </summary>
        private LinkedList<PraxisDeviceNode> CheckedDevices()
        {
            // Only top-level device nodes are collected; the checked state of IO-module nodes is
            // not read here.
            LinkedList<PraxisDeviceNode> checkedDevices = new LinkedList<PraxisDeviceNode>();
            foreach (PraxisDeviceNode deviceNode in treeViewDevices.Nodes)
            {
                if (deviceNode.Checked)
                {
                    checkedDevices.AddLast(deviceNode);
                }
            }
            return checkedDevices;
        }

        private void buttonFlagFiles_Click(object sender, EventArgs e)
        {
            // The device list and the folders are read on the UI thread, before the job starts,
            // because the job thread must not touch the controls.
            LinkedList<PraxisDeviceNode> checkedDevices = CheckedDevices();
            string firmwareFolder = userControlInstallation.FirmwareFolder;
            string firmwareFolderStdAlone = userControlInstallation.FirmwareFolderStdAlone;
            RunJob(() =>
            {
                // A new arbiter is made for each run, with the shared collector.
                ParallelArbitrator.FlagFiles(checkedDevices, new InstallationArbiter(_infoCollector), firmwareFolder, firmwareFolderStdAlone);
                // Marshalled back to the UI thread so the selected node shows the flags just set.
                BeginInvoke((MethodInvoker)ShowSelectedNode);
            });
        }

        private void buttonInstall_Click(object sender, EventArgs e)
        {
            // All the panel values are taken here on the UI thread, and the job gets copies of
            // them.
            string firmwareFolder = userControlInstallation.FirmwareFolder;
            string firmwareFolderStdAlone = userControlInstallation.FirmwareFolderStdAlone;
            bool forceLoader = checkBoxForceLoader.Checked;
            bool autoRestart = checkBoxAutoRestart.Checked;
            bool isNonLoopMode = checkBoxNonLoopMode.Checked;
            // The bar is reset before the job starts; the coordinator moves it from then on.
            progressBarInstall.Value = 0;
            RunJob(() =>
            {
                _installationCoordinator.Install(firmwareFolder, forceLoader, autoRestart, firmwareFolderStdAlone, isNonLoopMode);
                BeginInvoke((MethodInvoker)ShowSelectedNode);
            });
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            // This only asks the coordinator to stop; the running job finishes on its own thread.
            _installationCoordinator.RequestStop();
        }

        /// <summary>
        /// Runs a long job on a background thread.
        /// </summary>
        private void RunJob(ThreadStart job)
        {
            // No handle to the thread is kept, so nothing waits for the job. Being a background
            // thread, it ends with the process.
            Thread jobThread = new Thread(job);
            jobThread.IsBackground = true;
            jobThread.Start();
        }

        #endregion

        #region Retrieval

        private void buttonRetrieveSelectAll_Click(object sender, EventArgs e)
        {
            PraxisDeviceNode deviceNode = treeViewDevices.SelectedNode as PraxisDeviceNode;
            if (deviceNode != null)
            {
                // Only a selected device node is affected; its panel is redrawn at once.
                RetrievalFormHandler.SelectAllApplicable(deviceNode);
                userControlRetrieve.UpdatePanel(deviceNode);
            }
        }

        private void buttonRetrieve_Click(object sender, EventArgs e)
        {
            // The retrieval is built on the UI thread from the whole tree and the status box; the
            // job only runs it.
            DeviceFileRetrieval retrieval = new DeviceFileRetrieval(treeViewDevices.Nodes, textBoxStatus);
            RunJob(() =>
            {
                retrieval.RetrieveDeviceFiles(_infoCollector, false, false);
                BeginInvoke((MethodInvoker)ShowSelectedNode);
            });
        }

        #endregion

        #region Export

        private void treeViewExport_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Nodes that are not file nodes set the current node to null.
            userControlExport.CurrentExportNode = e.Node as FileExportNode;
        }

        /// <summary>
        /// A file checked or unchecked in the tree turns its export on or off, as the panel's
        /// check box does.
        /// </summary>
        private void treeViewExport_AfterCheck(object sender, TreeViewEventArgs e)
        {
            FileExportNode fileNode = e.Node as FileExportNode;
            // Unknown is the action of a check changed from code, so checks set by the panel do
            // not loop back into the form.
            if (e.Action == TreeViewAction.Unknown || fileNode == null)
            {
                return;
            }
            // Retain files drive the retain CSV export; every other binary type drives the
            // log-file CSV export.
            if (fileNode.BinaryType == (int)FileExportNode.binaryTypeSignatures.CPL_RETAIN)
            {
                fileNode.FileExportForm.RetainCSVExport = fileNode.Checked;
            }
            else
            {
                fileNode.FileExportForm.LogFileCSVExport = fileNode.Checked;
            }
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // The exporter reads the whole export tree and reports to the status box from its job
            // thread.
            FileExporter exporter = new FileExporter(treeViewExport.Nodes, textBoxStatus);
            RunJob(exporter.ExportFiles);
        }

        private void fileSystemWatcherExport_Created(object sender, FileSystemEventArgs e)
        {
            // Each watcher event is passed to the populator, so the export tree stays in step with
            // the setup folder.
            _exportTreePopulator.AddNewFile(e.FullPath);
        }

        private void fileSystemWatcherExport_Changed(object sender, FileSystemEventArgs e)
        {
            _exportTreePopulator.FileChanged(e.FullPath);
        }

        private void fileSystemWatcherExport_Renamed(object sender, RenamedEventArgs e)
        {
            // The new path is passed first and the old path second.
            _exportTreePopulator.FileRenamed(e.FullPath, e.OldFullPath);
        }

        private void fileSystemWatcherExport_Deleted(object sender, FileSystemEventArgs e)
        {
            _exportTreePopulator.FileRemoved(e.FullPath);
        }

        #endregion

        #region BIOS

        /// <summary>
        /// Hands the BIOS panel's controls to its handler.
        /// </summary>
        private void AssignBIOSPanelGroups()
        {
            // Each pair or group receives its controls, its enclosing panel and, for check boxes,
            // the handlers of this form.
            _biosPanelHandler.NetworkSettingsPair.inputCheckBox = checkBoxNetworkSettings;
            _biosPanelHandler.NetworkSettingsPair.checkBoxEventHandler = checkBoxNetworkSettings_CheckedChanged;
            _biosPanelHandler.NetworkSettingsPair.parentPanel = tabPageBIOS;

            _biosPanelHandler.LCSPair.inputFileControl = comboBoxLCS;
            _biosPanelHandler.LCSPair.parentPanel = panelLCS;

            _biosPanelHandler.VlanPortGroup.parentPanel = panelVlanPorts;
            // The boxes are listed A to D, so a box's index in the array is its bit in PortMask.
            _biosPanelHandler.VlanPortGroup.optionCheckBoxes = new CheckBox[] { checkBoxVlanPortA, checkBoxVlanPortB, checkBoxVlanPortC, checkBoxVlanPortD };
            _biosPanelHandler.VlanPortGroup.optionEventHandlers = new EventHandler[] { checkBoxVlanPort_CheckedChanged, checkBoxVlanPort_CheckedChanged, checkBoxVlanPort_CheckedChanged, checkBoxVlanPort_CheckedChanged };

            _biosPanelHandler.EdgePortGroup.parentPanel = panelEdgePorts;
            _biosPanelHandler.EdgePortGroup.optionCheckBoxes = new CheckBox[] { checkBoxEdgePortA, checkBoxEdgePortB, checkBoxEdgePortC, checkBoxEdgePortD };
            _biosPanelHandler.EdgePortGroup.optionEventHandlers = new EventHandler[] { checkBoxEdgePort_CheckedChanged, checkBoxEdgePort_CheckedChanged, checkBoxEdgePort_CheckedChanged, checkBoxEdgePort_CheckedChanged };

            _biosPanelHandler.DebugModePair.inputFileControl = comboBoxDebugMode;
            _biosPanelHandler.DebugModePair.parentPanel = panelDebugMode;

            _biosPanelHandler.DebugPortsGroup.parentPanel = panelDebugPorts;
            _biosPanelHandler.DebugPortsGroup.optionCheckBoxes = new CheckBox[] { checkBoxDebugPortA, checkBoxDebugPortB, checkBoxDebugPortC, checkBoxDebugPortD };
            _biosPanelHandler.DebugPortsGroup.optionEventHandlers = new EventHandler[] { checkBoxDebugPort_CheckedChanged, checkBoxDebugPort_CheckedChanged, checkBoxDebugPort_CheckedChanged, checkBoxDebugPort_CheckedChanged };

            _biosPanelHandler.ProtectCopyCheckPair.inputFileControl = comboBoxProtectCopy;
            _biosPanelHandler.ProtectCopyCheckPair.parentPanel = panelProtectCopy;
        }

        /// <summary>
        /// The BIOS form of the selected device, or null.
        /// </summary>
        private DeviceBIOSForm SelectedBIOSForm()
        {
            PraxisDeviceNode deviceNode = treeViewDevices.SelectedNode as PraxisDeviceNode;
            // BIOS edits apply only to a selected device node; with an IO module or nothing
            // selected, the handlers below do nothing.
            return deviceNode == null ? null : deviceNode.biosForm;
        }

        /// <summary>
        /// The bit mask of a row of port check boxes, bit i for box i.
        /// </summary>
        private static byte PortMask(CheckBox[] portCheckBoxes)
        {
            // For example, with boxes A and C checked, bits 0 and 2 are set and the mask is 5;
            // four boxes give a range of 0 to 15.
            byte mask = 0;
            for (int i = 0; i < portCheckBoxes.Length; i++)
            {
                if (portCheckBoxes[i].Checked)
                {
                    mask |= (byte)(1 << i);
                }
            }
            return mask;
        }

        private void checkBoxNetworkSettings_CheckedChanged(object sender, EventArgs e)
        {
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm == null)
            {
                return;
            }
            // One box switches all three flags together, which is why saving treats
            // NetworkSettings as their logical AND.
            biosForm.LongCableSupport = checkBoxNetworkSettings.Checked;
            biosForm.VLANMode = checkBoxNetworkSettings.Checked;
            biosForm.EdgePort = checkBoxNetworkSettings.Checked;
            _biosPanelHandler.UpdatePanel(biosForm);
        }

        private void comboBoxLCS_SelectedIndexChanged(object sender, EventArgs e)
        {
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm != null)
            {
                // Only index 1 turns long cable support on; any other index, including -1 for no
                // selection, turns it off.
                biosForm.LongCableSupportValue = comboBoxLCS.SelectedIndex == 1;
            }
        }

        /// <summary>
        /// The VLAN port boxes show which ports form the second VLAN; their mask gives the mode.
        /// </summary>
        private void checkBoxVlanPort_CheckedChanged(object sender, EventArgs e)
        {
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm == null)
            {
                return;
            }
            // The masks are: 0 when no box is checked, 12 for C and D (bits 2 and 3), 8 for D
            // alone and 4 for C alone. Any other mask leaves VlanPortValue as it was.
            switch (PortMask(_biosPanelHandler.VlanPortGroup.optionCheckBoxes))
            {
                case 0:
                    biosForm.VlanPortValue = (byte)BIOSPanelHandler.BIOSVlanMode.VLAN_ABCD;
                    break;
                case 12:
                    biosForm.VlanPortValue = (byte)BIOSPanelHandler.BIOSVlanMode.VLAN_AB_CD;
                    break;
                case 8:
                    biosForm.VlanPortValue = (byte)BIOSPanelHandler.BIOSVlanMode.VLAN_ABC_D;
                    break;
                case 4:
                    biosForm.VlanPortValue = (byte)BIOSPanelHandler.BIOSVlanMode.VLAN_ABD_C;
                    break;
            }
            // The panel is redrawn from the form whether or not the value changed.
            _biosPanelHandler.UpdatePanel(biosForm);
        }

        private void checkBoxEdgePort_CheckedChanged(object sender, EventArgs e)
        {
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm != null)
            {
                // The edge ports are stored as the raw mask of the four boxes.
                biosForm.EdgePortValue = PortMask(_biosPanelHandler.EdgePortGroup.optionCheckBoxes);
            }
        }

        private void comboBoxDebugMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm != null)
            {
                // The selected index of the combo box is stored as the debug mode.
                biosForm.DebugModeValue = (byte)comboBoxDebugMode.SelectedIndex;
            }
        }

        private void checkBoxDebugPort_CheckedChanged(object sender, EventArgs e)
        {
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm != null)
            {
                biosForm.DebugPortsValue = PortMask(_biosPanelHandler.DebugPortsGroup.optionCheckBoxes);
            }
        }

        private void comboBoxProtectCopy_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only a choice other than the form's value is to be written: the panel showing the
            // form selects its value too.
            DeviceBIOSForm biosForm = SelectedBIOSForm();
            if (biosForm != null && biosForm.ProtectCopyCheckValue != (byte)comboBoxProtectCopy.SelectedIndex)
            {
                biosForm.ProtectCopyCheckValue = (byte)comboBoxProtectCopy.SelectedIndex;
                // The flag is set only together with a value that differs from the form's.
                biosForm.ProtectCopyCheck = true;
            }
        }

        private void buttonGetBIOS_Click(object sender, EventArgs e)
        {
            // The setup folder is read on the UI thread before the job starts.
            string setupFolder = MyApp.strSetupFolder;
            RunJob(() =>
            {
                // The flag is 1 only for the length of this call, which makes SetBIOS retrieve; it
                // is put back to 0 afterwards.
                MyApp.iRetrieveBIOS = 1;
                MyApp.SetBIOS(setupFolder, false, false);
                MyApp.iRetrieveBIOS = 0;
                BeginInvoke((MethodInvoker)ShowSelectedNode);
            });
        }

        private void buttonSetBIOS_Click(object sender, EventArgs e)
        {
            string setupFolder = MyApp.strSetupFolder;
            RunJob(() =>
            {
                // The flag is cleared before the call, so this call writes settings; it also
                // passes true where Get BIOS passes false.
                MyApp.iRetrieveBIOS = 0;
                MyApp.SetBIOS(setupFolder, false, true);
                BeginInvoke((MethodInvoker)ShowSelectedNode);
            });
        }

        /// <summary>
        /// A successful login shows the debug options of the BIOS panel.
        /// </summary>
        private void buttonBIOSLogin_Click(object sender, EventArgs e)
        {
            BIOSLogin login = new BIOSLogin();
            // The dialog is modal and owned by this form, so the result is read only after it
            // closes.
            login.ShowDialog(this);
            if (login.LoginOK)
            {
                panelDebugMode.Visible = true;
                panelDebugPorts.Visible = true;
                // The option is set on every device's form, not only the selected one, so the
                // debug options stay shown when the selection changes.
                foreach (PraxisDeviceNode deviceNode in treeViewDevices.Nodes)
                {
                    deviceNode.biosForm.ShowDebugOptions = true;
                }
            }
        }

        #endregion
    }
}
