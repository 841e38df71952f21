/*
 * Tree node for one I/O module under a device node, labelled with its number (1 to 8 from
 * AddIOMNodes). It carries its own installation and upload-result forms, and the parent can share
 * the installation form.
 */
using System;
using System.Windows.Forms;
using FirmwareTool.Installation;

namespace FirmwareTool
{
    public class PraxisIOMNode : TreeNode
    {
        private int _deviceNumber;

        // tab forms (replaces tab controller)
        public IOMInstallationForm installationForm = new IOMInstallationForm();
        public IOMUploadResultForm uploadResultForm = new IOMUploadResultForm();

        public Action FileInstallFinished { get; set; }

        public PraxisIOMNode(int IOMNumber)
        {
            DeviceNumber = IOMNumber;
            // The label is set only here, so changing DeviceNumber later keeps the old text.
            Text = _deviceNumber.ToString() + "  ■    " + "IOModule";
        }

        public int DeviceNumber
        {
            get
            {
                return _deviceNumber;
            }
            set
            {
                _deviceNumber = value;
            }
        }
    }
}
