using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using System.ComponentModel;

using ZalleLor_Global_DotNet;
using System.Threading;
using System.Linq;

namespace FirmwareTool.Device
{
    public partial class DeviceProperties : Form
    {
        private EthInfo_Collector _infoCollector;
        private PraxisDeviceNode _deviceNode;
        private bool bNonDialogActive;
        private volatile bool _continueCollection;

        /// <summary>
        /// The title is set after InitializeComponent, which would otherwise overwrite it with
        /// "Device Properties".
        /// </summary>
        public DeviceProperties(Dictionary<String, DeviceFileInformation> deviceTableCollection, PraxisDeviceNode nodeToHandle, EthInfo_Collector infoCollector)
        {
            _deviceNode = nodeToHandle;
            _infoCollector = infoCollector;

            InitializeComponent();
            this.Text = "Device " + nodeToHandle.DeviceNumber.ToString() + " Properties.";

            userControlDevFileCRC1.DeviceNode = nodeToHandle;
            userControlDevFileCRC1.InitializeFileList();

            userControlGeneralDevInfo1.DeviceCollection = deviceTableCollection;
        }

        /// <summary>
        /// Starts background polling without a modal dialog. One query runs first, on the calling
        /// thread, before the worker starts.
        /// </summary>
        public bool GetInfoFromMsg()
        {
            bool bRetVal = true;

            _continueCollection = true;
            SetDialogParams(3, false);
            // Set after the first query so the worker loop keeps to the non-dialog refresh, which
            // skips the CRC tab.
            bNonDialogActive = true;

            // RunWorkerAsync throws if the worker is already busy, so this must not be called
            // while polling is still running.
            backgroundWorkerParamRefresher.RunWorkerAsync();

            return bRetVal;
        }

        public void StopGetInfoFromMsg()
        {
            _continueCollection = false;
        }

        // Polled in the Dialog sequence
        public DialogResult ShowDialog()
        {
            // Polling stops only when _continueCollection is cleared by Close, FormClosing or
            // StopGetInfoFromMsg.
            _continueCollection = true;
            // This first query blocks the UI thread for up to about 300 ms before the dialog
            // appears.
            SetDialogParams(3, true);

            backgroundWorkerParamRefresher.RunWorkerAsync();

            return base.ShowDialog();
        }

        /// <summary>
        /// Queries the device up to i_iSleepCnt times, 100 ms apart, then updates the info
        /// controls. A null message means no reply arrived. The CRC view is updated only in dialog
        /// mode.
        /// </summary>
        private void SetDialogParams(int i_iSleepCnt, bool i_bDialog)
        {
            PraxisUDPMessage patMSG = new PraxisUDPMessage();
            bool bTypeMSGAvail = false;

            // Try with retry until the device does respond with the right information.
            for (int i = 0; ((i < i_iSleepCnt) && !bTypeMSGAvail); i++)
            {
                bTypeMSGAvail = _infoCollector.GetDeviceInfo(_deviceNode.IPAddress, patMSG);

                Thread.Sleep(100);
            }

            if (bTypeMSGAvail)
            {
                // UI Info
                if (i_bDialog)
                {
                    userControlDevFileCRC1.UpdateCRCInfo(patMSG);
                }

                userControlGeneralDevInfo1.UpdateInfo(patMSG, i_bDialog);

                return;
            }

            if (i_bDialog)
            {
                userControlDevFileCRC1.UpdateCRCInfo(null);
            }

            userControlGeneralDevInfo1.UpdateInfo(null, i_bDialog);
        }

        private string GetCharRep(byte data)
        {
            return data.ToString("X2");
        }

        private byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
        {
            PraxisMessage PMsg;

            // Single TYPE or TYPE and CRC structure
            try
            {
                PMsg = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch
            {
                PMsg = null;
            }

            byte[] TYPE_MSG_Data = null;
            if (PMsg != null)
            {
                TYPE_MSG_Data = PMsg.Data.Data;
            }
            else
            {
                // Type and CRC structure
                try
                {
                    PMsg = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                }
                catch
                {
                    return null;
                }

                // Extract TYPE_MSG_Data
                byte[] MSG_Data = PMsg.Data.Data;
                if (MSG_Data.Length < 21)
                {
                    return null;
                }
                TYPE_MSG_Data = new byte[MSG_Data.Length - 21];
                for (int i = 0; i < TYPE_MSG_Data.Length; i++)
                {
                    TYPE_MSG_Data[i] = MSG_Data[21 + i];
                }
            }

            return TYPE_MSG_Data;
        }

        // Delegate to support updating the text field text from a separate thread.
        internal delegate void ChangeControlText(Control controlToChange, string text);

        // Commen code to support updating the text field text from a separate thread.
        private void UpdateText(Control controlToUpdate, string text)
        {
            if (controlToUpdate.InvokeRequired)
            {
                // BeginInvoke marshals the change to the control's UI thread without waiting for
                // it.
                controlToUpdate.BeginInvoke(new ChangeControlText(changeControlText), new object[] { controlToUpdate, text });
            }
            else
            {
                controlToUpdate.Text = text;
            }
        }

        // Close the dialog.
        private void buttonClose_Click(object sender, EventArgs e)
        {
            _continueCollection = false;

            Close();
        }

        // Perform the polling/fetch in a separate thread
        private void backgroundWorkerParamRefresher_DoWork(object sender, DoWorkEventArgs e)
        {
            // Query Device as long as it is opened
            while (_continueCollection)
            {
                // Non-Dialog query
                if (bNonDialogActive)
                {
                    // Non-dialog mode polls every 500 ms and refreshes only general info.
                    SetDialogParams(3, false);

                    Thread.Sleep(500);
                }

                // Dialog query
                else
                {
                    // Dialog mode polls every 1000 ms and also refreshes the CRC values.
                    SetDialogParams(3, true);

                    Thread.Sleep(1000);
                }
            }
        }

        private static string GetEnumDescription(Enum value)
        {
            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])
                    value.GetType().GetField(value.ToString()).
                        GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }

        // Delegate for setting text in control from a separate thread of execution
        internal delegate void ChangeListViewSubItemText(int itemIndex, int subItemIndex, string text);

        // Delegate for setting control item in control from a separate thread of execution
        internal delegate void ChangeListViewItem(int index, ListViewItem item);

        // Delegate for getting control item from a separate thread of execution
        internal delegate string GetListViewSubItemText(int itemIndex, int subItemIndex);

        internal void changeControlText(Control controlToChange, string text)
        {
            controlToChange.Text = text;
        }

        // Restart the device into its loader.
        private void buttonSetLoader_Click(object sender, EventArgs e)
        {
            string text = "Are you sure you want to reset the device?";
            string caption = "Reset to Loader";
            // Display message box with option.
            if (MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                XPUploading.PraxisUDP pudp = new XPUploading.PraxisUDP();
                // Reset mode 2 restarts the device into its loader.
                pudp.fResetXProcessor(_deviceNode.IPAddress.ToString(), 2);
            }
        }

        // Restart the device into its application.
        private void buttonSetApp_Click(object sender, EventArgs e)
        {
            string text = "Are you sure you want to reset the device?";
            string caption = "Reset to Loader";
            // Display message box with option.
            if (MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                XPUploading.PraxisUDP pudp = new XPUploading.PraxisUDP();
                // Reset mode 1 restarts the device into its application.
                pudp.fResetXProcessor(_deviceNode.IPAddress.ToString(), 1);
            }
        }

        private void DeviceProperties_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing stops the polling loop so the worker stops querying the device after the
            // form is gone.
            _continueCollection = false;
        }
    }
}
