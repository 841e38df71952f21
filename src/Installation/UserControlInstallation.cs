/*
 * A WinForms user control that lets the user choose which firmware files to install on a device
 * node and on that device's IO module child nodes. Callers fill the combo boxes, set the folder
 * properties, then call one of the Update overloads to point the control at a device or at an IO
 * module. The CurrentDevice and CurrentIOM setters keep those two nodes in step. Each check box
 * and combo box handler writes the user's choice straight into the installationForm of the current
 * node, so these handlers expect an Update call to have set that node first. Control pairs go to
 * an InstallationPanelHandler in the constructor, which refreshes them on each Update, and a new
 * device type chosen by the user is passed outward through the DeviceChangeRequest event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// The control holds no installation choices of its own; every choice is stored on the
    /// PraxisDeviceNode or PraxisIOMNode it is currently showing.
    /// </summary>
    public class UserControlInstallation : UserControl
    {
        #region Fields/Properties

        // Node being handled.
        private InstallationPanelHandler _panelHandler;
        /// <summary>
        /// Device whose files are being chosen; the device-level handlers write into its
        /// installationForm.
        /// </summary>
        private PraxisDeviceNode _currentDevice;
        /// <summary>
        /// IO module node shown in the individual IOModule group; the two property setters keep it
        /// a child of _currentDevice.
        /// </summary>
        private PraxisIOMNode _currentIOM;
        /// <summary>
        /// Build information for the current node; IsStandAlonePanel reads its EthID_HW, and it is
        /// passed to the panel handler on each refresh.
        /// </summary>
        private DeviceFileInformation _currentDevInfo;
        /// <summary>
        /// Set by both Update overloads alongside the device information.
        /// </summary>
        private IOModuleConfigurationInformation _currentDefaultIOMConfig;

        // Folder that the firmware is stored in.
        private string _firmwareFolder;
        /// <summary>
        /// Prefix used instead of _firmwareFolder for application and language pack names when
        /// IsStandAlonePanel is true.
        /// </summary>
        private string _firmwareFolderStdAlone;
        private string _setupFolder;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelFileForms;
        private System.Windows.Forms.GroupBox groupBoxInstallationFiles;
        private System.Windows.Forms.TextBox textBoxAFAS;
        private System.Windows.Forms.TextBox textBoxRetain;
        private System.Windows.Forms.TextBox textBoxP1131R;
        private System.Windows.Forms.TextBox textBoxP1131G;
        private System.Windows.Forms.TextBox textBoxSetup;
        private System.Windows.Forms.TextBox textBoxLoader;
        private System.Windows.Forms.GroupBox groupBoxIOMForm;
        private System.Windows.Forms.Button buttonIOMDefSetup;
        private System.Windows.Forms.GroupBox groupBoxIOMIndividualForm;
        private System.Windows.Forms.CheckBox checkBoxIOMApplication;
        private System.Windows.Forms.CheckBox checkBoxIOMLoader;
        private System.Windows.Forms.TextBox textBoxIOMLoader;
        private System.Windows.Forms.CheckBox checkBoxIndividualIOM;
        private System.Windows.Forms.ComboBox comboBoxIOMApp;
        private System.Windows.Forms.ComboBox comboBoxIOMRangeMax;
        private System.Windows.Forms.Label labelIOMRangeMax;
        private System.Windows.Forms.ComboBox comboBoxIOMRangeMin;
        private System.Windows.Forms.Label labelIOMRangeMin;
        private System.Windows.Forms.CheckBox checkBoxAFASCFG;
        private System.Windows.Forms.CheckBox checkBoxLanguagePack;
        private System.Windows.Forms.CheckBox checkBoxP1131G;
        private System.Windows.Forms.CheckBox checkBoxP1131R;
        private System.Windows.Forms.CheckBox checkBoxRetain;
        private System.Windows.Forms.CheckBox checkBoxSetup;
        private System.Windows.Forms.ComboBox comboBoxLanguagePack;
        private System.Windows.Forms.ComboBox comboBoxApplication;
        private System.Windows.Forms.CheckBox checkBoxApplication;
        private System.Windows.Forms.CheckBox checkBoxLoader;
        /// <summary>
        /// Select All drives the nine device file check boxes through
        /// checkBoxDFilesSelAll_CheckedChanged.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxDFilesSelAll;
        #region designer
        private Label labelDeviceType;
        private ComboBox comboBoxDeviceType;
        #endregion
        private TextBox textBoxFacDef;
        private CheckBox checkBoxFacDef;

        /// <summary>
        /// Setting a device also picks its IO module: the first child node when there is one,
        /// otherwise none.
        /// </summary>
        public PraxisDeviceNode CurrentDevice
        {
            get { return _currentDevice; }

            private set
            {
                _currentDevice = value;
                // The value must not be null, because its Nodes collection is read at once. With
                // no children, the CurrentIOM setter is given null, which clears only the module.
                if (_currentDevice.Nodes.Count > 0)
                {
                    // The first child is cast with as, so a child of another type leaves
                    // _currentIOM null. The backing field is set directly so the CurrentIOM setter
                    // does not reassign _currentDevice.
                    _currentIOM = _currentDevice.Nodes[0] as PraxisIOMNode;
                }
                else CurrentIOM = null;
            }
        }

        public PraxisIOMNode CurrentIOM
        {
            get { return _currentIOM; }

            private set
            {
                // Setting an IO module makes its parent the current device, so the pair stays
                // consistent. A null value clears only the module and leaves the device unchanged.
                _currentIOM = value;

                if(value == null)
                {
                    return;
                }

                // If the parent is not a PraxisDeviceNode, the as cast yields null and the current
                // device is cleared.
                _currentDevice = _currentIOM.Parent as PraxisDeviceNode;
            }
        }

        /// <summary>
        /// Folder joined in front of the application and language pack file names for stand-alone
        /// board types.
        /// </summary>
        public string FirmwareFolderStdAlone
        {
            get
            {
                return _firmwareFolderStdAlone;
            }

            set
            {
                _firmwareFolderStdAlone = value;
            }
        }

        /// <summary>
        /// Folder joined in front of the application and language pack file names for every other
        /// board type.
        /// </summary>
        public string FirmwareFolder
        {
            set
            {
                _firmwareFolder = value;              
            }

            get
            {
                return _firmwareFolder;
            }

        }

        public string SetupFolder
        {
            set
            {
                _setupFolder = value;
            }

            get
            {
                return _setupFolder;
            }
        }

        #endregion

       
        #region Code

        /// <summary>
        /// Determines if the device is a standalone device.
        /// </summary>
        /// <returns></returns>
        public bool IsStandAlonePanel()
        {
            bool isAStandAloneDevice = false;

            // Returns false while no device information has been supplied.
            if (_currentDevInfo != null)
            {
                // The result is true only for the five board-type constants listed here; any other
                // hardware ID falls to the default case and stays false.
                switch (_currentDevInfo.EthID_HW)
                {
                    case GlobalApp._brdType_WinWipers:
                    case GlobalApp._brdType_NavLight:
                    case GlobalApp._brdType_16chAP:
                    case GlobalApp._brdType_FireAP:
                    case GlobalApp._brdType_Bnwas:
                        {
                            isAStandAloneDevice = true;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            return isAStandAloneDevice;
        }

        public UserControlInstallation()
        {
            // InitializeComponent must run first so the controls exist before AssignPanelHandlers
            // hands them to the panel handler.
            InitializeComponent();

            // Assign the handlers.
            _panelHandler = new InstallationPanelHandler();
            AssignPanelHandlers();
        }

        /// <summary>
        /// Populate the device type combo box.
        /// </summary>
        /// <param name="items"></param>
        public void PopulateDeviceComboBox(LinkedList<string> items)
       {
            // Clearing first makes repeated calls replace the list rather than append to it. Items
            // keep the linked list order, and UpdateDeviceTypeComboBoxDisplay later reads each one
            // back as a string.
            comboBoxDeviceType.Items.Clear();

            // Populate the combo-box items.
            foreach(string item in items)
            {
                comboBoxDeviceType.Items.Add(item);
            }
        }

        /// <summary>
        /// Populate the combo box with the list of file names to be selected and assigned to a device.
        /// Updates the name of the file to be used in the settings.
        /// </summary>
        /// <param name="iomAppItems"></param>
        public void PopulateIOMAppComboBox(string[] iomAppItems)
        {
            // Clearing first makes each call replace the list of module application names.
            comboBoxIOMApp.Items.Clear();

            // Populate the combo-box items.
            foreach (string item in iomAppItems)
            {
                // Null entries are skipped because a ComboBox item collection does not accept null
                // items; the other names keep their array order.
                if(item != null)
                {
                    comboBoxIOMApp.Items.Add(item);
                }
            }
        }
        
        /// <summary>
        /// Updates the handler with the Praxis device buit information.
        /// </summary>
        /// <param name="nodeToHandle"></param>
        /// <param name="devInfo"></param>
        public void Update(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo,
                                        IOModuleConfigurationInformation iomConfigInfo)
        {
            // Going through the CurrentDevice setter also selects the device's first IO module, so
            // the IOModule group refers to that module.
            CurrentDevice = nodeToHandle;
            _currentDevInfo = devInfo;
            // Both are stored so that later event handlers, such as the folder choice in
            // IsStandAlonePanel, see the new device.
            _currentDefaultIOMConfig = iomConfigInfo;

            // Array of file options.
            _panelHandler.UpdatePanel(nodeToHandle, devInfo);

            // Update the device type combo box.
            UpdateDeviceTypeComboBoxDisplay(nodeToHandle.DeviceType);
        }

        /// <summary>
        /// Works like the device overload but starts from an IO module: the CurrentIOM setter takes
        /// the device from the module's parent, and that device's type is shown in the combo box.
        /// The parent must be a PraxisDeviceNode, since _currentDevice.DeviceType is read
        /// afterwards.
        /// </summary>
        public void Update(PraxisIOMNode iomNodeToHandle, DeviceFileInformation devInfo,
                                        IOModuleConfigurationInformation iomConfigInfo)
        {
            CurrentIOM = iomNodeToHandle;
            _currentDevInfo = devInfo;
            _currentDefaultIOMConfig = iomConfigInfo;

            // Array of file options.
            _panelHandler.UpdatePanel(iomNodeToHandle, devInfo);

            // Update the device type combo box.
            UpdateDeviceTypeComboBoxDisplay(_currentDevice.DeviceType);
        }

        // Executes the check boxes event handler for the select all command.
        public void SelectAllFiles()
        {
            checkBoxDFilesSelAll.Checked = true;
            // Setting Checked raises CheckedChanged only when the value changes, so the handler is
            // also called directly to check the enabled file boxes even when Select All was
            // already checked. When the value does change, the handler runs twice, which only sets
            // the same boxes to true again.
            checkBoxDFilesSelAll_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Assigns the check boxes/file form boxes to the panel handler.
        /// </summary>
        private void AssignPanelHandlers()
        {
            // Assign a new panel handler.
            _panelHandler = new InstallationPanelHandler();

            // Each pair links a file check box, its CheckedChanged handler and the control that
            // shows the file name: a text box, or a combo box for the application and language
            // pack. Every field is filled before the pair is handed to the panel handler.
            FormDeviceInputPair loaderPair = default(FormDeviceInputPair);
            loaderPair.inputCheckBox = checkBoxLoader;
            loaderPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxLoader_CheckedChanged);
            loaderPair.inputFileControl = textBoxLoader;
            _panelHandler.LoaderPair = loaderPair;

            FormDeviceInputPair appPair = default(FormDeviceInputPair);
            appPair.inputCheckBox = checkBoxApplication;
            appPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxApplication_CheckedChanged);
            appPair.inputFileControl = comboBoxApplication;
            _panelHandler.ApplicationPair = appPair;

            FormDeviceInputPair setupPair = default(FormDeviceInputPair);
            setupPair.inputCheckBox = checkBoxSetup;
            setupPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxSetup_CheckedChanged);
            setupPair.inputFileControl = textBoxSetup;
            _panelHandler.SetupPair = setupPair;

            FormDeviceInputPair retainPair = default(FormDeviceInputPair);
            retainPair.inputCheckBox = checkBoxRetain;
            retainPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxRetain_CheckedChanged);
            retainPair.inputFileControl = textBoxRetain;
            _panelHandler.RetainPair = retainPair;

            FormDeviceInputPair facDefPair = default(FormDeviceInputPair);
            facDefPair.inputCheckBox = checkBoxFacDef;
            facDefPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxFacDef_CheckedChanged);
            facDefPair.inputFileControl = textBoxFacDef;
            _panelHandler.FactoryPair = facDefPair;

            FormDeviceInputPair p1131rPair = default(FormDeviceInputPair);
            p1131rPair.inputCheckBox = checkBoxP1131R;
            p1131rPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxP1131R_CheckedChanged);
            p1131rPair.inputFileControl = textBoxP1131R;
            _panelHandler.P1131RPair = p1131rPair;

            FormDeviceInputPair p1131gPair = default(FormDeviceInputPair);
            p1131gPair.inputCheckBox = checkBoxP1131G;
            p1131gPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxP1131G_CheckedChanged);
            p1131gPair.inputFileControl = textBoxP1131G;
            _panelHandler.P1131GPair = p1131gPair;

            FormDeviceInputPair langPackPair = default(FormDeviceInputPair);
            langPackPair.inputCheckBox = checkBoxLanguagePack;
            langPackPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxLanguagePack_CheckedChanged);
            langPackPair.inputFileControl = comboBoxLanguagePack;
            _panelHandler.LangPackPair = langPackPair;

            FormDeviceInputPair afasPair = default(FormDeviceInputPair);
            afasPair.inputCheckBox = checkBoxAFASCFG;
            afasPair.checkBoxEventHandler = new System.EventHandler(this.checkBoxAFASCFG_CheckedChanged);
            afasPair.inputFileControl = textBoxAFAS;
            _panelHandler.AFASPair = afasPair;

            // Create the IOM handler.
            IOMPanelHandler panelHandler = new IOMPanelHandler();
            // The IO module handler receives the outer IOModule group, the individual module group
            // and its controls, together with the three check box handlers that
            // InitializeComponent wires to them.
            panelHandler.MainIOMGroupBox = groupBoxIOMForm;
            panelHandler.IOMGroupBox = groupBoxIOMIndividualForm;
            panelHandler.IOMCheckBox = checkBoxIndividualIOM;
            panelHandler.IOMCheckBoxHandler = new System.EventHandler(checkBoxIndividualIOM_CheckedChanged);
            panelHandler.LoaderCheckBoxHandler = new System.EventHandler(checkBoxIOMLoader_CheckedChanged);
            panelHandler.AppCheckBoxHandler = new System.EventHandler(checkBoxIOMApplication_CheckedChanged);
            panelHandler.ComboBoxIOMRangeMin = comboBoxIOMRangeMin;
            panelHandler.ComboBoxIOMRangeMax = comboBoxIOMRangeMax;
            panelHandler.TextBoxLoader = textBoxIOMLoader;
            panelHandler.ComboBoxApplication = comboBoxIOMApp;
            panelHandler.LoaderCheckBox = checkBoxIOMLoader;
            panelHandler.AppCheckBox = checkBoxIOMApplication;

            // The IO module handler is reached only through the installation handler, which is the
            // one handler object this control keeps.
            _panelHandler.IOMPanelHandler = panelHandler;
        }

        /// <summary>
        /// Device setting changes based on the loader check box being checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxLoader_CheckedChanged(object sender, EventArgs e)
        {
            // Each device file handler copies its box's state into the matching flag of the
            // current device's installationForm. CurrentDevice must have been set by Update before
            // any of these handlers run.
            CurrentDevice.installationForm.loaderFile = checkBoxLoader.Checked;
        }

        /// <summary>
        /// Device setting changes based on the app check box being checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxApplication_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.applicationFile = checkBoxApplication.Checked;
        }

        private void checkBoxSetup_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.setupFile = checkBoxSetup.Checked;
        }

        private void checkBoxRetain_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.retainFile = checkBoxRetain.Checked;
        }

        private void checkBoxP1131R_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.p1131rFile = checkBoxP1131R.Checked;
        }

        private void checkBoxP1131G_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.p1131gFile = checkBoxP1131G.Checked;
        }

        private void checkBoxLanguagePack_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.lpFile = checkBoxLanguagePack.Checked;
        }

        private void checkBoxAFASCFG_CheckedChanged(object sender, EventArgs e)
        {
            CurrentDevice.installationForm.afasFile = checkBoxAFASCFG.Checked;
        }

        /// <summary>
        /// Configures the IOModule sub-node to be installed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxIndividualIOM_CheckedChanged(object sender, EventArgs e)
        {
            // Checks or unchecks the current IO module's own tree node, the same flag that
            // IOModuleRangeSelector and the default setup button set for modules.
            _currentIOM.Checked = checkBoxIndividualIOM.Checked;
        }

        /// <summary>
        /// Tells if the IOModule should install the loader or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxIOMLoader_CheckedChanged(object sender, EventArgs e)
        {
            // Module-level flags go to the IO module's installationForm and are kept apart from
            // the device's flags.
            CurrentIOM.installationForm.loaderFile = checkBoxIOMLoader.Checked;
        }

        /// <summary>
        /// Tells if the IOModule should install the application or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxIOMApplication_CheckedChanged(object sender, EventArgs e)
        {
            CurrentIOM.installationForm.applicationFile = checkBoxIOMApplication.Checked;
        }

        /// <summary>
        /// Checkes all the boxes if the select all check box is checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxDFilesSelAll_CheckedChanged(object sender, EventArgs e)
        {
            // Only enabled boxes are changed, so files that are disabled for this device keep
            // their state. Each change raises that box's own CheckedChanged handler, and that
            // handler is what records the choice on the device.
            if (checkBoxDFilesSelAll.Checked)
            {
                if(checkBoxLoader.Enabled)
                {
                    checkBoxLoader.Checked = true;
                }

                if (checkBoxApplication.Enabled)
                {
                    checkBoxApplication.Checked = true;
                }

                if (checkBoxSetup.Enabled)
                {
                    checkBoxSetup.Checked = true;
                }

                if (checkBoxRetain.Enabled)
                {
                    checkBoxRetain.Checked = true;
                }

                if (checkBoxFacDef.Enabled)
                {
                    checkBoxFacDef.Checked = true;
                }

                if (checkBoxP1131R.Enabled)
                {
                    checkBoxP1131R.Checked = true;
                }

                if (checkBoxP1131G.Enabled)
                {
                    checkBoxP1131G.Checked = true;
                }

                if (checkBoxLanguagePack.Enabled)
                {
                    checkBoxLanguagePack.Checked = true;
                }

                if (checkBoxAFASCFG.Enabled)
                {
                    checkBoxAFASCFG.Checked = true;
                }
            }
            else
            {
                // Unchecking Select All clears the enabled boxes in the same way.
                if (checkBoxLoader.Enabled)
                {
                    checkBoxLoader.Checked = false;
                }

                if (checkBoxApplication.Enabled)
                {
                    checkBoxApplication.Checked = false;
                }

                if (checkBoxSetup.Enabled)
                {
                    checkBoxSetup.Checked = false;
                }

                if (checkBoxRetain.Enabled)
                {
                    checkBoxRetain.Checked = false;
                }

                if (checkBoxFacDef.Enabled)
                {
                    checkBoxFacDef.Checked = false;
                }

                if (checkBoxP1131R.Enabled)
                {
                    checkBoxP1131R.Checked = false;
                }

                if (checkBoxP1131G.Enabled)
                {
                    checkBoxP1131G.Checked = false;
                }

                if (checkBoxLanguagePack.Enabled)
                {
                    checkBoxLanguagePack.Checked = false;
                }

                if (checkBoxAFASCFG.Enabled)
                {
                    checkBoxAFASCFG.Checked = false;
                }
            }
        }


        #region Device Change Handling
        /// <summary>
        /// Handles updating the name of the device type combo box when the selection changes.
        /// </summary>
        /// <param name="deviceType"></param>
        private void UpdateDeviceTypeComboBoxDisplay(string deviceType)
        {
            // Linear search for an exact, case-sensitive match. The first match is selected and
            // the search stops. If no entry matches, the current selection is left as it is.
            for (int i = 0; i < comboBoxDeviceType.Items.Count; i++)
            {
                string devType = (string)comboBoxDeviceType.Items[i];
                if (devType.Equals(deviceType))
                {
                    InvokeMethods.InvokeUpdateSelectedIndex(comboBoxDeviceType, i);
                    return;
                }
            }
        }

        /// <summary>
        /// Invokes a device change request if a new device is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxDeviceType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Creates the controller event argument.
            DeviceChangeEventArgs args = new DeviceChangeEventArgs((string)comboBoxDeviceType.SelectedItem);
            // WinForms raises SelectionChangeCommitted only for user changes, so this request goes
            // out when the user picks a type, not when code sets the selection. Subscribers read
            // the chosen text from DeviceRequest.
            OnDeviceChangeRequest(args);
        }
        #endregion

        /// <summary>
        /// Sets the application file name for device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxApplication_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Stand-alone boards take their files from FirmwareFolderStdAlone; the return stops
            // the general folder from overwriting that name.
            if (IsStandAlonePanel())
            {
                _currentDevice.installationForm.applicationFileName = FirmwareFolderStdAlone + 
                                                    (string)comboBoxApplication.SelectedItem;
                return;
            }
            // The folder and the item are joined by plain concatenation, so the folder needs a
            // trailing separator. For example, "fw\" and "app.bin" give "fw\app.bin", while "fw"
            // would give "fwapp.bin".
            _currentDevice.installationForm.applicationFileName = FirmwareFolder + 
                                                    (string)comboBoxApplication.SelectedItem;

        }

        /// <summary>
        /// Sets the language pack file name for the device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxLanguagePack_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Uses the same folder choice as the application file, here for the language pack
            // name.
            if (IsStandAlonePanel())
            {
                _currentDevice.installationForm.lpFileName = FirmwareFolderStdAlone + 
                                                    (string)comboBoxLanguagePack.SelectedItem;
                return;
            }
            _currentDevice.installationForm.lpFileName = FirmwareFolder + 
                                            (string)comboBoxLanguagePack.SelectedItem;
        }

        /// <summary>
        /// Handles a change in the minimum selection range for the IOModule.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxIOMRangeMin_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Both range combo boxes share one routine, so changing either end re-applies the
            // whole range.
            IOModuleRangeSelector();
        }

        /// <summary>
        /// Handles a change in the maximum range selection for the IOModule.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxIOMRangeMax_SelectionChangeCommitted(object sender, EventArgs e)
        {
            IOModuleRangeSelector();
        }

        /// <summary>
        /// Selects a range of IOModules to be installed.
        /// </summary>
        private void IOModuleRangeSelector()
        {
            // Eight slots match the eight entries, 1 to 8, in each range combo box. The device
            // node must have at least eight child nodes, since every index up to 7 is read.
            const int MAX_IOMODULES_INSTALL = 8;

            // Node being manipulated.
            PraxisDeviceNode node = _currentDevice;
            // Combo box indexes are zero-based, so picking "3" gives index 2 and selects child
            // node 2, the third module.
            int min = comboBoxIOMRangeMin.SelectedIndex;
            int max = comboBoxIOMRangeMax.SelectedIndex;

            // A reversed range collapses to the minimum slot. From 5 and To 2 give indexes 4 and
            // 1, max becomes 4, and only node 4 is checked. With nothing picked in either box,
            // both values are -1 and no slot is checked.
            if (max < min)
            {
                max = min;
            }

            // Slots outside the range are unchecked, so the eight slots end up matching the chosen
            // range instead of adding to earlier choices.
            for(int i=0; i < MAX_IOMODULES_INSTALL; i++)
            {
                if (i >= min && i <= max)
                {
                    node.Nodes[i].Checked = true;
                }
                else
                    node.Nodes[i].Checked = false;
            }

            // Expanding the device node shows the changed module check boxes in its tree.
            node.Expand();
        }

        protected virtual void OnDeviceChangeRequest(DeviceChangeEventArgs e)
        {
            // The delegate is copied to a local before the null test, so a subscriber removed in
            // between cannot leave a null delegate to call.
            EventHandler<DeviceChangeEventArgs> handler = DeviceChangeRequest;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raised when the user commits a new device type; the control itself does not switch the
        /// device.
        /// </summary>
        public event EventHandler<DeviceChangeEventArgs> DeviceChangeRequest;
        #region Boiler Plate

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are disposed only on an explicit Dispose call, not from a
            // finalizer.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #region designer Code
        /// <summary>
        /// Builds the control tree. The device file check boxes, their file fields and the IOModule
        /// group start disabled. The event handlers are wired here. The range boxes list 1 to 8,
        /// and IOModuleRangeSelector maps their indexes 0 to 7 onto child nodes.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelFileForms = new System.Windows.Forms.Panel();
            this.groupBoxInstallationFiles = new System.Windows.Forms.GroupBox();
            this.textBoxFacDef = new System.Windows.Forms.TextBox();
            this.checkBoxFacDef = new System.Windows.Forms.CheckBox();
            this.textBoxAFAS = new System.Windows.Forms.TextBox();
            this.textBoxRetain = new System.Windows.Forms.TextBox();
            this.textBoxP1131R = new System.Windows.Forms.TextBox();
            this.textBoxP1131G = new System.Windows.Forms.TextBox();
            this.textBoxSetup = new System.Windows.Forms.TextBox();
            this.textBoxLoader = new System.Windows.Forms.TextBox();
            this.groupBoxIOMForm = new System.Windows.Forms.GroupBox();
            this.buttonIOMDefSetup = new System.Windows.Forms.Button();
            this.groupBoxIOMIndividualForm = new System.Windows.Forms.GroupBox();
            this.checkBoxIOMApplication = new System.Windows.Forms.CheckBox();
            this.checkBoxIOMLoader = new System.Windows.Forms.CheckBox();
            this.textBoxIOMLoader = new System.Windows.Forms.TextBox();
            this.checkBoxIndividualIOM = new System.Windows.Forms.CheckBox();
            this.comboBoxIOMApp = new System.Windows.Forms.ComboBox();
            this.comboBoxIOMRangeMax = new System.Windows.Forms.ComboBox();
            this.labelIOMRangeMax = new System.Windows.Forms.Label();
            this.comboBoxIOMRangeMin = new System.Windows.Forms.ComboBox();
            this.labelIOMRangeMin = new System.Windows.Forms.Label();
            this.checkBoxAFASCFG = new System.Windows.Forms.CheckBox();
            this.checkBoxLanguagePack = new System.Windows.Forms.CheckBox();
            this.checkBoxP1131G = new System.Windows.Forms.CheckBox();
            this.checkBoxP1131R = new System.Windows.Forms.CheckBox();
            this.checkBoxRetain = new System.Windows.Forms.CheckBox();
            this.checkBoxSetup = new System.Windows.Forms.CheckBox();
            this.comboBoxLanguagePack = new System.Windows.Forms.ComboBox();
            this.comboBoxApplication = new System.Windows.Forms.ComboBox();
            this.checkBoxApplication = new System.Windows.Forms.CheckBox();
            this.checkBoxLoader = new System.Windows.Forms.CheckBox();
            this.checkBoxDFilesSelAll = new System.Windows.Forms.CheckBox();
            this.labelDeviceType = new System.Windows.Forms.Label();
            this.comboBoxDeviceType = new System.Windows.Forms.ComboBox();
            this.panelFileForms.SuspendLayout();
            this.groupBoxInstallationFiles.SuspendLayout();
            this.groupBoxIOMForm.SuspendLayout();
            this.groupBoxIOMIndividualForm.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFileForms
            // 
            this.panelFileForms.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelFileForms.Controls.Add(this.groupBoxInstallationFiles);
            this.panelFileForms.Controls.Add(this.labelDeviceType);
            this.panelFileForms.Controls.Add(this.comboBoxDeviceType);
            this.panelFileForms.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, 
                    System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelFileForms.Location = new System.Drawing.Point(0, 2);
            this.panelFileForms.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panelFileForms.Name = "panelFileForms";
            this.panelFileForms.Size = new System.Drawing.Size(509, 640);
            this.panelFileForms.TabIndex = 3;
            // 
            // groupBoxInstallationFiles
            // 
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxFacDef);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxFacDef);
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxAFAS);
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxRetain);
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxP1131R);
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxP1131G);
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxSetup);
            this.groupBoxInstallationFiles.Controls.Add(this.textBoxLoader);
            this.groupBoxInstallationFiles.Controls.Add(this.groupBoxIOMForm);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxAFASCFG);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxLanguagePack);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxP1131G);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxP1131R);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxRetain);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxSetup);
            this.groupBoxInstallationFiles.Controls.Add(this.comboBoxLanguagePack);
            this.groupBoxInstallationFiles.Controls.Add(this.comboBoxApplication);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxApplication);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxLoader);
            this.groupBoxInstallationFiles.Controls.Add(this.checkBoxDFilesSelAll);
            this.groupBoxInstallationFiles.Location = new System.Drawing.Point(4, 47);
            this.groupBoxInstallationFiles.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxInstallationFiles.Name = "groupBoxInstallationFiles";
            this.groupBoxInstallationFiles.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxInstallationFiles.Size = new System.Drawing.Size(499, 594);
            this.groupBoxInstallationFiles.TabIndex = 4;
            this.groupBoxInstallationFiles.TabStop = false;
            this.groupBoxInstallationFiles.Text = "Installation Files";
            // 
            // textBoxFacDef
            // 
            this.textBoxFacDef.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxFacDef.Enabled = false;
            this.textBoxFacDef.Location = new System.Drawing.Point(193, 199);
            this.textBoxFacDef.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxFacDef.Name = "textBoxFacDef";
            this.textBoxFacDef.ReadOnly = true;
            this.textBoxFacDef.Size = new System.Drawing.Size(243, 23);
            this.textBoxFacDef.TabIndex = 25;
            // 
            // checkBoxFacDef
            // 
            this.checkBoxFacDef.AutoSize = true;
            this.checkBoxFacDef.Enabled = false;
            this.checkBoxFacDef.Location = new System.Drawing.Point(8, 197);
            this.checkBoxFacDef.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxFacDef.Name = "checkBoxFacDef";
            this.checkBoxFacDef.Size = new System.Drawing.Size(133, 21);
            this.checkBoxFacDef.TabIndex = 24;
            this.checkBoxFacDef.Text = "Factory Defaults";
            this.checkBoxFacDef.UseVisualStyleBackColor = true;
            this.checkBoxFacDef.CheckedChanged += new System.EventHandler(this.checkBoxFacDef_CheckedChanged);
            // 
            // textBoxAFAS
            // 
            this.textBoxAFAS.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxAFAS.Enabled = false;
            this.textBoxAFAS.Location = new System.Drawing.Point(193, 327);
            this.textBoxAFAS.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxAFAS.Name = "textBoxAFAS";
            this.textBoxAFAS.ReadOnly = true;
            this.textBoxAFAS.Size = new System.Drawing.Size(243, 23);
            this.textBoxAFAS.TabIndex = 23;
            // 
            // textBoxRetain
            // 
            this.textBoxRetain.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxRetain.Enabled = false;
            this.textBoxRetain.Location = new System.Drawing.Point(193, 167);
            this.textBoxRetain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxRetain.Name = "textBoxRetain";
            this.textBoxRetain.ReadOnly = true;
            this.textBoxRetain.Size = new System.Drawing.Size(243, 23);
            this.textBoxRetain.TabIndex = 22;
            // 
            // textBoxP1131R
            // 
            this.textBoxP1131R.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxP1131R.Enabled = false;
            this.textBoxP1131R.Location = new System.Drawing.Point(193, 229);
            this.textBoxP1131R.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxP1131R.Name = "textBoxP1131R";
            this.textBoxP1131R.ReadOnly = true;
            this.textBoxP1131R.Size = new System.Drawing.Size(243, 23);
            this.textBoxP1131R.TabIndex = 21;
            // 
            // textBoxP1131G
            // 
            this.textBoxP1131G.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxP1131G.Enabled = false;
            this.textBoxP1131G.Location = new System.Drawing.Point(193, 260);
            this.textBoxP1131G.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxP1131G.Name = "textBoxP1131G";
            this.textBoxP1131G.ReadOnly = true;
            this.textBoxP1131G.Size = new System.Drawing.Size(243, 23);
            this.textBoxP1131G.TabIndex = 20;
            // 
            // textBoxSetup
            // 
            this.textBoxSetup.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxSetup.Enabled = false;
            this.textBoxSetup.Location = new System.Drawing.Point(193, 135);
            this.textBoxSetup.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxSetup.Name = "textBoxSetup";
            this.textBoxSetup.ReadOnly = true;
            this.textBoxSetup.Size = new System.Drawing.Size(243, 23);
            this.textBoxSetup.TabIndex = 19;
            // 
            // textBoxLoader
            // 
            this.textBoxLoader.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxLoader.Enabled = false;
            this.textBoxLoader.Location = new System.Drawing.Point(193, 66);
            this.textBoxLoader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxLoader.Name = "textBoxLoader";
            this.textBoxLoader.ReadOnly = true;
            this.textBoxLoader.Size = new System.Drawing.Size(243, 23);
            this.textBoxLoader.TabIndex = 18;
            // 
            // groupBoxIOMForm
            // 
            this.groupBoxIOMForm.Controls.Add(this.buttonIOMDefSetup);
            this.groupBoxIOMForm.Controls.Add(this.groupBoxIOMIndividualForm);
            this.groupBoxIOMForm.Controls.Add(this.comboBoxIOMRangeMax);
            this.groupBoxIOMForm.Controls.Add(this.labelIOMRangeMax);
            this.groupBoxIOMForm.Controls.Add(this.comboBoxIOMRangeMin);
            this.groupBoxIOMForm.Controls.Add(this.labelIOMRangeMin);
            this.groupBoxIOMForm.Enabled = false;
            this.groupBoxIOMForm.Location = new System.Drawing.Point(8, 359);
            this.groupBoxIOMForm.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxIOMForm.Name = "groupBoxIOMForm";
            this.groupBoxIOMForm.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxIOMForm.Size = new System.Drawing.Size(459, 203);
            this.groupBoxIOMForm.TabIndex = 17;
            this.groupBoxIOMForm.TabStop = false;
            this.groupBoxIOMForm.Text = "IOModule Installation";
            // 
            // buttonIOMDefSetup
            // 
            this.buttonIOMDefSetup.Location = new System.Drawing.Point(8, 30);
            this.buttonIOMDefSetup.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonIOMDefSetup.Name = "buttonIOMDefSetup";
            this.buttonIOMDefSetup.Size = new System.Drawing.Size(277, 28);
            this.buttonIOMDefSetup.TabIndex = 6;
            this.buttonIOMDefSetup.Text = "Configure Default IOM Setup for Device";
            this.buttonIOMDefSetup.UseVisualStyleBackColor = true;
            this.buttonIOMDefSetup.Click += new System.EventHandler(this.buttonIOMDefSetup_Click);
            // 
            // groupBoxIOMIndividualForm
            // 
            this.groupBoxIOMIndividualForm.Controls.Add(this.checkBoxIOMApplication);
            this.groupBoxIOMIndividualForm.Controls.Add(this.checkBoxIOMLoader);
            this.groupBoxIOMIndividualForm.Controls.Add(this.textBoxIOMLoader);
            this.groupBoxIOMIndividualForm.Controls.Add(this.checkBoxIndividualIOM);
            this.groupBoxIOMIndividualForm.Controls.Add(this.comboBoxIOMApp);
            this.groupBoxIOMIndividualForm.Location = new System.Drawing.Point(8, 79);
            this.groupBoxIOMIndividualForm.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxIOMIndividualForm.Name = "groupBoxIOMIndividualForm";
            this.groupBoxIOMIndividualForm.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxIOMIndividualForm.Size = new System.Drawing.Size(443, 116);
            this.groupBoxIOMIndividualForm.TabIndex = 5;
            this.groupBoxIOMIndividualForm.TabStop = false;
            this.groupBoxIOMIndividualForm.Text = "IOModule 1";
            // 
            // checkBoxIOMApplication
            // 
            this.checkBoxIOMApplication.AutoSize = true;
            this.checkBoxIOMApplication.Location = new System.Drawing.Point(136, 69);
            this.checkBoxIOMApplication.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxIOMApplication.Name = "checkBoxIOMApplication";
            this.checkBoxIOMApplication.Size = new System.Drawing.Size(99, 21);
            this.checkBoxIOMApplication.TabIndex = 25;
            this.checkBoxIOMApplication.Text = "Application";
            this.checkBoxIOMApplication.UseVisualStyleBackColor = true;
            this.checkBoxIOMApplication.CheckedChanged += new System.EventHandler(this.checkBoxIOMApplication_CheckedChanged);
            // 
            // checkBoxIOMLoader
            // 
            this.checkBoxIOMLoader.AutoSize = true;
            this.checkBoxIOMLoader.Location = new System.Drawing.Point(137, 33);
            this.checkBoxIOMLoader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxIOMLoader.Name = "checkBoxIOMLoader";
            this.checkBoxIOMLoader.Size = new System.Drawing.Size(75, 21);
            this.checkBoxIOMLoader.TabIndex = 24;
            this.checkBoxIOMLoader.Text = "Loader";
            this.checkBoxIOMLoader.UseVisualStyleBackColor = true;
            this.checkBoxIOMLoader.CheckedChanged += new System.EventHandler(this.checkBoxIOMLoader_CheckedChanged);
            // 
            // textBoxIOMLoader
            // 
            this.textBoxIOMLoader.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxIOMLoader.Location = new System.Drawing.Point(243, 30);
            this.textBoxIOMLoader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxIOMLoader.Name = "textBoxIOMLoader";
            this.textBoxIOMLoader.ReadOnly = true;
            this.textBoxIOMLoader.Size = new System.Drawing.Size(177, 23);
            this.textBoxIOMLoader.TabIndex = 23;
            // 
            // checkBoxIndividualIOM
            // 
            this.checkBoxIndividualIOM.AutoSize = true;
            this.checkBoxIndividualIOM.Location = new System.Drawing.Point(8, 49);
            this.checkBoxIndividualIOM.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxIndividualIOM.Name = "checkBoxIndividualIOM";
            this.checkBoxIndividualIOM.Size = new System.Drawing.Size(130, 21);
            this.checkBoxIndividualIOM.TabIndex = 13;
            this.checkBoxIndividualIOM.Text = "Install IOModule";
            this.checkBoxIndividualIOM.UseVisualStyleBackColor = true;
            this.checkBoxIndividualIOM.CheckedChanged += new System.EventHandler(this.checkBoxIndividualIOM_CheckedChanged);
            // 
            // comboBoxIOMApp
            // 
            this.comboBoxIOMApp.FormattingEnabled = true;
            this.comboBoxIOMApp.Location = new System.Drawing.Point(243, 66);
            this.comboBoxIOMApp.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxIOMApp.Name = "comboBoxIOMApp";
            this.comboBoxIOMApp.Size = new System.Drawing.Size(177, 25);
            this.comboBoxIOMApp.TabIndex = 12;
            this.comboBoxIOMApp.SelectionChangeCommitted += new System.EventHandler(this.comboBoxIOMApp_SelectionChangeCommitted);
            // 
            // comboBoxIOMRangeMax
            // 
            this.comboBoxIOMRangeMax.FormattingEnabled = true;
            this.comboBoxIOMRangeMax.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8"});
            this.comboBoxIOMRangeMax.Location = new System.Drawing.Point(379, 52);
            this.comboBoxIOMRangeMax.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxIOMRangeMax.Name = "comboBoxIOMRangeMax";
            this.comboBoxIOMRangeMax.Size = new System.Drawing.Size(49, 25);
            this.comboBoxIOMRangeMax.TabIndex = 4;
            this.comboBoxIOMRangeMax.SelectionChangeCommitted += new System.EventHandler(this.comboBoxIOMRangeMax_SelectionChangeCommitted);
            // 
            // labelIOMRangeMax
            // 
            this.labelIOMRangeMax.AutoSize = true;
            this.labelIOMRangeMax.Location = new System.Drawing.Point(307, 52);
            this.labelIOMRangeMax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelIOMRangeMax.Name = "labelIOMRangeMax";
            this.labelIOMRangeMax.Size = new System.Drawing.Size(25, 17);
            this.labelIOMRangeMax.TabIndex = 3;
            this.labelIOMRangeMax.Text = "To";
            // 
            // comboBoxIOMRangeMin
            // 
            this.comboBoxIOMRangeMin.FormattingEnabled = true;
            this.comboBoxIOMRangeMin.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8"});
            this.comboBoxIOMRangeMin.Location = new System.Drawing.Point(379, 18);
            this.comboBoxIOMRangeMin.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxIOMRangeMin.Name = "comboBoxIOMRangeMin";
            this.comboBoxIOMRangeMin.Size = new System.Drawing.Size(49, 25);
            this.comboBoxIOMRangeMin.TabIndex = 2;
            this.comboBoxIOMRangeMin.SelectionChangeCommitted += new System.EventHandler(this.comboBoxIOMRangeMin_SelectionChangeCommitted);
            // 
            // labelIOMRangeMin
            // 
            this.labelIOMRangeMin.AutoSize = true;
            this.labelIOMRangeMin.Location = new System.Drawing.Point(307, 18);
            this.labelIOMRangeMin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelIOMRangeMin.Name = "labelIOMRangeMin";
            this.labelIOMRangeMin.Size = new System.Drawing.Size(40, 17);
            this.labelIOMRangeMin.TabIndex = 1;
            this.labelIOMRangeMin.Text = "From";
            // 
            // checkBoxAFASCFG
            // 
            this.checkBoxAFASCFG.AutoSize = true;
            this.checkBoxAFASCFG.Enabled = false;
            this.checkBoxAFASCFG.Location = new System.Drawing.Point(8, 326);
            this.checkBoxAFASCFG.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxAFASCFG.Name = "checkBoxAFASCFG";
            this.checkBoxAFASCFG.Size = new System.Drawing.Size(97, 21);
            this.checkBoxAFASCFG.TabIndex = 16;
            this.checkBoxAFASCFG.Text = "AFAS CFG";
            this.checkBoxAFASCFG.UseVisualStyleBackColor = true;
            this.checkBoxAFASCFG.CheckedChanged += new System.EventHandler(this.checkBoxAFASCFG_CheckedChanged);
            // 
            // checkBoxLanguagePack
            // 
            this.checkBoxLanguagePack.AutoSize = true;
            this.checkBoxLanguagePack.Enabled = false;
            this.checkBoxLanguagePack.Location = new System.Drawing.Point(8, 293);
            this.checkBoxLanguagePack.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxLanguagePack.Name = "checkBoxLanguagePack";
            this.checkBoxLanguagePack.Size = new System.Drawing.Size(129, 21);
            this.checkBoxLanguagePack.TabIndex = 15;
            this.checkBoxLanguagePack.Text = "Language Pack";
            this.checkBoxLanguagePack.UseVisualStyleBackColor = true;
            this.checkBoxLanguagePack.CheckedChanged += new System.EventHandler(this.checkBoxLanguagePack_CheckedChanged);
            // 
            // checkBoxP1131G
            // 
            this.checkBoxP1131G.AutoSize = true;
            this.checkBoxP1131G.Enabled = false;
            this.checkBoxP1131G.Location = new System.Drawing.Point(8, 260);
            this.checkBoxP1131G.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxP1131G.Name = "checkBoxP1131G";
            this.checkBoxP1131G.Size = new System.Drawing.Size(149, 21);
            this.checkBoxP1131G.TabIndex = 14;
            this.checkBoxP1131G.Text = "PAL1131 Graphics";
            this.checkBoxP1131G.UseVisualStyleBackColor = true;
            this.checkBoxP1131G.CheckedChanged += new System.EventHandler(this.checkBoxP1131G_CheckedChanged);
            // 
            // checkBoxP1131R
            // 
            this.checkBoxP1131R.AutoSize = true;
            this.checkBoxP1131R.Enabled = false;
            this.checkBoxP1131R.Location = new System.Drawing.Point(8, 229);
            this.checkBoxP1131R.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxP1131R.Name = "checkBoxP1131R";
            this.checkBoxP1131R.Size = new System.Drawing.Size(144, 21);
            this.checkBoxP1131R.TabIndex = 13;
            this.checkBoxP1131R.Text = "PAL1131 Runtime";
            this.checkBoxP1131R.UseVisualStyleBackColor = true;
            this.checkBoxP1131R.CheckedChanged += new System.EventHandler(this.checkBoxP1131R_CheckedChanged);
            // 
            // checkBoxRetain
            // 
            this.checkBoxRetain.AutoSize = true;
            this.checkBoxRetain.Enabled = false;
            this.checkBoxRetain.Location = new System.Drawing.Point(8, 169);
            this.checkBoxRetain.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxRetain.Name = "checkBoxRetain";
            this.checkBoxRetain.Size = new System.Drawing.Size(71, 21);
            this.checkBoxRetain.TabIndex = 12;
            this.checkBoxRetain.Text = "Retain";
            this.checkBoxRetain.UseVisualStyleBackColor = true;
            this.checkBoxRetain.CheckedChanged += new System.EventHandler(this.checkBoxRetain_CheckedChanged);
            // 
            // checkBoxSetup
            // 
            this.checkBoxSetup.AutoSize = true;
            this.checkBoxSetup.Enabled = false;
            this.checkBoxSetup.Location = new System.Drawing.Point(8, 135);
            this.checkBoxSetup.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSetup.Name = "checkBoxSetup";
            this.checkBoxSetup.Size = new System.Drawing.Size(67, 21);
            this.checkBoxSetup.TabIndex = 11;
            this.checkBoxSetup.Text = "Setup";
            this.checkBoxSetup.UseVisualStyleBackColor = true;
            this.checkBoxSetup.CheckedChanged += new System.EventHandler(this.checkBoxSetup_CheckedChanged);
            // 
            // comboBoxLanguagePack
            // 
            this.comboBoxLanguagePack.Enabled = false;
            this.comboBoxLanguagePack.FormattingEnabled = true;
            this.comboBoxLanguagePack.Location = new System.Drawing.Point(193, 293);
            this.comboBoxLanguagePack.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxLanguagePack.Name = "comboBoxLanguagePack";
            this.comboBoxLanguagePack.Size = new System.Drawing.Size(243, 25);
            this.comboBoxLanguagePack.TabIndex = 9;
            this.comboBoxLanguagePack.SelectionChangeCommitted += new System.EventHandler(this.comboBoxLanguagePack_SelectionChangeCommitted);
            // 
            // comboBoxApplication
            // 
            this.comboBoxApplication.Enabled = false;
            this.comboBoxApplication.FormattingEnabled = true;
            this.comboBoxApplication.Location = new System.Drawing.Point(193, 102);
            this.comboBoxApplication.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxApplication.Name = "comboBoxApplication";
            this.comboBoxApplication.Size = new System.Drawing.Size(243, 25);
            this.comboBoxApplication.TabIndex = 4;
            this.comboBoxApplication.SelectionChangeCommitted += new System.EventHandler(this.comboBoxApplication_SelectionChangeCommitted);
            // 
            // checkBoxApplication
            // 
            this.checkBoxApplication.AutoSize = true;
            this.checkBoxApplication.Enabled = false;
            this.checkBoxApplication.Location = new System.Drawing.Point(8, 102);
            this.checkBoxApplication.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxApplication.Name = "checkBoxApplication";
            this.checkBoxApplication.Size = new System.Drawing.Size(99, 21);
            this.checkBoxApplication.TabIndex = 2;
            this.checkBoxApplication.Text = "Application";
            this.checkBoxApplication.UseVisualStyleBackColor = true;
            this.checkBoxApplication.CheckedChanged += new System.EventHandler(this.checkBoxApplication_CheckedChanged);
            // 
            // checkBoxLoader
            // 
            this.checkBoxLoader.AutoSize = true;
            this.checkBoxLoader.Enabled = false;
            this.checkBoxLoader.Location = new System.Drawing.Point(8, 69);
            this.checkBoxLoader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxLoader.Name = "checkBoxLoader";
            this.checkBoxLoader.Size = new System.Drawing.Size(75, 21);
            this.checkBoxLoader.TabIndex = 1;
            this.checkBoxLoader.Text = "Loader";
            this.checkBoxLoader.UseVisualStyleBackColor = true;
            this.checkBoxLoader.CheckedChanged += new System.EventHandler(this.checkBoxLoader_CheckedChanged);
            // 
            // checkBoxDFilesSelAll
            // 
            this.checkBoxDFilesSelAll.AutoSize = true;
            this.checkBoxDFilesSelAll.Location = new System.Drawing.Point(8, 36);
            this.checkBoxDFilesSelAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDFilesSelAll.Name = "checkBoxDFilesSelAll";
            this.checkBoxDFilesSelAll.Size = new System.Drawing.Size(88, 21);
            this.checkBoxDFilesSelAll.TabIndex = 0;
            this.checkBoxDFilesSelAll.Text = "Select All";
            this.checkBoxDFilesSelAll.UseVisualStyleBackColor = true;
            this.checkBoxDFilesSelAll.CheckedChanged += new System.EventHandler(this.checkBoxDFilesSelAll_CheckedChanged);
            // 
            // labelDeviceType
            // 
            this.labelDeviceType.AutoSize = true;
            this.labelDeviceType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, 
                    System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDeviceType.Location = new System.Drawing.Point(4, 14);
            this.labelDeviceType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDeviceType.Name = "labelDeviceType";
            this.labelDeviceType.Size = new System.Drawing.Size(102, 20);
            this.labelDeviceType.TabIndex = 3;
            this.labelDeviceType.Text = "Device Type";
            // 
            // comboBoxDeviceType
            // 
            this.comboBoxDeviceType.FormattingEnabled = true;
            this.comboBoxDeviceType.Location = new System.Drawing.Point(156, 14);
            this.comboBoxDeviceType.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.comboBoxDeviceType.Name = "comboBoxDeviceType";
            this.comboBoxDeviceType.Size = new System.Drawing.Size(231, 25);
            this.comboBoxDeviceType.TabIndex = 2;
            this.comboBoxDeviceType.SelectionChangeCommitted += new System.EventHandler(this.comboBoxDeviceType_SelectionChangeCommitted);
            // 
            // UserControlInstallation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.panelFileForms);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "UserControlInstallation";
            this.Size = new System.Drawing.Size(513, 646);
            this.panelFileForms.ResumeLayout(false);
            this.panelFileForms.PerformLayout();
            this.groupBoxInstallationFiles.ResumeLayout(false);
            this.groupBoxInstallationFiles.PerformLayout();
            this.groupBoxIOMForm.ResumeLayout(false);
            this.groupBoxIOMForm.PerformLayout();
            this.groupBoxIOMIndividualForm.ResumeLayout(false);
            this.groupBoxIOMIndividualForm.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
        #region designer
        /// <summary>
        /// Carries the device type text picked in the Device Type combo box to DeviceChangeRequest
        /// subscribers. The value is fixed when the object is built and can only be read.
        /// </summary>
        public class DeviceChangeEventArgs : EventArgs
        {
            private string _deviceRequest;

            public string DeviceRequest
            {
                get { return _deviceRequest; }
            }

            public DeviceChangeEventArgs(string deviceRequest)
            {
                this._deviceRequest = deviceRequest;
            }
        }
        #endregion

        /// <summary>
        /// Sets the application for the IOModule.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxIOMApp_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Stores the selected name as it is, without the folder prefix that the device
            // application name gets.
            _currentIOM.installationForm.applicationFileName = (string)comboBoxIOMApp.SelectedItem;
            string appText = _currentIOM.installationForm.applicationFileName;

            // The loader follows from the application name by an exact, case-sensitive match. The
            // two named HPI applications each get their own loader, and any other name, including
            // null when nothing is selected, gets the default loader.
            switch (appText)
            {
                case ("App-IOM-HPI-DSP.bin"):
                    {
                        textBoxIOMLoader.Text = "loader-iom-hpi-dsp.bin";
                        break;
                    }
                case ("App-IOM-HPI-MOT.bin"):
                    {
                        textBoxIOMLoader.Text = "loader-iom-hpi.bin";
                        break;
                    }
                default:
                    {
                        textBoxIOMLoader.Text = "Loader-IOM.bin";
                        break;
                    }
            } // End default case logic.

            // The loader name is read back from the text box after the switch, so the module's
            // stored loader matches what is shown.
            _currentIOM.installationForm.loaderFileName = textBoxIOMLoader.Text;
        }

        /// <summary>
        /// Resets the device's IO modules through SetIOMNodes, then checks every child node so that
        /// all of them are marked for installation. It then refreshes the panel for the tracked IO
        /// module and shows the device type again, as the Update overloads do.
        /// </summary>
        private void buttonIOMDefSetup_Click(object sender, EventArgs e)
        {
            // Set the IOMs to defaults on the selected device.
            _currentDevice.SetIOMNodes();

            // Set all device checkboxes to checked.
            foreach(object obj in _currentDevice.Nodes)
            {
                TreeNode node = obj as TreeNode;
                node.Checked = true;
            }

            // Update the panel handler.
            _panelHandler.UpdatePanel(_currentIOM, _currentDevInfo);

            // Update the device type combo box.
            UpdateDeviceTypeComboBoxDisplay(_currentDevice.DeviceType);
        }

        private void checkBoxFacDef_CheckedChanged(object sender, EventArgs e)
        {
            // Records the factory default choice on the current device, like the other device file
            // handlers.
            _currentDevice.installationForm.factoryDefaultFile = checkBoxFacDef.Checked;
        }
        #endregion

    }



}
