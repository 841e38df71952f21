/*
 * Shows and edits the export settings of the selected FileExportNode. Assigning CurrentExportNode
 * switches CurrentExportForm to that node's form, which rewires the change handlers and refreshes
 * the panels through ExportPanelHandler; a null node clears them. The checkbox handlers write each
 * export flag to both the node's form and the node's Checked state. The destination buttons open
 * folder dialogs that store the chosen path in the current form and refresh. The constructor calls
 * AssignPanelHandlers after InitializeComponent, so the controls it hands over already exist.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FirmwareTool.Export
{
    public partial class UserControlExport : UserControl
    {
        private FileExportNode _currentExportNode;
        private ExportForm _currentExportForm;

        /// <summary>
        /// Each assignment moves both handlers from the form shown before to the new one, so each
        /// change raises UpdateInformation once.
        /// </summary>
        public ExportForm CurrentExportForm
        {
            get { return _currentExportForm; }
            private set
            {
                if (_currentExportForm != null)
                {
                    _currentExportForm.RetainCSVExportChanged -= CurrentExportForm_FormChanged;
                    _currentExportForm.LogFileCSVExportChanged -= CurrentExportForm_FormChanged;
                }
                _currentExportForm = value;
                if (_currentExportForm != null)
                {
                    _currentExportForm.RetainCSVExportChanged += CurrentExportForm_FormChanged;
                    _currentExportForm.LogFileCSVExportChanged += CurrentExportForm_FormChanged;
                }
                UpdateInformation();
            }
        }

        /// <summary>
        /// Setting a node refreshes twice: once inside the CurrentExportForm setter and once at the
        /// end of this setter.
        /// </summary>
        public FileExportNode CurrentExportNode
        {
            get { return _currentExportNode; }
            set
            {
                _currentExportNode = value;
                if (_currentExportNode != null)
                {
                    CurrentExportForm = _currentExportNode.FileExportForm;
                }
                else
                {
                    CurrentExportForm = null;
                }
                UpdateInformation();
            }
        }

        private ExportPanelHandler panelHandler = new ExportPanelHandler();

        public UserControlExport()
        {
            InitializeComponent();
            AssignPanelHandlers();
        }

        /// <summary>
        /// Copies each group's enabled state into the form's export flag, so a disabled group turns
        /// that export off. A current form must be assigned first.
        /// </summary>
        public void CheckAvailable()
        {
            _currentExportForm.RetainCSVExport = groupBoxExpRet.Enabled;
            _currentExportForm.LogFileCSVExport = groupBoxLogFileCSV.Enabled;
        }
        /// <summary>
        /// This method ensures that the control reflects the data from the device associated to it
        /// </summary>
        private void UpdateInformation()
        {
            // Without a node there is nothing to show, so both panels are cleared.
            if (_currentExportNode == null)
            {
                panelHandler.ClearPanel();
                return;
            }
            
            panelHandler.RefreshPanel(_currentExportNode);


            //update the core module export nodes image
            switch (_currentExportNode.BinaryType)
            {
                // Only the retain and log types sync Checked from their form flag; other binary
                // types keep their Checked state as it is.
                case (int)FileExportNode.binaryTypeSignatures.CPL_RETAIN:
                    _currentExportNode.Checked = _currentExportNode.FileExportForm.RetainCSVExport;
                    break;
                case (int)FileExportNode.binaryTypeSignatures.TFT_LOG:
                    _currentExportNode.Checked = _currentExportNode.FileExportForm.LogFileCSVExport;
                    break;
            }
        }

        //Handler for Retain File CSV export
        private void checkBoxExpRet_CheckedChanged(object sender, EventArgs e)
        {
            // The flag goes to the node's form before the node's Checked state is updated.
            _currentExportNode.FileExportForm.RetainCSVExport = checkBoxExpRet.Checked;
            _currentExportNode.Checked = checkBoxExpRet.Checked;

        }

        #region "Form parsing methods"
        //Assign all handlers each method will use during each run
        private void AssignPanelHandlers()
        {
            ExportPanelGroups panelGroup;

            //retainCSVGroup
            panelGroup = new ExportPanelGroups();
            panelGroup.memberPanel = groupBoxExpRet;
            panelGroup.inputCheckBox = checkBoxExpRet;
            // The panel handler receives the same handler the designer attached to this checkbox.
            panelGroup.checkBoxHandler = new EventHandler(checkBoxExpRet_CheckedChanged);

            panelGroup.fileTargetControl = textBoxRetCSVTarget;
            panelGroup.destinationTargetControl = textBoxRetCSVDestination;
            panelHandler.retainCSVGroup = panelGroup;

            //LogFileCSVGroup
            panelGroup = new ExportPanelGroups();
            panelGroup.memberPanel = groupBoxLogFileCSV;
            panelGroup.inputCheckBox = checkBoxExpLogFile;
            panelGroup.checkBoxHandler = new EventHandler(checkBoxExpLogFile_CheckedChanged);

            panelGroup.fileTargetControl = textBoxTargetLogFile;
            panelGroup.destinationTargetControl = textBoxLogFileCSVDest;
            panelHandler.logFileCSVGroup = panelGroup;
        }

        #endregion

        #region "Events Parsing Methods"
        //handles the click event for the retain csv export destination button
        private void buttonRetCSVDestination_Click(object sender, EventArgs e)
        {
            // The button reuses the dialog's HelpRequest handler, so both paths open the same
            // folder dialog.
            folderBrowserDialogRetCSVDest_HelpRequest(buttonRetCSVDestination, e);
        }

        //fire off the browse button for the retain csv destination
        private void folderBrowserDialogRetCSVDest_HelpRequest(object sender, EventArgs e)
        {
            // Cancelling leaves the stored destination unchanged and skips the refresh.
            if (folderBrowserDialogRetCSVDest.ShowDialog() == DialogResult.OK)
            {
                _currentExportForm.RetainCSVDestination = folderBrowserDialogRetCSVDest.SelectedPath;

                //update the information since the property changed
                UpdateInformation();
            }
        }

        private void CurrentExportForm_FormChanged(object sender, EventArgs e)
        {
            UpdateInformation();
        }

        private void checkBoxExpLogFile_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the retain handler for the log file export flag.
            _currentExportNode.FileExportForm.LogFileCSVExport = checkBoxExpLogFile.Checked;
            _currentExportNode.Checked = checkBoxExpLogFile.Checked;
        }

        private void buttonLogFileCSVDest_Click(object sender, EventArgs e)
        {
            folderBrowserDialogLogCSVDest_HelpRequest(buttonLogFileCSVDest, e);
        }

        private void folderBrowserDialogLogCSVDest_HelpRequest(object sender, EventArgs e)
        {
            if (folderBrowserDialogLogCSVDest.ShowDialog() == DialogResult.OK)
            {
                _currentExportForm.LogFileCSVDestination = folderBrowserDialogLogCSVDest.SelectedPath;

                //update the information since the property changed
                UpdateInformation();
            }
        }
        #endregion

    }
}
