namespace FirmwareTool
{
    partial class FormFirmwareTool
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelFolders = new System.Windows.Forms.Panel();
            this.labelSetupFolder = new System.Windows.Forms.Label();
            this.textBoxSetupFolder = new System.Windows.Forms.TextBox();
            this.buttonSetupFolder = new System.Windows.Forms.Button();
            this.labelFirmwareFolder = new System.Windows.Forms.Label();
            this.textBoxFirmwareFolder = new System.Windows.Forms.TextBox();
            this.buttonFirmwareFolder = new System.Windows.Forms.Button();
            this.labelFirmwareFolderStdAlone = new System.Windows.Forms.Label();
            this.textBoxFirmwareFolderStdAlone = new System.Windows.Forms.TextBox();
            this.buttonFirmwareFolderStdAlone = new System.Windows.Forms.Button();
            this.buttonScan = new System.Windows.Forms.Button();
            this.buttonSaveConfig = new System.Windows.Forms.Button();
            this.buttonLoadConfig = new System.Windows.Forms.Button();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.treeViewDevices = new FirmwareTool.FixedTreeView();
            this.imageListDevices = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStripDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageInstallation = new System.Windows.Forms.TabPage();
            this.userControlInstallation = new FirmwareTool.Installation.UserControlInstallation();
            this.panelInstallationButtons = new System.Windows.Forms.Panel();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonFlagFiles = new System.Windows.Forms.Button();
            this.checkBoxForceLoader = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoRestart = new System.Windows.Forms.CheckBox();
            this.checkBoxNonLoopMode = new System.Windows.Forms.CheckBox();
            this.buttonInstall = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.tabPageRetrieval = new System.Windows.Forms.TabPage();
            this.userControlRetrieve = new FirmwareTool.Retrieval.UserControlRetrieve();
            this.panelRetrievalButtons = new System.Windows.Forms.Panel();
            this.buttonRetrieveSelectAll = new System.Windows.Forms.Button();
            this.buttonRetrieve = new System.Windows.Forms.Button();
            this.tabPageExport = new System.Windows.Forms.TabPage();
            this.treeViewExport = new System.Windows.Forms.TreeView();
            this.userControlExport = new FirmwareTool.Export.UserControlExport();
            this.panelExportButtons = new System.Windows.Forms.Panel();
            this.buttonExport = new System.Windows.Forms.Button();
            this.tabPageBIOS = new System.Windows.Forms.TabPage();
            this.checkBoxNetworkSettings = new System.Windows.Forms.CheckBox();
            this.panelLCS = new System.Windows.Forms.Panel();
            this.labelLCS = new System.Windows.Forms.Label();
            this.comboBoxLCS = new System.Windows.Forms.ComboBox();
            this.panelVlanPorts = new System.Windows.Forms.Panel();
            this.labelVlanPorts = new System.Windows.Forms.Label();
            this.checkBoxVlanPortA = new System.Windows.Forms.CheckBox();
            this.checkBoxVlanPortB = new System.Windows.Forms.CheckBox();
            this.checkBoxVlanPortC = new System.Windows.Forms.CheckBox();
            this.checkBoxVlanPortD = new System.Windows.Forms.CheckBox();
            this.panelEdgePorts = new System.Windows.Forms.Panel();
            this.labelEdgePorts = new System.Windows.Forms.Label();
            this.checkBoxEdgePortA = new System.Windows.Forms.CheckBox();
            this.checkBoxEdgePortB = new System.Windows.Forms.CheckBox();
            this.checkBoxEdgePortC = new System.Windows.Forms.CheckBox();
            this.checkBoxEdgePortD = new System.Windows.Forms.CheckBox();
            this.panelDebugMode = new System.Windows.Forms.Panel();
            this.labelDebugMode = new System.Windows.Forms.Label();
            this.comboBoxDebugMode = new System.Windows.Forms.ComboBox();
            this.panelDebugPorts = new System.Windows.Forms.Panel();
            this.labelDebugPorts = new System.Windows.Forms.Label();
            this.checkBoxDebugPortA = new System.Windows.Forms.CheckBox();
            this.checkBoxDebugPortB = new System.Windows.Forms.CheckBox();
            this.checkBoxDebugPortC = new System.Windows.Forms.CheckBox();
            this.checkBoxDebugPortD = new System.Windows.Forms.CheckBox();
            this.panelProtectCopy = new System.Windows.Forms.Panel();
            this.labelProtectCopy = new System.Windows.Forms.Label();
            this.comboBoxProtectCopy = new System.Windows.Forms.ComboBox();
            this.buttonGetBIOS = new System.Windows.Forms.Button();
            this.buttonSetBIOS = new System.Windows.Forms.Button();
            this.buttonBIOSLogin = new System.Windows.Forms.Button();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.progressBarInstall = new System.Windows.Forms.ProgressBar();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.folderBrowserDialogFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialogConfig = new System.Windows.Forms.OpenFileDialog();
            this.fileSystemWatcherExport = new System.IO.FileSystemWatcher();
            this.panelFolders.SuspendLayout();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.contextMenuStripDevice.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPageInstallation.SuspendLayout();
            this.panelInstallationButtons.SuspendLayout();
            this.tabPageRetrieval.SuspendLayout();
            this.panelRetrievalButtons.SuspendLayout();
            this.tabPageExport.SuspendLayout();
            this.panelExportButtons.SuspendLayout();
            this.tabPageBIOS.SuspendLayout();
            this.panelLCS.SuspendLayout();
            this.panelVlanPorts.SuspendLayout();
            this.panelEdgePorts.SuspendLayout();
            this.panelDebugMode.SuspendLayout();
            this.panelDebugPorts.SuspendLayout();
            this.panelProtectCopy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcherExport)).BeginInit();
            this.SuspendLayout();
            // 
            // panelFolders
            // 
            this.panelFolders.Controls.Add(this.labelSetupFolder);
            this.panelFolders.Controls.Add(this.textBoxSetupFolder);
            this.panelFolders.Controls.Add(this.buttonSetupFolder);
            this.panelFolders.Controls.Add(this.labelFirmwareFolder);
            this.panelFolders.Controls.Add(this.textBoxFirmwareFolder);
            this.panelFolders.Controls.Add(this.buttonFirmwareFolder);
            this.panelFolders.Controls.Add(this.labelFirmwareFolderStdAlone);
            this.panelFolders.Controls.Add(this.textBoxFirmwareFolderStdAlone);
            this.panelFolders.Controls.Add(this.buttonFirmwareFolderStdAlone);
            this.panelFolders.Controls.Add(this.buttonScan);
            this.panelFolders.Controls.Add(this.buttonSaveConfig);
            this.panelFolders.Controls.Add(this.buttonLoadConfig);
            this.panelFolders.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFolders.Location = new System.Drawing.Point(0, 0);
            this.panelFolders.Name = "panelFolders";
            this.panelFolders.Size = new System.Drawing.Size(984, 90);
            this.panelFolders.TabIndex = 0;
            // 
            // labelSetupFolder
            // 
            this.labelSetupFolder.AutoSize = true;
            this.labelSetupFolder.Location = new System.Drawing.Point(8, 10);
            this.labelSetupFolder.Name = "labelSetupFolder";
            this.labelSetupFolder.Size = new System.Drawing.Size(68, 13);
            this.labelSetupFolder.Text = "Setup Folder";
            // 
            // textBoxSetupFolder
            // 
            this.textBoxSetupFolder.Location = new System.Drawing.Point(160, 7);
            this.textBoxSetupFolder.Name = "textBoxSetupFolder";
            this.textBoxSetupFolder.ReadOnly = true;
            this.textBoxSetupFolder.Size = new System.Drawing.Size(480, 20);
            this.textBoxSetupFolder.TabIndex = 1;
            // 
            // buttonSetupFolder
            // 
            this.buttonSetupFolder.Location = new System.Drawing.Point(646, 5);
            this.buttonSetupFolder.Name = "buttonSetupFolder";
            this.buttonSetupFolder.Size = new System.Drawing.Size(75, 23);
            this.buttonSetupFolder.TabIndex = 2;
            this.buttonSetupFolder.Text = "Browse...";
            this.buttonSetupFolder.UseVisualStyleBackColor = true;
            this.buttonSetupFolder.Click += new System.EventHandler(this.buttonSetupFolder_Click);
            // 
            // labelFirmwareFolder
            // 
            this.labelFirmwareFolder.AutoSize = true;
            this.labelFirmwareFolder.Location = new System.Drawing.Point(8, 36);
            this.labelFirmwareFolder.Name = "labelFirmwareFolder";
            this.labelFirmwareFolder.Size = new System.Drawing.Size(82, 13);
            this.labelFirmwareFolder.Text = "Firmware Folder";
            // 
            // textBoxFirmwareFolder
            // 
            this.textBoxFirmwareFolder.Location = new System.Drawing.Point(160, 33);
            this.textBoxFirmwareFolder.Name = "textBoxFirmwareFolder";
            this.textBoxFirmwareFolder.ReadOnly = true;
            this.textBoxFirmwareFolder.Size = new System.Drawing.Size(480, 20);
            this.textBoxFirmwareFolder.TabIndex = 3;
            // 
            // buttonFirmwareFolder
            // 
            this.buttonFirmwareFolder.Location = new System.Drawing.Point(646, 31);
            this.buttonFirmwareFolder.Name = "buttonFirmwareFolder";
            this.buttonFirmwareFolder.Size = new System.Drawing.Size(75, 23);
            this.buttonFirmwareFolder.TabIndex = 4;
            this.buttonFirmwareFolder.Text = "Browse...";
            this.buttonFirmwareFolder.UseVisualStyleBackColor = true;
            this.buttonFirmwareFolder.Click += new System.EventHandler(this.buttonFirmwareFolder_Click);
            // 
            // labelFirmwareFolderStdAlone
            // 
            this.labelFirmwareFolderStdAlone.AutoSize = true;
            this.labelFirmwareFolderStdAlone.Location = new System.Drawing.Point(8, 62);
            this.labelFirmwareFolderStdAlone.Name = "labelFirmwareFolderStdAlone";
            this.labelFirmwareFolderStdAlone.Size = new System.Drawing.Size(146, 13);
            this.labelFirmwareFolderStdAlone.Text = "Stand-alone Firmware Folder";
            // 
            // textBoxFirmwareFolderStdAlone
            // 
            this.textBoxFirmwareFolderStdAlone.Location = new System.Drawing.Point(160, 59);
            this.textBoxFirmwareFolderStdAlone.Name = "textBoxFirmwareFolderStdAlone";
            this.textBoxFirmwareFolderStdAlone.ReadOnly = true;
            this.textBoxFirmwareFolderStdAlone.Size = new System.Drawing.Size(480, 20);
            this.textBoxFirmwareFolderStdAlone.TabIndex = 5;
            // 
            // buttonFirmwareFolderStdAlone
            // 
            this.buttonFirmwareFolderStdAlone.Location = new System.Drawing.Point(646, 57);
            this.buttonFirmwareFolderStdAlone.Name = "buttonFirmwareFolderStdAlone";
            this.buttonFirmwareFolderStdAlone.Size = new System.Drawing.Size(75, 23);
            this.buttonFirmwareFolderStdAlone.TabIndex = 6;
            this.buttonFirmwareFolderStdAlone.Text = "Browse...";
            this.buttonFirmwareFolderStdAlone.UseVisualStyleBackColor = true;
            this.buttonFirmwareFolderStdAlone.Click += new System.EventHandler(this.buttonFirmwareFolderStdAlone_Click);
            // 
            // buttonScan
            // 
            this.buttonScan.Location = new System.Drawing.Point(740, 5);
            this.buttonScan.Name = "buttonScan";
            this.buttonScan.Size = new System.Drawing.Size(130, 23);
            this.buttonScan.TabIndex = 7;
            this.buttonScan.Text = "Scan";
            this.buttonScan.UseVisualStyleBackColor = true;
            this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
            // 
            // buttonSaveConfig
            // 
            this.buttonSaveConfig.Location = new System.Drawing.Point(740, 31);
            this.buttonSaveConfig.Name = "buttonSaveConfig";
            this.buttonSaveConfig.Size = new System.Drawing.Size(130, 23);
            this.buttonSaveConfig.TabIndex = 8;
            this.buttonSaveConfig.Text = "Save Configuration";
            this.buttonSaveConfig.UseVisualStyleBackColor = true;
            this.buttonSaveConfig.Click += new System.EventHandler(this.buttonSaveConfig_Click);
            // 
            // buttonLoadConfig
            // 
            this.buttonLoadConfig.Location = new System.Drawing.Point(740, 57);
            this.buttonLoadConfig.Name = "buttonLoadConfig";
            this.buttonLoadConfig.Size = new System.Drawing.Size(130, 23);
            this.buttonLoadConfig.TabIndex = 9;
            this.buttonLoadConfig.Text = "Load Configuration...";
            this.buttonLoadConfig.UseVisualStyleBackColor = true;
            this.buttonLoadConfig.Click += new System.EventHandler(this.buttonLoadConfig_Click);
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 90);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Panel1.Controls.Add(this.treeViewDevices);
            this.splitContainerMain.Panel2.Controls.Add(this.tabControlMain);
            this.splitContainerMain.Size = new System.Drawing.Size(984, 450);
            this.splitContainerMain.SplitterDistance = 320;
            this.splitContainerMain.TabIndex = 10;
            // 
            // treeViewDevices
            // 
            this.treeViewDevices.CheckBoxes = true;
            this.treeViewDevices.ContextMenuStrip = this.contextMenuStripDevice;
            this.treeViewDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewDevices.HideSelection = false;
            this.treeViewDevices.ImageIndex = 0;
            this.treeViewDevices.ImageList = this.imageListDevices;
            this.treeViewDevices.Location = new System.Drawing.Point(0, 0);
            this.treeViewDevices.Name = "treeViewDevices";
            this.treeViewDevices.SelectedImageIndex = 0;
            this.treeViewDevices.ShowNodeToolTips = true;
            this.treeViewDevices.Size = new System.Drawing.Size(320, 450);
            this.treeViewDevices.TabIndex = 0;
            this.treeViewDevices.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDevices_AfterSelect);
            this.treeViewDevices.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewDevices_NodeMouseClick);
            // 
            // imageListDevices
            // 
            this.imageListDevices.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListDevices.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListDevices.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // contextMenuStripDevice
            // 
            this.contextMenuStripDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemProperties});
            this.contextMenuStripDevice.Name = "contextMenuStripDevice";
            this.contextMenuStripDevice.Size = new System.Drawing.Size(128, 26);
            // 
            // toolStripMenuItemProperties
            // 
            this.toolStripMenuItemProperties.Name = "toolStripMenuItemProperties";
            this.toolStripMenuItemProperties.Size = new System.Drawing.Size(127, 22);
            this.toolStripMenuItemProperties.Text = "Properties";
            this.toolStripMenuItemProperties.Click += new System.EventHandler(this.toolStripMenuItemProperties_Click);
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageInstallation);
            this.tabControlMain.Controls.Add(this.tabPageRetrieval);
            this.tabControlMain.Controls.Add(this.tabPageExport);
            this.tabControlMain.Controls.Add(this.tabPageBIOS);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(660, 450);
            this.tabControlMain.TabIndex = 0;
            // 
            // tabPageInstallation
            // 
            this.tabPageInstallation.AutoScroll = true;
            this.tabPageInstallation.Controls.Add(this.userControlInstallation);
            this.tabPageInstallation.Controls.Add(this.panelInstallationButtons);
            this.tabPageInstallation.Location = new System.Drawing.Point(4, 22);
            this.tabPageInstallation.Name = "tabPageInstallation";
            this.tabPageInstallation.Size = new System.Drawing.Size(652, 424);
            this.tabPageInstallation.TabIndex = 0;
            this.tabPageInstallation.Text = "Installation";
            this.tabPageInstallation.UseVisualStyleBackColor = true;
            // 
            // userControlInstallation
            // 
            this.userControlInstallation.Location = new System.Drawing.Point(0, 0);
            this.userControlInstallation.Name = "userControlInstallation";
            this.userControlInstallation.TabIndex = 0;
            this.userControlInstallation.DeviceChangeRequest += new System.EventHandler<FirmwareTool.Installation.UserControlInstallation.DeviceChangeEventArgs>(this.userControlInstallation_DeviceChangeRequest);
            // 
            // panelInstallationButtons
            // 
            this.panelInstallationButtons.Controls.Add(this.buttonSelectAll);
            this.panelInstallationButtons.Controls.Add(this.buttonFlagFiles);
            this.panelInstallationButtons.Controls.Add(this.checkBoxForceLoader);
            this.panelInstallationButtons.Controls.Add(this.checkBoxAutoRestart);
            this.panelInstallationButtons.Controls.Add(this.checkBoxNonLoopMode);
            this.panelInstallationButtons.Controls.Add(this.buttonInstall);
            this.panelInstallationButtons.Controls.Add(this.buttonStop);
            this.panelInstallationButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelInstallationButtons.Location = new System.Drawing.Point(512, 0);
            this.panelInstallationButtons.Name = "panelInstallationButtons";
            this.panelInstallationButtons.Size = new System.Drawing.Size(140, 424);
            this.panelInstallationButtons.TabIndex = 1;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Location = new System.Drawing.Point(6, 6);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(128, 23);
            this.buttonSelectAll.TabIndex = 0;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonFlagFiles
            // 
            this.buttonFlagFiles.Location = new System.Drawing.Point(6, 35);
            this.buttonFlagFiles.Name = "buttonFlagFiles";
            this.buttonFlagFiles.Size = new System.Drawing.Size(128, 23);
            this.buttonFlagFiles.TabIndex = 1;
            this.buttonFlagFiles.Text = "Flag Needed Files";
            this.buttonFlagFiles.UseVisualStyleBackColor = true;
            this.buttonFlagFiles.Click += new System.EventHandler(this.buttonFlagFiles_Click);
            // 
            // checkBoxForceLoader
            // 
            this.checkBoxForceLoader.AutoSize = true;
            this.checkBoxForceLoader.Location = new System.Drawing.Point(6, 70);
            this.checkBoxForceLoader.Name = "checkBoxForceLoader";
            this.checkBoxForceLoader.Size = new System.Drawing.Size(88, 17);
            this.checkBoxForceLoader.TabIndex = 2;
            this.checkBoxForceLoader.Text = "Force Loader";
            this.checkBoxForceLoader.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoRestart
            // 
            this.checkBoxAutoRestart.AutoSize = true;
            this.checkBoxAutoRestart.Location = new System.Drawing.Point(6, 93);
            this.checkBoxAutoRestart.Name = "checkBoxAutoRestart";
            this.checkBoxAutoRestart.Size = new System.Drawing.Size(85, 17);
            this.checkBoxAutoRestart.TabIndex = 3;
            this.checkBoxAutoRestart.Text = "Auto Restart";
            this.checkBoxAutoRestart.UseVisualStyleBackColor = true;
            // 
            // checkBoxNonLoopMode
            // 
            this.checkBoxNonLoopMode.AutoSize = true;
            this.checkBoxNonLoopMode.Location = new System.Drawing.Point(6, 116);
            this.checkBoxNonLoopMode.Name = "checkBoxNonLoopMode";
            this.checkBoxNonLoopMode.Size = new System.Drawing.Size(98, 17);
            this.checkBoxNonLoopMode.TabIndex = 4;
            this.checkBoxNonLoopMode.Text = "Non-Loop Mode";
            this.checkBoxNonLoopMode.UseVisualStyleBackColor = true;
            // 
            // buttonInstall
            // 
            this.buttonInstall.Location = new System.Drawing.Point(6, 145);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(128, 23);
            this.buttonInstall.TabIndex = 5;
            this.buttonInstall.Text = "Install";
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(6, 174);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(128, 23);
            this.buttonStop.TabIndex = 6;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // tabPageRetrieval
            // 
            this.tabPageRetrieval.AutoScroll = true;
            this.tabPageRetrieval.Controls.Add(this.userControlRetrieve);
            this.tabPageRetrieval.Controls.Add(this.panelRetrievalButtons);
            this.tabPageRetrieval.Location = new System.Drawing.Point(4, 22);
            this.tabPageRetrieval.Name = "tabPageRetrieval";
            this.tabPageRetrieval.Size = new System.Drawing.Size(652, 424);
            this.tabPageRetrieval.TabIndex = 1;
            this.tabPageRetrieval.Text = "Retrieval";
            this.tabPageRetrieval.UseVisualStyleBackColor = true;
            // 
            // userControlRetrieve
            // 
            this.userControlRetrieve.Location = new System.Drawing.Point(0, 0);
            this.userControlRetrieve.Name = "userControlRetrieve";
            this.userControlRetrieve.TabIndex = 0;
            // 
            // panelRetrievalButtons
            // 
            this.panelRetrievalButtons.Controls.Add(this.buttonRetrieveSelectAll);
            this.panelRetrievalButtons.Controls.Add(this.buttonRetrieve);
            this.panelRetrievalButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRetrievalButtons.Location = new System.Drawing.Point(512, 0);
            this.panelRetrievalButtons.Name = "panelRetrievalButtons";
            this.panelRetrievalButtons.Size = new System.Drawing.Size(140, 424);
            this.panelRetrievalButtons.TabIndex = 1;
            // 
            // buttonRetrieveSelectAll
            // 
            this.buttonRetrieveSelectAll.Location = new System.Drawing.Point(6, 6);
            this.buttonRetrieveSelectAll.Name = "buttonRetrieveSelectAll";
            this.buttonRetrieveSelectAll.Size = new System.Drawing.Size(128, 23);
            this.buttonRetrieveSelectAll.TabIndex = 0;
            this.buttonRetrieveSelectAll.Text = "Select All";
            this.buttonRetrieveSelectAll.UseVisualStyleBackColor = true;
            this.buttonRetrieveSelectAll.Click += new System.EventHandler(this.buttonRetrieveSelectAll_Click);
            // 
            // buttonRetrieve
            // 
            this.buttonRetrieve.Location = new System.Drawing.Point(6, 35);
            this.buttonRetrieve.Name = "buttonRetrieve";
            this.buttonRetrieve.Size = new System.Drawing.Size(128, 23);
            this.buttonRetrieve.TabIndex = 1;
            this.buttonRetrieve.Text = "Retrieve";
            this.buttonRetrieve.UseVisualStyleBackColor = true;
            this.buttonRetrieve.Click += new System.EventHandler(this.buttonRetrieve_Click);
            // 
            // tabPageExport
            // 
            this.tabPageExport.Controls.Add(this.userControlExport);
            this.tabPageExport.Controls.Add(this.treeViewExport);
            this.tabPageExport.Controls.Add(this.panelExportButtons);
            this.tabPageExport.Location = new System.Drawing.Point(4, 22);
            this.tabPageExport.Name = "tabPageExport";
            this.tabPageExport.Size = new System.Drawing.Size(652, 424);
            this.tabPageExport.TabIndex = 2;
            this.tabPageExport.Text = "Export";
            this.tabPageExport.UseVisualStyleBackColor = true;
            // 
            // treeViewExport
            // 
            this.treeViewExport.CheckBoxes = true;
            this.treeViewExport.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeViewExport.HideSelection = false;
            this.treeViewExport.Location = new System.Drawing.Point(0, 0);
            this.treeViewExport.Name = "treeViewExport";
            this.treeViewExport.Size = new System.Drawing.Size(200, 424);
            this.treeViewExport.TabIndex = 0;
            this.treeViewExport.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewExport_AfterSelect);
            this.treeViewExport.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewExport_AfterCheck);
            // 
            // userControlExport
            // 
            this.userControlExport.Location = new System.Drawing.Point(204, 0);
            this.userControlExport.Name = "userControlExport";
            this.userControlExport.TabIndex = 1;
            // 
            // panelExportButtons
            // 
            this.panelExportButtons.Controls.Add(this.buttonExport);
            this.panelExportButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelExportButtons.Location = new System.Drawing.Point(572, 0);
            this.panelExportButtons.Name = "panelExportButtons";
            this.panelExportButtons.Size = new System.Drawing.Size(80, 424);
            this.panelExportButtons.TabIndex = 2;
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(2, 6);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(75, 23);
            this.buttonExport.TabIndex = 0;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // tabPageBIOS
            // 
            this.tabPageBIOS.Controls.Add(this.checkBoxNetworkSettings);
            this.tabPageBIOS.Controls.Add(this.panelLCS);
            this.tabPageBIOS.Controls.Add(this.panelVlanPorts);
            this.tabPageBIOS.Controls.Add(this.panelEdgePorts);
            this.tabPageBIOS.Controls.Add(this.panelDebugMode);
            this.tabPageBIOS.Controls.Add(this.panelDebugPorts);
            this.tabPageBIOS.Controls.Add(this.panelProtectCopy);
            this.tabPageBIOS.Controls.Add(this.buttonGetBIOS);
            this.tabPageBIOS.Controls.Add(this.buttonSetBIOS);
            this.tabPageBIOS.Controls.Add(this.buttonBIOSLogin);
            this.tabPageBIOS.Location = new System.Drawing.Point(4, 22);
            this.tabPageBIOS.Name = "tabPageBIOS";
            this.tabPageBIOS.Size = new System.Drawing.Size(652, 424);
            this.tabPageBIOS.TabIndex = 3;
            this.tabPageBIOS.Text = "BIOS";
            this.tabPageBIOS.UseVisualStyleBackColor = true;
            // 
            // checkBoxNetworkSettings
            // 
            this.checkBoxNetworkSettings.AutoSize = true;
            this.checkBoxNetworkSettings.Location = new System.Drawing.Point(10, 10);
            this.checkBoxNetworkSettings.Name = "checkBoxNetworkSettings";
            this.checkBoxNetworkSettings.Size = new System.Drawing.Size(106, 17);
            this.checkBoxNetworkSettings.TabIndex = 0;
            this.checkBoxNetworkSettings.Text = "Network Settings";
            this.checkBoxNetworkSettings.UseVisualStyleBackColor = true;
            this.checkBoxNetworkSettings.CheckedChanged += new System.EventHandler(this.checkBoxNetworkSettings_CheckedChanged);
            // 
            // panelLCS
            // 
            this.panelLCS.Controls.Add(this.labelLCS);
            this.panelLCS.Controls.Add(this.comboBoxLCS);
            this.panelLCS.Enabled = false;
            this.panelLCS.Location = new System.Drawing.Point(10, 35);
            this.panelLCS.Name = "panelLCS";
            this.panelLCS.Size = new System.Drawing.Size(400, 30);
            this.panelLCS.TabIndex = 1;
            // 
            // labelLCS
            // 
            this.labelLCS.AutoSize = true;
            this.labelLCS.Location = new System.Drawing.Point(3, 8);
            this.labelLCS.Name = "labelLCS";
            this.labelLCS.Size = new System.Drawing.Size(105, 13);
            this.labelLCS.Text = "Long Cable Support";
            // 
            // comboBoxLCS
            // 
            this.comboBoxLCS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLCS.Items.AddRange(new object[] {
            "False",
            "True"});
            this.comboBoxLCS.Location = new System.Drawing.Point(140, 4);
            this.comboBoxLCS.Name = "comboBoxLCS";
            this.comboBoxLCS.Size = new System.Drawing.Size(150, 21);
            this.comboBoxLCS.TabIndex = 0;
            this.comboBoxLCS.SelectedIndexChanged += new System.EventHandler(this.comboBoxLCS_SelectedIndexChanged);
            // 
            // panelVlanPorts
            // 
            this.panelVlanPorts.Controls.Add(this.labelVlanPorts);
            this.panelVlanPorts.Controls.Add(this.checkBoxVlanPortA);
            this.panelVlanPorts.Controls.Add(this.checkBoxVlanPortB);
            this.panelVlanPorts.Controls.Add(this.checkBoxVlanPortC);
            this.panelVlanPorts.Controls.Add(this.checkBoxVlanPortD);
            this.panelVlanPorts.Enabled = false;
            this.panelVlanPorts.Location = new System.Drawing.Point(10, 70);
            this.panelVlanPorts.Name = "panelVlanPorts";
            this.panelVlanPorts.Size = new System.Drawing.Size(400, 30);
            this.panelVlanPorts.TabIndex = 2;
            // 
            // labelVlanPorts
            // 
            this.labelVlanPorts.AutoSize = true;
            this.labelVlanPorts.Location = new System.Drawing.Point(3, 8);
            this.labelVlanPorts.Name = "labelVlanPorts";
            this.labelVlanPorts.Size = new System.Drawing.Size(62, 13);
            this.labelVlanPorts.Text = "VLAN Ports";
            // 
            // checkBoxVlanPortA
            // 
            this.checkBoxVlanPortA.AutoSize = true;
            this.checkBoxVlanPortA.Location = new System.Drawing.Point(140, 6);
            this.checkBoxVlanPortA.Name = "checkBoxVlanPortA";
            this.checkBoxVlanPortA.Size = new System.Drawing.Size(33, 17);
            this.checkBoxVlanPortA.TabIndex = 0;
            this.checkBoxVlanPortA.Text = "A";
            this.checkBoxVlanPortA.UseVisualStyleBackColor = true;
            this.checkBoxVlanPortA.CheckedChanged += new System.EventHandler(this.checkBoxVlanPort_CheckedChanged);
            // 
            // checkBoxVlanPortB
            // 
            this.checkBoxVlanPortB.AutoSize = true;
            this.checkBoxVlanPortB.Location = new System.Drawing.Point(190, 6);
            this.checkBoxVlanPortB.Name = "checkBoxVlanPortB";
            this.checkBoxVlanPortB.Size = new System.Drawing.Size(33, 17);
            this.checkBoxVlanPortB.TabIndex = 1;
            this.checkBoxVlanPortB.Text = "B";
            this.checkBoxVlanPortB.UseVisualStyleBackColor = true;
            this.checkBoxVlanPortB.CheckedChanged += new System.EventHandler(this.checkBoxVlanPort_CheckedChanged);
            // 
            // checkBoxVlanPortC
            // 
            this.checkBoxVlanPortC.AutoSize = true;
            this.checkBoxVlanPortC.Location = new System.Drawing.Point(240, 6);
            this.checkBoxVlanPortC.Name = "checkBoxVlanPortC";
            this.checkBoxVlanPortC.Size = new System.Drawing.Size(33, 17);
            this.checkBoxVlanPortC.TabIndex = 2;
            this.checkBoxVlanPortC.Text = "C";
            this.checkBoxVlanPortC.UseVisualStyleBackColor = true;
            this.checkBoxVlanPortC.CheckedChanged += new System.EventHandler(this.checkBoxVlanPort_CheckedChanged);
            // 
            // checkBoxVlanPortD
            // 
            this.checkBoxVlanPortD.AutoSize = true;
            this.checkBoxVlanPortD.Location = new System.Drawing.Point(290, 6);
            this.checkBoxVlanPortD.Name = "checkBoxVlanPortD";
            this.checkBoxVlanPortD.Size = new System.Drawing.Size(34, 17);
            this.checkBoxVlanPortD.TabIndex = 3;
            this.checkBoxVlanPortD.Text = "D";
            this.checkBoxVlanPortD.UseVisualStyleBackColor = true;
            this.checkBoxVlanPortD.CheckedChanged += new System.EventHandler(this.checkBoxVlanPort_CheckedChanged);
            // 
            // panelEdgePorts
            // 
            this.panelEdgePorts.Controls.Add(this.labelEdgePorts);
            this.panelEdgePorts.Controls.Add(this.checkBoxEdgePortA);
            this.panelEdgePorts.Controls.Add(this.checkBoxEdgePortB);
            this.panelEdgePorts.Controls.Add(this.checkBoxEdgePortC);
            this.panelEdgePorts.Controls.Add(this.checkBoxEdgePortD);
            this.panelEdgePorts.Enabled = false;
            this.panelEdgePorts.Location = new System.Drawing.Point(10, 105);
            this.panelEdgePorts.Name = "panelEdgePorts";
            this.panelEdgePorts.Size = new System.Drawing.Size(400, 30);
            this.panelEdgePorts.TabIndex = 3;
            // 
            // labelEdgePorts
            // 
            this.labelEdgePorts.AutoSize = true;
            this.labelEdgePorts.Location = new System.Drawing.Point(3, 8);
            this.labelEdgePorts.Name = "labelEdgePorts";
            this.labelEdgePorts.Size = new System.Drawing.Size(59, 13);
            this.labelEdgePorts.Text = "Edge Ports";
            // 
            // checkBoxEdgePortA
            // 
            this.checkBoxEdgePortA.AutoSize = true;
            this.checkBoxEdgePortA.Location = new System.Drawing.Point(140, 6);
            this.checkBoxEdgePortA.Name = "checkBoxEdgePortA";
            this.checkBoxEdgePortA.Size = new System.Drawing.Size(33, 17);
            this.checkBoxEdgePortA.TabIndex = 0;
            this.checkBoxEdgePortA.Text = "A";
            this.checkBoxEdgePortA.UseVisualStyleBackColor = true;
            this.checkBoxEdgePortA.CheckedChanged += new System.EventHandler(this.checkBoxEdgePort_CheckedChanged);
            // 
            // checkBoxEdgePortB
            // 
            this.checkBoxEdgePortB.AutoSize = true;
            this.checkBoxEdgePortB.Location = new System.Drawing.Point(190, 6);
            this.checkBoxEdgePortB.Name = "checkBoxEdgePortB";
            this.checkBoxEdgePortB.Size = new System.Drawing.Size(33, 17);
            this.checkBoxEdgePortB.TabIndex = 1;
            this.checkBoxEdgePortB.Text = "B";
            this.checkBoxEdgePortB.UseVisualStyleBackColor = true;
            this.checkBoxEdgePortB.CheckedChanged += new System.EventHandler(this.checkBoxEdgePort_CheckedChanged);
            // 
            // checkBoxEdgePortC
            // 
            this.checkBoxEdgePortC.AutoSize = true;
            this.checkBoxEdgePortC.Location = new System.Drawing.Point(240, 6);
            this.checkBoxEdgePortC.Name = "checkBoxEdgePortC";
            this.checkBoxEdgePortC.Size = new System.Drawing.Size(33, 17);
            this.checkBoxEdgePortC.TabIndex = 2;
            this.checkBoxEdgePortC.Text = "C";
            this.checkBoxEdgePortC.UseVisualStyleBackColor = true;
            this.checkBoxEdgePortC.CheckedChanged += new System.EventHandler(this.checkBoxEdgePort_CheckedChanged);
            // 
            // checkBoxEdgePortD
            // 
            this.checkBoxEdgePortD.AutoSize = true;
            this.checkBoxEdgePortD.Location = new System.Drawing.Point(290, 6);
            this.checkBoxEdgePortD.Name = "checkBoxEdgePortD";
            this.checkBoxEdgePortD.Size = new System.Drawing.Size(34, 17);
            this.checkBoxEdgePortD.TabIndex = 3;
            this.checkBoxEdgePortD.Text = "D";
            this.checkBoxEdgePortD.UseVisualStyleBackColor = true;
            this.checkBoxEdgePortD.CheckedChanged += new System.EventHandler(this.checkBoxEdgePort_CheckedChanged);
            // 
            // panelDebugMode
            // 
            this.panelDebugMode.Controls.Add(this.labelDebugMode);
            this.panelDebugMode.Controls.Add(this.comboBoxDebugMode);
            this.panelDebugMode.Enabled = false;
            this.panelDebugMode.Location = new System.Drawing.Point(10, 150);
            this.panelDebugMode.Name = "panelDebugMode";
            this.panelDebugMode.Size = new System.Drawing.Size(400, 30);
            this.panelDebugMode.TabIndex = 4;
            this.panelDebugMode.Visible = false;
            // 
            // labelDebugMode
            // 
            this.labelDebugMode.AutoSize = true;
            this.labelDebugMode.Location = new System.Drawing.Point(3, 8);
            this.labelDebugMode.Name = "labelDebugMode";
            this.labelDebugMode.Size = new System.Drawing.Size(69, 13);
            this.labelDebugMode.Text = "Debug Mode";
            // 
            // comboBoxDebugMode
            // 
            this.comboBoxDebugMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDebugMode.Items.AddRange(new object[] {
            "None",
            "Serial ComPort",
            "CPU JTAG"});
            this.comboBoxDebugMode.Location = new System.Drawing.Point(140, 4);
            this.comboBoxDebugMode.Name = "comboBoxDebugMode";
            this.comboBoxDebugMode.Size = new System.Drawing.Size(150, 21);
            this.comboBoxDebugMode.TabIndex = 0;
            this.comboBoxDebugMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxDebugMode_SelectedIndexChanged);
            // 
            // panelDebugPorts
            // 
            this.panelDebugPorts.Controls.Add(this.labelDebugPorts);
            this.panelDebugPorts.Controls.Add(this.checkBoxDebugPortA);
            this.panelDebugPorts.Controls.Add(this.checkBoxDebugPortB);
            this.panelDebugPorts.Controls.Add(this.checkBoxDebugPortC);
            this.panelDebugPorts.Controls.Add(this.checkBoxDebugPortD);
            this.panelDebugPorts.Enabled = false;
            this.panelDebugPorts.Location = new System.Drawing.Point(10, 185);
            this.panelDebugPorts.Name = "panelDebugPorts";
            this.panelDebugPorts.Size = new System.Drawing.Size(400, 30);
            this.panelDebugPorts.TabIndex = 5;
            this.panelDebugPorts.Visible = false;
            // 
            // labelDebugPorts
            // 
            this.labelDebugPorts.AutoSize = true;
            this.labelDebugPorts.Location = new System.Drawing.Point(3, 8);
            this.labelDebugPorts.Name = "labelDebugPorts";
            this.labelDebugPorts.Size = new System.Drawing.Size(65, 13);
            this.labelDebugPorts.Text = "Debug Ports";
            // 
            // checkBoxDebugPortA
            // 
            this.checkBoxDebugPortA.AutoSize = true;
            this.checkBoxDebugPortA.Location = new System.Drawing.Point(140, 6);
            this.checkBoxDebugPortA.Name = "checkBoxDebugPortA";
            this.checkBoxDebugPortA.Size = new System.Drawing.Size(33, 17);
            this.checkBoxDebugPortA.TabIndex = 0;
            this.checkBoxDebugPortA.Text = "A";
            this.checkBoxDebugPortA.UseVisualStyleBackColor = true;
            this.checkBoxDebugPortA.CheckedChanged += new System.EventHandler(this.checkBoxDebugPort_CheckedChanged);
            // 
            // checkBoxDebugPortB
            // 
            this.checkBoxDebugPortB.AutoSize = true;
            this.checkBoxDebugPortB.Location = new System.Drawing.Point(190, 6);
            this.checkBoxDebugPortB.Name = "checkBoxDebugPortB";
            this.checkBoxDebugPortB.Size = new System.Drawing.Size(33, 17);
            this.checkBoxDebugPortB.TabIndex = 1;
            this.checkBoxDebugPortB.Text = "B";
            this.checkBoxDebugPortB.UseVisualStyleBackColor = true;
            this.checkBoxDebugPortB.CheckedChanged += new System.EventHandler(this.checkBoxDebugPort_CheckedChanged);
            // 
            // checkBoxDebugPortC
            // 
            this.checkBoxDebugPortC.AutoSize = true;
            this.checkBoxDebugPortC.Location = new System.Drawing.Point(240, 6);
            this.checkBoxDebugPortC.Name = "checkBoxDebugPortC";
            this.checkBoxDebugPortC.Size = new System.Drawing.Size(33, 17);
            this.checkBoxDebugPortC.TabIndex = 2;
            this.checkBoxDebugPortC.Text = "C";
            this.checkBoxDebugPortC.UseVisualStyleBackColor = true;
            this.checkBoxDebugPortC.CheckedChanged += new System.EventHandler(this.checkBoxDebugPort_CheckedChanged);
            // 
            // checkBoxDebugPortD
            // 
            this.checkBoxDebugPortD.AutoSize = true;
            this.checkBoxDebugPortD.Location = new System.Drawing.Point(290, 6);
            this.checkBoxDebugPortD.Name = "checkBoxDebugPortD";
            this.checkBoxDebugPortD.Size = new System.Drawing.Size(34, 17);
            this.checkBoxDebugPortD.TabIndex = 3;
            this.checkBoxDebugPortD.Text = "D";
            this.checkBoxDebugPortD.UseVisualStyleBackColor = true;
            this.checkBoxDebugPortD.CheckedChanged += new System.EventHandler(this.checkBoxDebugPort_CheckedChanged);
            // 
            // panelProtectCopy
            // 
            this.panelProtectCopy.Controls.Add(this.labelProtectCopy);
            this.panelProtectCopy.Controls.Add(this.comboBoxProtectCopy);
            this.panelProtectCopy.Enabled = false;
            this.panelProtectCopy.Location = new System.Drawing.Point(10, 220);
            this.panelProtectCopy.Name = "panelProtectCopy";
            this.panelProtectCopy.Size = new System.Drawing.Size(400, 30);
            this.panelProtectCopy.TabIndex = 6;
            // 
            // labelProtectCopy
            // 
            this.labelProtectCopy.AutoSize = true;
            this.labelProtectCopy.Location = new System.Drawing.Point(3, 8);
            this.labelProtectCopy.Name = "labelProtectCopy";
            this.labelProtectCopy.Size = new System.Drawing.Size(85, 13);
            this.labelProtectCopy.Text = "Copy Protection";
            // 
            // comboBoxProtectCopy
            // 
            this.comboBoxProtectCopy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxProtectCopy.Items.AddRange(new object[] {
            "None",
            "CalvaTra"});
            this.comboBoxProtectCopy.Location = new System.Drawing.Point(140, 4);
            this.comboBoxProtectCopy.Name = "comboBoxProtectCopy";
            this.comboBoxProtectCopy.Size = new System.Drawing.Size(150, 21);
            this.comboBoxProtectCopy.TabIndex = 0;
            this.comboBoxProtectCopy.SelectedIndexChanged += new System.EventHandler(this.comboBoxProtectCopy_SelectedIndexChanged);
            // 
            // buttonGetBIOS
            // 
            this.buttonGetBIOS.Location = new System.Drawing.Point(10, 265);
            this.buttonGetBIOS.Name = "buttonGetBIOS";
            this.buttonGetBIOS.Size = new System.Drawing.Size(100, 23);
            this.buttonGetBIOS.TabIndex = 7;
            this.buttonGetBIOS.Text = "Get BIOS";
            this.buttonGetBIOS.UseVisualStyleBackColor = true;
            this.buttonGetBIOS.Click += new System.EventHandler(this.buttonGetBIOS_Click);
            // 
            // buttonSetBIOS
            // 
            this.buttonSetBIOS.Location = new System.Drawing.Point(116, 265);
            this.buttonSetBIOS.Name = "buttonSetBIOS";
            this.buttonSetBIOS.Size = new System.Drawing.Size(100, 23);
            this.buttonSetBIOS.TabIndex = 8;
            this.buttonSetBIOS.Text = "Set BIOS";
            this.buttonSetBIOS.UseVisualStyleBackColor = true;
            this.buttonSetBIOS.Click += new System.EventHandler(this.buttonSetBIOS_Click);
            // 
            // buttonBIOSLogin
            // 
            this.buttonBIOSLogin.Location = new System.Drawing.Point(222, 265);
            this.buttonBIOSLogin.Name = "buttonBIOSLogin";
            this.buttonBIOSLogin.Size = new System.Drawing.Size(100, 23);
            this.buttonBIOSLogin.TabIndex = 9;
            this.buttonBIOSLogin.Text = "BIOS Login...";
            this.buttonBIOSLogin.UseVisualStyleBackColor = true;
            this.buttonBIOSLogin.Click += new System.EventHandler(this.buttonBIOSLogin_Click);
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBoxStatus.Location = new System.Drawing.Point(0, 540);
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new System.Drawing.Size(984, 20);
            this.textBoxStatus.TabIndex = 11;
            // 
            // progressBarInstall
            // 
            this.progressBarInstall.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBarInstall.Location = new System.Drawing.Point(0, 560);
            this.progressBarInstall.Name = "progressBarInstall";
            this.progressBarInstall.Size = new System.Drawing.Size(984, 16);
            this.progressBarInstall.TabIndex = 12;
            // 
            // textBoxLog
            // 
            this.textBoxLog.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBoxLog.Location = new System.Drawing.Point(0, 576);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(984, 120);
            this.textBoxLog.TabIndex = 13;
            // 
            // openFileDialogConfig
            // 
            this.openFileDialogConfig.Filter = "Configuration files (*.xml)|*.xml";
            // 
            // fileSystemWatcherExport
            // 
            this.fileSystemWatcherExport.EnableRaisingEvents = false;
            this.fileSystemWatcherExport.IncludeSubdirectories = true;
            this.fileSystemWatcherExport.SynchronizingObject = this;
            this.fileSystemWatcherExport.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcherExport_Changed);
            this.fileSystemWatcherExport.Created += new System.IO.FileSystemEventHandler(this.fileSystemWatcherExport_Created);
            this.fileSystemWatcherExport.Deleted += new System.IO.FileSystemEventHandler(this.fileSystemWatcherExport_Deleted);
            this.fileSystemWatcherExport.Renamed += new System.IO.RenamedEventHandler(this.fileSystemWatcherExport_Renamed);
            // 
            // FormFirmwareTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 696);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.panelFolders);
            this.Controls.Add(this.textBoxStatus);
            this.Controls.Add(this.progressBarInstall);
            this.Controls.Add(this.textBoxLog);
            this.Name = "FormFirmwareTool";
            this.Text = "Firmware Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormFirmwareTool_FormClosing);
            this.Load += new System.EventHandler(this.FormFirmwareTool_Load);
            this.panelFolders.ResumeLayout(false);
            this.panelFolders.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.contextMenuStripDevice.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageInstallation.ResumeLayout(false);
            this.panelInstallationButtons.ResumeLayout(false);
            this.panelInstallationButtons.PerformLayout();
            this.tabPageRetrieval.ResumeLayout(false);
            this.panelRetrievalButtons.ResumeLayout(false);
            this.tabPageExport.ResumeLayout(false);
            this.panelExportButtons.ResumeLayout(false);
            this.tabPageBIOS.ResumeLayout(false);
            this.tabPageBIOS.PerformLayout();
            this.panelLCS.ResumeLayout(false);
            this.panelLCS.PerformLayout();
            this.panelVlanPorts.ResumeLayout(false);
            this.panelVlanPorts.PerformLayout();
            this.panelEdgePorts.ResumeLayout(false);
            this.panelEdgePorts.PerformLayout();
            this.panelDebugMode.ResumeLayout(false);
            this.panelDebugMode.PerformLayout();
            this.panelDebugPorts.ResumeLayout(false);
            this.panelDebugPorts.PerformLayout();
            this.panelProtectCopy.ResumeLayout(false);
            this.panelProtectCopy.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcherExport)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panelFolders;
        private System.Windows.Forms.Label labelSetupFolder;
        private System.Windows.Forms.TextBox textBoxSetupFolder;
        private System.Windows.Forms.Button buttonSetupFolder;
        private System.Windows.Forms.Label labelFirmwareFolder;
        private System.Windows.Forms.TextBox textBoxFirmwareFolder;
        private System.Windows.Forms.Button buttonFirmwareFolder;
        private System.Windows.Forms.Label labelFirmwareFolderStdAlone;
        private System.Windows.Forms.TextBox textBoxFirmwareFolderStdAlone;
        private System.Windows.Forms.Button buttonFirmwareFolderStdAlone;
        private System.Windows.Forms.Button buttonScan;
        private System.Windows.Forms.Button buttonSaveConfig;
        private System.Windows.Forms.Button buttonLoadConfig;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private FirmwareTool.FixedTreeView treeViewDevices;
        private System.Windows.Forms.ImageList imageListDevices;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDevice;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemProperties;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPageInstallation;
        private FirmwareTool.Installation.UserControlInstallation userControlInstallation;
        private System.Windows.Forms.Panel panelInstallationButtons;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonFlagFiles;
        private System.Windows.Forms.CheckBox checkBoxForceLoader;
        private System.Windows.Forms.CheckBox checkBoxAutoRestart;
        private System.Windows.Forms.CheckBox checkBoxNonLoopMode;
        private System.Windows.Forms.Button buttonInstall;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.TabPage tabPageRetrieval;
        private FirmwareTool.Retrieval.UserControlRetrieve userControlRetrieve;
        private System.Windows.Forms.Panel panelRetrievalButtons;
        private System.Windows.Forms.Button buttonRetrieveSelectAll;
        private System.Windows.Forms.Button buttonRetrieve;
        private System.Windows.Forms.TabPage tabPageExport;
        private System.Windows.Forms.TreeView treeViewExport;
        private FirmwareTool.Export.UserControlExport userControlExport;
        private System.Windows.Forms.Panel panelExportButtons;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.TabPage tabPageBIOS;
        private System.Windows.Forms.CheckBox checkBoxNetworkSettings;
        private System.Windows.Forms.Panel panelLCS;
        private System.Windows.Forms.Label labelLCS;
        private System.Windows.Forms.ComboBox comboBoxLCS;
        private System.Windows.Forms.Panel panelVlanPorts;
        private System.Windows.Forms.Label labelVlanPorts;
        private System.Windows.Forms.CheckBox checkBoxVlanPortA;
        private System.Windows.Forms.CheckBox checkBoxVlanPortB;
        private System.Windows.Forms.CheckBox checkBoxVlanPortC;
        private System.Windows.Forms.CheckBox checkBoxVlanPortD;
        private System.Windows.Forms.Panel panelEdgePorts;
        private System.Windows.Forms.Label labelEdgePorts;
        private System.Windows.Forms.CheckBox checkBoxEdgePortA;
        private System.Windows.Forms.CheckBox checkBoxEdgePortB;
        private System.Windows.Forms.CheckBox checkBoxEdgePortC;
        private System.Windows.Forms.CheckBox checkBoxEdgePortD;
        private System.Windows.Forms.Panel panelDebugMode;
        private System.Windows.Forms.Label labelDebugMode;
        private System.Windows.Forms.ComboBox comboBoxDebugMode;
        private System.Windows.Forms.Panel panelDebugPorts;
        private System.Windows.Forms.Label labelDebugPorts;
        private System.Windows.Forms.CheckBox checkBoxDebugPortA;
        private System.Windows.Forms.CheckBox checkBoxDebugPortB;
        private System.Windows.Forms.CheckBox checkBoxDebugPortC;
        private System.Windows.Forms.CheckBox checkBoxDebugPortD;
        private System.Windows.Forms.Panel panelProtectCopy;
        private System.Windows.Forms.Label labelProtectCopy;
        private System.Windows.Forms.ComboBox comboBoxProtectCopy;
        private System.Windows.Forms.Button buttonGetBIOS;
        private System.Windows.Forms.Button buttonSetBIOS;
        private System.Windows.Forms.Button buttonBIOSLogin;
        private System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.ProgressBar progressBarInstall;
        private System.Windows.Forms.TextBox textBoxLog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogFolder;
        private System.Windows.Forms.OpenFileDialog openFileDialogConfig;
        private System.IO.FileSystemWatcher fileSystemWatcherExport;
    }
}
