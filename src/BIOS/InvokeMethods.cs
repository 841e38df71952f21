/*
 * Marshals Windows Forms property writes onto the thread that owns the control. Each public method
 * tests InvokeRequired. If the caller is on another thread, it posts a delegate wrapping the
 * matching private setter with BeginInvoke and returns at once; otherwise it writes the property
 * directly. Because BeginInvoke does not wait, a cross-thread write has not happened yet when the
 * method returns, so callers cannot read the new value back straight away. The private delegate
 * types only give BeginInvoke a concrete signature for each setter.
 */
namespace FirmwareTool.BIOS {
    using System.Windows.Forms;

    internal class InvokeMethods {
        /// <summary>
        /// One delegate type per private setter; BeginInvoke needs a concrete delegate and passes
        /// the control and value as its arguments.
        /// </summary>
        private delegate void SetControlText(Control controlToHandle, string text);
        private delegate void SetControlEnabled(Control controlToHandle, bool enabled);
        private delegate void SetComboBoxSelectedItem(ComboBox cbox, string item);
        private delegate void SetComboBoxSelectedText(ComboBox cbox, string text);
        private delegate void SetCheckBoxCheck(CheckBox checkBox, bool value);
        private delegate void SetComboBoxSelectedIndex(ComboBox cbox, int index);
        private delegate void ClearComboBoxItems(ComboBox cboxToClear);
        private delegate void AddComboBoxItems(ComboBox cboxToAdd, string item);
        private delegate void ChangeControlBackColor(Control controlToHandle, System.Drawing.Color color);
        private delegate void ChangeControlForeColor(Control controlToHandle, System.Drawing.Color color);
        private delegate void ChangeTreeNodeForeColor(TreeNode nodeToHandle, System.Drawing.Color color);

        public static void InvokeUpdateText(Control controlToHandle, string text)
        {
            // InvokeRequired is true when the calling thread is not the one that created the
            // control's handle.
            if (controlToHandle.InvokeRequired) {
                controlToHandle.BeginInvoke(new SetControlText(UpdateText), controlToHandle, text);
                return;
            }
            controlToHandle.Text = text;
        }
        public static void InvokeUpdateEnable(Control controlToHandle, bool enabled)
        {
            if (controlToHandle.InvokeRequired) {
                controlToHandle.BeginInvoke(new SetControlEnabled(UpdateEnable), controlToHandle, enabled);
                return;
            }
            controlToHandle.Enabled = enabled;
        }
        /// <summary>
        /// Clear and add are posted as separate calls, so clearing and refilling a list from a
        /// worker thread queues one call per item rather than a single batch.
        /// </summary>
        public static void InvokeComboBoxClear(ComboBox cboxToClear)
        {
            if (cboxToClear.InvokeRequired) {
                cboxToClear.BeginInvoke(new ClearComboBoxItems(ClearComboBox), cboxToClear);
                return;
            }
            cboxToClear.Items.Clear();
        }
        public static void InvokeComboBoxAdd(ComboBox cboxToAdd, string item)
        {
            if (cboxToAdd.InvokeRequired) {
                cboxToAdd.BeginInvoke(new AddComboBoxItems(AddCBoxItem), cboxToAdd, item);
                return;
            }
            cboxToAdd.Items.Add(item);
        }
        public static void InvokeUpdateBackColor(Control controlToHandle, System.Drawing.Color color)
        {
            if (controlToHandle.InvokeRequired) {
                controlToHandle.BeginInvoke(new ChangeControlBackColor(UpdateBackColor), controlToHandle, color);
                return;
            }
            controlToHandle.BackColor = color;
        }

        public static void InvokeUpdateForeColor(Control controlToHandle, System.Drawing.Color color)
        {
            if (controlToHandle.InvokeRequired)
            {
                controlToHandle.BeginInvoke(new ChangeControlForeColor(UpdateForeColor), controlToHandle, color);
                return;
            }
            controlToHandle.ForeColor = color;
        }

        public static void InvokeUpdateTreeNodeForeColor(TreeNode nodeToHandle, System.Drawing.Color color)
        {
            // TreeNode is not a Control and has no InvokeRequired, so its owning TreeView is used
            // to marshal. A node not yet added to a view has a null TreeView and is written
            // directly on the calling thread.
            TreeView view = nodeToHandle.TreeView;
            if (view != null && view.InvokeRequired)
            {
                view.BeginInvoke(new ChangeTreeNodeForeColor(UpdateTreeNodeForeColor), nodeToHandle, color);
                return;
            }
            nodeToHandle.ForeColor = color;
        }

        public static void InvokeUpdateSelectedItem(ComboBox cbox, string item)
        {
            // Unlike the text, enable, color and list methods above, the four selection and check
            // methods return silently for a null control instead of throwing.
            if (cbox == null)
            {
                return;
            }
            if (cbox.InvokeRequired)
            {
                cbox.BeginInvoke(new SetComboBoxSelectedItem(UpdateSelectedItem), cbox, item);
                return;
            }
            cbox.SelectedItem = item;
        }
        /// <summary>
        /// SelectedText replaces the highlighted text in the edit portion rather than choosing a
        /// list item.
        /// </summary>
        public static void InvokeUpdateSelectedText(ComboBox cbox, string text)
        {
            if (cbox == null)
            {
                return;
            }
            if (cbox.InvokeRequired)
            {
                cbox.BeginInvoke(new SetComboBoxSelectedText(UpdateSelectedText), cbox, text);
                return;
            }
            cbox.SelectedText = text;
        }
        /// <summary>
        /// Index -1 clears the selection; WinForms throws ArgumentOutOfRangeException for other
        /// indexes outside the item list, and when marshalled that exception is raised on the UI
        /// thread, not returned to this caller.
        /// </summary>
        public static void InvokeUpdateSelectedIndex(ComboBox cbox, int index)
        {
            if (cbox == null)
            {
                return;
            }
            if (cbox.InvokeRequired)
            {
                cbox.BeginInvoke(new SetComboBoxSelectedIndex(UpdateSelectedIndex), cbox, index);
                return;
            }
            cbox.SelectedIndex = index;
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged only when the value actually changes, which is why
        /// BIOSPanelHandler detaches its handlers around this call.
        /// </summary>
        public static void InvokeUpdateCheckBoxCheck(CheckBox checkBox, bool value)
        {
            if (checkBox == null)
            {
                return;
            }
            if (checkBox.InvokeRequired)
            {
                checkBox.BeginInvoke(new SetCheckBoxCheck(UpdateCheckBoxCheck), checkBox, value);
                return;
            }
            checkBox.Checked = value;
        }

        /// <summary>
        /// The private setters are the delegate targets; they run on the UI thread and repeat the
        /// direct write of their public counterparts.
        /// </summary>
        private static void UpdateText(Control controlToHandle, string text) {
            controlToHandle.Text = text;
        }

        private static void UpdateEnable(Control controlToHandle, bool enabled) {
            controlToHandle.Enabled = enabled;
        }

        private static void ClearComboBox(ComboBox cboxToClear) {
            cboxToClear.Items.Clear();
        }

        private static void AddCBoxItem(ComboBox cboxToAdd, string item) {
            cboxToAdd.Items.Add(item);
        }

        private static void UpdateBackColor(Control controlToHandle, System.Drawing.Color color)
        {
            controlToHandle.BackColor = color;
        }

        private static void UpdateForeColor(Control controlToHandle, System.Drawing.Color color)
        {
            controlToHandle.ForeColor = color;
        }

        /// <summary>
        /// TreeNode.ForeColor is set here on the thread owning the node's TreeView, reached through
        /// that view's BeginInvoke.
        /// </summary>
        private static void UpdateTreeNodeForeColor(TreeNode nodeToHandle, System.Drawing.Color color)
        {
            nodeToHandle.ForeColor = color;
        }
        private static void UpdateSelectedItem(ComboBox cbox, string item)
        {
            cbox.SelectedItem = item;
        }
        private static void UpdateSelectedText(ComboBox cbox, string text)
        {
            cbox.SelectedText = text;
        }
        /// <summary>
        /// Runs on the UI thread, so an out-of-range index throws there rather than in the code
        /// that queued it.
        /// </summary>
        private static void UpdateSelectedIndex(ComboBox cbox, int index)
        {
            cbox.SelectedIndex = index;
        }
        private static void UpdateCheckBoxCheck(CheckBox checkBox, bool value)
        {
            checkBox.Checked = value;
        }
    }
}
