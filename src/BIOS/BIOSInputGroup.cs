using System;
using System.Windows.Forms;

namespace FirmwareTool.BIOS
{
    /// <summary>
    /// One setting of the BIOS panel: its check box, that box's handler, the input control and the
    /// panel around them.
    /// </summary>
    internal struct BIOSInputGroup
    {
        public CheckBox inputCheckBox;
        public EventHandler checkBoxEventHandler;
        public Control inputFileControl;
        public Control parentPanel;
    }

    /// <summary>
    /// A row of port check boxes of the BIOS panel, bit i of the value on box i, with their
    /// handlers and the panel around them.
    /// </summary>
    internal struct EdgePortInputGroup
    {
        public Control parentPanel;
        public CheckBox[] optionCheckBoxes;
        public EventHandler[] optionEventHandlers;
    }
}
