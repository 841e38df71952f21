using System;
using System.Windows.Forms;

namespace FirmwareTool
{
    /// <summary>
    /// A derived class of TreeView that fixes an MS bug in TreeView controls.
    /// </summary>
    class FixedTreeView : TreeView
    {
        /// <summary>
        /// Overloaded method of the stock TreeView class.  Fixes an MS bug.
        /// </summary>
        /// <param name="m">Message object.</param>
        protected override void WndProc(ref Message m)
        {
            // Trap WM_LBUTTONDBLCLK
            if (m.Msg == 0x203)
            {
                // Ignore the double click.
                m.Result = IntPtr.Zero;
                // Returning without calling the base means no double-click handling at all,
                // including expand and collapse or checkbox toggling.
                return;
            }
            // Other message, pass through unmodified.
            base.WndProc(ref m);
        }
    }
}
