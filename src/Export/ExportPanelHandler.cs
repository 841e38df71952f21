/*
 * Mirrors a selected FileExportNode's ExportForm onto two groups of panel controls, one for retain
 * CSV export and one for log CSV export. RefreshPanel enables and fills the group that matches the
 * node's BinaryType, then clears and disables the other. ClearPanel resets both groups. The two
 * group fields must be assigned before any call. Check boxes are set with their handler detached,
 * so filling the panel does not run that handler.
 */
using System;
using System.Windows.Forms;

namespace FirmwareTool.Export
{
    internal class ExportPanelHandler
    {
        public ExportPanelGroups retainCSVGroup;
        public ExportPanelGroups logFileCSVGroup;

        public void RefreshPanel(FileExportNode nodeToHandle)
        {
            RefreshRetCSVGroup(nodeToHandle);
            RefreshLogFileCSVGroup(nodeToHandle);
        }

        public void ClearPanel()
        {
            ClearMemberPanel(retainCSVGroup);
            ClearMemberPanel(logFileCSVGroup);
        }

        /// <summary>
        /// Disables the group's panel and empties its check box and both text controls, again
        /// without running the check box handler.
        /// </summary>
        private void ClearMemberPanel(ExportPanelGroups groupToClear)
        {
            groupToClear.memberPanel.Enabled = false;
            CheckBoxNoTriggerChange(ref groupToClear.inputCheckBox, groupToClear.checkBoxHandler, false);
            groupToClear.fileTargetControl.Text = null;
            groupToClear.destinationTargetControl.Text = null;
        }
       
        public void RefreshRetCSVGroup(FileExportNode nodeToHandle)
        {
            if (nodeToHandle.BinaryType == (int)FileExportNode.binaryTypeSignatures.CPL_RETAIN)
            {
                ExportForm formOfNode = nodeToHandle.FileExportForm;
                retainCSVGroup.memberPanel.Enabled = true;
                CheckBoxNoTriggerChange(ref retainCSVGroup.inputCheckBox, retainCSVGroup.checkBoxHandler, formOfNode.RetainCSVExport);
                retainCSVGroup.fileTargetControl.Text = formOfNode.RetainCSVTarget;
                retainCSVGroup.destinationTargetControl.Text = formOfNode.RetainCSVDestination;
            }
            else
            {
                ClearMemberPanel(retainCSVGroup);
            }
        }

        public void RefreshLogFileCSVGroup(FileExportNode nodeTohandle)
        {
            if (nodeTohandle.BinaryType == (int)FileExportNode.binaryTypeSignatures.TFT_LOG)
            {
                ExportForm formOfNode = nodeTohandle.FileExportForm;
                logFileCSVGroup.memberPanel.Enabled = true;
                CheckBoxNoTriggerChange(ref logFileCSVGroup.inputCheckBox, logFileCSVGroup.checkBoxHandler, formOfNode.LogFileCSVExport);
                logFileCSVGroup.fileTargetControl.Text = formOfNode.LogFileCSVTarget;
                logFileCSVGroup.destinationTargetControl.Text = formOfNode.LogFileCSVDestination;
            }
            else
            {
                ClearMemberPanel(logFileCSVGroup);
            }
        }

        /// <summary>
        /// Removing the handler before setting Checked and adding it back afterwards keeps this
        /// programmatic change from reaching checkBoxHandler. If the handler was attached at most
        /// once before the call, it is attached exactly once after it.
        /// </summary>
        private void CheckBoxNoTriggerChange(ref CheckBox checkBoxToHandle, EventHandler checkBoxHandler, bool value)
        {
            checkBoxToHandle.CheckedChanged -= checkBoxHandler;
            checkBoxToHandle.Checked = value;
            checkBoxToHandle.CheckedChanged += checkBoxHandler;
        }
    }
}
