using System;
using System.Windows.Forms;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// One file kind of the installation panel: its check box, that box's handler and the text or
    /// combo box that shows the file.
    /// </summary>
    public struct FormDeviceInputPair
    {
        public CheckBox inputCheckBox;
        public EventHandler checkBoxEventHandler;
        public Control inputFileControl;
    }
}
