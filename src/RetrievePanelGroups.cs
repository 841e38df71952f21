using System;
using System.Windows.Forms;

namespace FirmwareTool
{
    /// <summary>
    /// One file kind of the retrieval panel: its check box, that box's handler, the destination box
    /// and the group box around them.
    /// </summary>
    internal struct RetrievePanelGroups
    {
        public CheckBox inputCheckBox;
        public EventHandler checkBoxHandler;
        public Control inputFileControl;
        public Control memberPanel;
    }
}
