using System;
using System.Windows.Forms;

namespace FirmwareTool.Export
{
    /// <summary>
    /// One export kind of the export panel: its check box, that box's handler, the target and
    /// destination boxes and the group box around them.
    /// </summary>
    internal struct ExportPanelGroups
    {
        public Control memberPanel;
        public CheckBox inputCheckBox;
        public EventHandler checkBoxHandler;
        public Control fileTargetControl;
        public Control destinationTargetControl;
    }
}
