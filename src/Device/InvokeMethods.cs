/*
 * Updates a tree node's status icon or tooltip from any thread. Each public method checks whether
 * the node's tree view needs marshaling. If it does, the method queues the private setter on the
 * UI thread with BeginInvoke and returns without waiting. Otherwise it runs the setter at once,
 * which includes the case where the node is not yet in any tree.
 */
namespace FirmwareTool.Device
{
    using System.Windows.Forms;

    class InvokeMethods
    {
        public static void InvokeUpdateStatusIcon(TreeNode node, int imageIndex) 
        {
            if (node.TreeView != null && node.TreeView.InvokeRequired)
            {
                node.TreeView.BeginInvoke(new UpdateStatusIconDelegate(UpdateStatusIcon), new object[] { node, imageIndex });
            }
            else
            {
                UpdateStatusIcon(node, imageIndex);
            }
        }

        public static void InvokeUpdateToolTip(TreeNode node, string text)
        {
            if (node.TreeView != null && node.TreeView.InvokeRequired)
            {
                node.TreeView.BeginInvoke(new UpdateToolTipDelegate(UpdateToolTip), new object[] { node, text });
            }
            else
            {
                UpdateToolTip(node, text);
            }
        }
           
        // private methods
        private static void UpdateStatusIcon(TreeNode node, int imageIndex)
        {
            // Both indices are set so that the icon stays the same while the node is selected.
            node.ImageIndex = imageIndex;
            node.SelectedImageIndex = imageIndex;
        }

        private static void UpdateToolTip(TreeNode node, string text)
        {
            node.ToolTipText = text;
        }
        
        // delegates
        private delegate void UpdateStatusIconDelegate(TreeNode node, int imageIndex);
        private delegate void UpdateToolTipDelegate(TreeNode node, string text);
    }
}
