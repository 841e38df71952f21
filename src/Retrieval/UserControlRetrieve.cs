/*
 * A Windows Forms control with three matching sections (retain binary, factory defaults, log
 * file). Each section lets the user tick retrieval and pick a destination folder for the currently
 * selected device node. Check boxes and folder dialogs write straight into the node's
 * retrieveForm, then a RetrievalPanelHandler redraws the sections from that node. Callers must
 * pass a node through UpdatePanel before any handler fires, since every handler reads
 * _currentDevice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace FirmwareTool.Retrieval
{
    public class UserControlRetrieve: UserControl
    {
        public string SetupFolder { get; set; }




        /// <summary>
        /// Created in the constructor and given the three control groups once; after that it only
        /// receives device nodes to refresh the view from.
        /// </summary>
        private RetrievalPanelHandler _panelHandler;

        /// <summary>
        /// Set only by UpdatePanel; stays null until then, and each handler below dereferences it
        /// without a check.
        /// </summary>
        private PraxisDeviceNode _currentDevice;

        private IContainer components;
        private Panel panelRetrieval;
        private GroupBox groupBoxFacDefRetrieval;
        private CheckBox checkBoxFacDef;
        private TextBox textBoxFacDefDest;
        private Button buttonFacDefDest;
        private GroupBox groupBoxLogRetrieval;
        private CheckBox checkBoxLogRetrieval;
        private TextBox textBoxLogDestination;
        private Button buttonLogDestination;
        private GroupBox groupBoxRetBinRetrieval;
        private CheckBox checkBoxRetBin;
        private TextBox textBoxRetBinDest;
        private Button buttonRetBinDest;
        private FolderBrowserDialog folderBrowserDialogFacDefDest;
        private FolderBrowserDialog folderBrowserDialogLogFileDest;
        private FolderBrowserDialog folderBrowserDialogRetBinDestination;

        /// <summary>
        /// InitializeComponent must come first so the controls exist before AssignPanelHandlers
        /// copies references to them into the groups.
        /// </summary>
        public UserControlRetrieve()
        {
            InitializeComponent();

            _panelHandler = new RetrievalPanelHandler();
            AssignPanelHandlers();
        }













        /// <summary>
        /// Copies the box state into one flag on the node's retrieveForm; the two handlers below do
        /// the same for their own flags.
        /// </summary>
        private void checkBoxRetBin_CheckedChanged(object sender, EventArgs e)
        {
            _currentDevice.retrieveForm.retrieveRetainBinary = checkBoxRetBin.Checked;
        }




        private void checkBoxFacDef_CheckedChanged(object sender, EventArgs e)
        {
            _currentDevice.retrieveForm.FactoryDefaultFile = checkBoxFacDef.Checked;
        }




        private void checkBoxLogRetrieval_CheckedChanged(object sender, EventArgs e)
        {
            _currentDevice.retrieveForm.retrieveLogFile = checkBoxLogRetrieval.Checked;
        }






        /// <summary>
        /// Reuses the dialog's HelpRequest handler by calling it directly; that handler ignores
        /// sender and e, so passing the button is harmless.
        /// </summary>
        private void buttonRetBinDest_Click(object sender, EventArgs e)
        {
            folderBrowserDialogRetBinDestination_HelpRequest(buttonRetBinDest, e);
        }





        private void buttonFacDefDest_Click(object sender, EventArgs e)
        {
            folderBrowserDialogFacDefDest_HelpRequest(buttonFacDefDest, e);
        }






        private void buttonLogDestination_Click(object sender, EventArgs e)
        {
            folderBrowserDialogLogFileDest_HelpRequest(buttonLogDestination, e);
        }




        /// <summary>
        /// Only OK stores SelectedPath; on cancel the previous destination is kept. The refresh
        /// runs either way, so the panel always re-reads the node.
        /// </summary>
        private void folderBrowserDialogFacDefDest_HelpRequest(object sender, EventArgs e)
        {
            if (folderBrowserDialogFacDefDest.ShowDialog() == DialogResult.OK)
            {
                _currentDevice.retrieveForm.FactoryDefaultDestination = folderBrowserDialogFacDefDest.SelectedPath;
            }
            _panelHandler.UpdateRetrievePanel(_currentDevice);
        }



        private void folderBrowserDialogLogFileDest_HelpRequest(object sender, EventArgs e)
        {
            if (folderBrowserDialogLogFileDest.ShowDialog() == DialogResult.OK)
            {
                _currentDevice.retrieveForm.logFileDestination = folderBrowserDialogLogFileDest.SelectedPath;
            }
            _panelHandler.UpdateRetrievePanel(_currentDevice);
        }




        private void folderBrowserDialogRetBinDestination_HelpRequest(object sender, EventArgs e)
        {
            if (folderBrowserDialogRetBinDestination.ShowDialog() == DialogResult.OK)
            {
                _currentDevice.retrieveForm.retainBinaryDestination = folderBrowserDialogRetBinDestination.SelectedPath;
            }
            _panelHandler.UpdateRetrievePanel(_currentDevice);
        }






        /// <summary>
        /// Bundles each section's check box, its CheckedChanged handler, destination text box and
        /// enclosing group box, then passes each bundle by reference to the handler's matching
        /// setter.
        /// </summary>
        private void AssignPanelHandlers()
        {
            RetrievePanelGroups retainBin = new RetrievePanelGroups();
            retainBin.inputCheckBox = checkBoxRetBin;
            retainBin.checkBoxHandler = this.checkBoxRetBin_CheckedChanged;
            retainBin.inputFileControl = textBoxRetBinDest;
            retainBin.memberPanel = groupBoxRetBinRetrieval;

            RetrievePanelGroups facDef = new RetrievePanelGroups();
            facDef.inputCheckBox = checkBoxFacDef;
            facDef.checkBoxHandler = this.checkBoxFacDef_CheckedChanged;
            facDef.inputFileControl = textBoxFacDefDest;
            facDef.memberPanel = groupBoxFacDefRetrieval;

            RetrievePanelGroups logFile = new RetrievePanelGroups();
            logFile.inputCheckBox = checkBoxLogRetrieval;
            logFile.checkBoxHandler = this.checkBoxLogRetrieval_CheckedChanged;
            logFile.inputFileControl = textBoxLogDestination;
            logFile.memberPanel = groupBoxLogRetrieval;

            _panelHandler.SetRetainBinGroup(ref retainBin);
            _panelHandler.SetFactoryFileGroup(ref facDef);
            _panelHandler.SetLogFileGroup(ref logFile);
        }






        /// <summary>
        /// Public entry point when the selected device changes: stores the node for the event
        /// handlers, then redraws all three sections from it.
        /// </summary>
        public void UpdatePanel(PraxisDeviceNode nodeToHandle)
        {
            _currentDevice = nodeToHandle;

            _panelHandler.UpdateRetrievePanel(_currentDevice);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three group boxes start disabled and are stacked at y = 6, 107 and 212 inside a
        /// docked panel, each 100 pixels tall with the same inner layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelRetrieval = new Panel();
            this.groupBoxFacDefRetrieval = new GroupBox();
            this.checkBoxFacDef = new CheckBox();
            this.textBoxFacDefDest = new TextBox();
            this.buttonFacDefDest = new Button();
            this.groupBoxLogRetrieval = new GroupBox();
            this.checkBoxLogRetrieval = new CheckBox();
            this.textBoxLogDestination = new TextBox();
            this.buttonLogDestination = new Button();
            this.groupBoxRetBinRetrieval = new GroupBox();
            this.checkBoxRetBin = new CheckBox();
            this.textBoxRetBinDest = new TextBox();
            this.buttonRetBinDest = new Button();
            this.folderBrowserDialogFacDefDest = new FolderBrowserDialog();
            this.folderBrowserDialogLogFileDest = new FolderBrowserDialog();
            this.folderBrowserDialogRetBinDestination = new FolderBrowserDialog();
            this.panelRetrieval.SuspendLayout();
            this.groupBoxFacDefRetrieval.SuspendLayout();
            this.groupBoxLogRetrieval.SuspendLayout();
            this.groupBoxRetBinRetrieval.SuspendLayout();
            this.SuspendLayout();

            this.panelRetrieval.Controls.Add(this.groupBoxFacDefRetrieval);
            this.panelRetrieval.Controls.Add(this.groupBoxLogRetrieval);
            this.panelRetrieval.Controls.Add(this.groupBoxRetBinRetrieval);
            this.panelRetrieval.Dock = DockStyle.Fill;
            this.panelRetrieval.Location = new Point(0, 0);
            this.panelRetrieval.Name = "panelRetrieval";
            this.panelRetrieval.Size = new Size(367, 533);
            this.panelRetrieval.TabIndex = 1;

            this.groupBoxFacDefRetrieval.Controls.Add(this.checkBoxFacDef);
            this.groupBoxFacDefRetrieval.Controls.Add(this.textBoxFacDefDest);
            this.groupBoxFacDefRetrieval.Controls.Add(this.buttonFacDefDest);
            this.groupBoxFacDefRetrieval.Enabled = false;
            this.groupBoxFacDefRetrieval.Location = new Point(3, 107);
            this.groupBoxFacDefRetrieval.Name = "groupBoxFacDefRetrieval";
            this.groupBoxFacDefRetrieval.Size = new Size(350, 100);
            this.groupBoxFacDefRetrieval.TabIndex = 2;
            this.groupBoxFacDefRetrieval.TabStop = false;
            this.groupBoxFacDefRetrieval.Text = "Factory Default Retrieval";

            this.checkBoxFacDef.AutoSize = true;
            this.checkBoxFacDef.Location = new Point(6, 19);
            this.checkBoxFacDef.Name = "checkBoxFacDef";
            this.checkBoxFacDef.Size = new Size(146, 17);
            this.checkBoxFacDef.TabIndex = 2;
            this.checkBoxFacDef.Text = "Retrieve Factory Defaults";
            this.checkBoxFacDef.UseVisualStyleBackColor = true;
            this.checkBoxFacDef.CheckedChanged += new EventHandler(this.checkBoxFacDef_CheckedChanged);

            this.textBoxFacDefDest.Location = new Point(6, 74);
            this.textBoxFacDefDest.Name = "textBoxFacDefDest";
            this.textBoxFacDefDest.Size = new Size(331, 20);
            this.textBoxFacDefDest.TabIndex = 1;

            this.buttonFacDefDest.Location = new Point(6, 45);
            this.buttonFacDefDest.Name = "buttonFacDefDest";
            this.buttonFacDefDest.Size = new Size(127, 23);
            this.buttonFacDefDest.TabIndex = 0;
            this.buttonFacDefDest.Text = "Target Destination";
            this.buttonFacDefDest.UseVisualStyleBackColor = true;
            this.buttonFacDefDest.Click += new EventHandler(this.buttonFacDefDest_Click);

            this.groupBoxLogRetrieval.Controls.Add(this.checkBoxLogRetrieval);
            this.groupBoxLogRetrieval.Controls.Add(this.textBoxLogDestination);
            this.groupBoxLogRetrieval.Controls.Add(this.buttonLogDestination);
            this.groupBoxLogRetrieval.Enabled = false;
            this.groupBoxLogRetrieval.Location = new Point(3, 212);
            this.groupBoxLogRetrieval.Name = "groupBoxLogRetrieval";
            this.groupBoxLogRetrieval.Size = new Size(350, 100);
            this.groupBoxLogRetrieval.TabIndex = 1;
            this.groupBoxLogRetrieval.TabStop = false;
            this.groupBoxLogRetrieval.Text = "Log Retrieval";

            this.checkBoxLogRetrieval.AutoSize = true;
            this.checkBoxLogRetrieval.Location = new Point(6, 19);
            this.checkBoxLogRetrieval.Name = "checkBoxLogRetrieval";
            this.checkBoxLogRetrieval.Size = new Size(106, 17);
            this.checkBoxLogRetrieval.TabIndex = 2;
            this.checkBoxLogRetrieval.Text = "Retrieve Log File";
            this.checkBoxLogRetrieval.UseVisualStyleBackColor = true;
            this.checkBoxLogRetrieval.CheckedChanged += new EventHandler(this.checkBoxLogRetrieval_CheckedChanged);

            this.textBoxLogDestination.Location = new Point(6, 74);
            this.textBoxLogDestination.Name = "textBoxLogDestination";
            this.textBoxLogDestination.Size = new Size(331, 20);
            this.textBoxLogDestination.TabIndex = 1;

            this.buttonLogDestination.Location = new Point(6, 45);
            this.buttonLogDestination.Name = "buttonLogDestination";
            this.buttonLogDestination.Size = new Size(127, 23);
            this.buttonLogDestination.TabIndex = 0;
            this.buttonLogDestination.Text = "Target Destination";
            this.buttonLogDestination.UseVisualStyleBackColor = true;
            this.buttonLogDestination.Click += new EventHandler(this.buttonLogDestination_Click);

            this.groupBoxRetBinRetrieval.Controls.Add(this.checkBoxRetBin);
            this.groupBoxRetBinRetrieval.Controls.Add(this.textBoxRetBinDest);
            this.groupBoxRetBinRetrieval.Controls.Add(this.buttonRetBinDest);
            this.groupBoxRetBinRetrieval.Enabled = false;
            this.groupBoxRetBinRetrieval.Location = new Point(3, 6);
            this.groupBoxRetBinRetrieval.Name = "groupBoxRetBinRetrieval";
            this.groupBoxRetBinRetrieval.Size = new Size(350, 100);
            this.groupBoxRetBinRetrieval.TabIndex = 0;
            this.groupBoxRetBinRetrieval.TabStop = false;
            this.groupBoxRetBinRetrieval.Text = "Retain Binary Retrieval";

            this.checkBoxRetBin.AutoSize = true;
            this.checkBoxRetBin.Location = new Point(6, 19);
            this.checkBoxRetBin.Name = "checkBoxRetBin";
            this.checkBoxRetBin.Size = new Size(132, 17);
            this.checkBoxRetBin.TabIndex = 2;
            this.checkBoxRetBin.Text = "Retrieve Retain Binary";
            this.checkBoxRetBin.UseVisualStyleBackColor = true;
            this.checkBoxRetBin.CheckedChanged += new EventHandler(this.checkBoxRetBin_CheckedChanged);

            this.textBoxRetBinDest.Location = new Point(6, 74);
            this.textBoxRetBinDest.Name = "textBoxRetBinDest";
            this.textBoxRetBinDest.Size = new Size(331, 20);
            this.textBoxRetBinDest.TabIndex = 1;

            this.buttonRetBinDest.Location = new Point(6, 45);
            this.buttonRetBinDest.Name = "buttonRetBinDest";
            this.buttonRetBinDest.Size = new Size(127, 23);
            this.buttonRetBinDest.TabIndex = 0;
            this.buttonRetBinDest.Text = "Target Destination";
            this.buttonRetBinDest.UseVisualStyleBackColor = true;
            this.buttonRetBinDest.Click += new EventHandler(this.buttonRetBinDest_Click);

            this.folderBrowserDialogFacDefDest.HelpRequest += new EventHandler(this.folderBrowserDialogFacDefDest_HelpRequest);
            this.folderBrowserDialogLogFileDest.HelpRequest += new EventHandler(this.folderBrowserDialogLogFileDest_HelpRequest);
            this.folderBrowserDialogRetBinDestination.HelpRequest += new EventHandler(this.folderBrowserDialogRetBinDestination_HelpRequest);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.panelRetrieval);
            this.Name = "UserControlRetrieve";
            this.Size = new Size(367, 533);
            this.panelRetrieval.ResumeLayout(false);
            this.groupBoxFacDefRetrieval.ResumeLayout(false);
            this.groupBoxFacDefRetrieval.PerformLayout();
            this.groupBoxLogRetrieval.ResumeLayout(false);
            this.groupBoxLogRetrieval.PerformLayout();
            this.groupBoxRetBinRetrieval.ResumeLayout(false);
            this.groupBoxRetBinRetrieval.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
