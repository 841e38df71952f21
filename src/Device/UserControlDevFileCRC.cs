/*
 * Shows one device node's CRCs for ten file types, comparing the CRC the device reports with the
 * CRC of the file chosen on the node's installation form. InitializeFileList builds one list row
 * per type, keyed by its display text, and fills the file column while the device column reads
 * Unknown. UpdateCRCInfo later takes the file-CRC entry from a received UDP message and refreshes
 * the rows from fixed two-byte fields. Every cell write goes through SubItemUpdate, which marshals
 * to the UI thread and skips writes whose text is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ZalleLor_Global_DotNet;

namespace FirmwareTool.Device
{
    public partial class UserControlDevFileCRC : UserControl
    {
        /// <summary>
        /// This constructor leaves the row dictionary unset, so DeviceNode must be set and
        /// InitializeFileList called before UpdateCRCInfo.
        /// </summary>
        public UserControlDevFileCRC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The node is stored before the rows are built, because filling the file column reads the
        /// node's installation form.
        /// </summary>
        public UserControlDevFileCRC(PraxisDeviceNode deviceNode)
        {
            InitializeComponent();
            _deviceNode = deviceNode;
            InitializeFileList();
        }

        public PraxisDeviceNode DeviceNode
        {
            get
            {
                return _deviceNode;
            }
            set
            {
                _deviceNode = value;
            }
        }

        /// <summary>
        /// Does nothing when the message is null or has no file-CRC entry. Each call also
        /// recomputes every file CRC from the installation form, so a newly chosen file shows up on
        /// the next device update.
        /// </summary>
        public void UpdateCRCInfo(PraxisUDPMessage patMSG)
        {
            byte[] data = GetFileCRCMSG(patMSG);

            if (data != null)
            {
                UpdateItemCRC(data, _biosText);
                UpdateItemCRC(data, _loaderText);
                UpdateItemCRC(data, _appText);
                UpdateItemCRC(data, _setupText);
                UpdateItemCRC(data, _retainText);
                UpdateItemCRC(data, _factoryText);
                UpdateItemCRC(data, _p1131rText);
                UpdateItemCRC(data, _p1131gText);
                UpdateItemCRC(data, _lpText);
                UpdateItemCRC(data, _afasText);
            }
        }

        /// <summary>
        /// Each row starts as Unknown and None and is stored under its display text so
        /// UpdateItemCRC can find it. It is then refreshed with null data, which keeps the device
        /// column Unknown but fills the file column.
        /// </summary>
        public void InitializeFileList()
        {
            _fileCRCCollection = new Dictionary<string, ListViewItem>();

            ListViewItem bios = new ListViewItem(new string[] { _biosText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_biosText, bios);
            listViewFileCRCs.Items.Add(bios);
            UpdateItemCRC(null, _biosText);

            ListViewItem loader = new ListViewItem(new string[] { _loaderText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_loaderText, loader);            
            listViewFileCRCs.Items.Add(loader);
            UpdateItemCRC(null, _loaderText);

            ListViewItem app = new ListViewItem(new string[] { _appText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_appText, app);            
            listViewFileCRCs.Items.Add(app);
            UpdateItemCRC(null, _appText);

            ListViewItem setup = new ListViewItem(new string[] { _setupText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_setupText, setup);            
            listViewFileCRCs.Items.Add(setup);
            UpdateItemCRC(null, _setupText);

            ListViewItem retain = new ListViewItem(new string[] { _retainText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_retainText, retain);
            listViewFileCRCs.Items.Add(retain);
            UpdateItemCRC(null, _retainText);

            ListViewItem factory = new ListViewItem(new string[] { _factoryText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_factoryText, factory);
            listViewFileCRCs.Items.Add(factory);
            UpdateItemCRC(null, _factoryText);

            ListViewItem p1131r = new ListViewItem(new string[] { _p1131rText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_p1131rText, p1131r);
            listViewFileCRCs.Items.Add(p1131r);
            UpdateItemCRC(null, _p1131rText);

            ListViewItem p1131g = new ListViewItem(new string[] { _p1131gText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_p1131gText, p1131g);
            listViewFileCRCs.Items.Add(p1131g);
            UpdateItemCRC(null, _p1131gText);

            ListViewItem lp = new ListViewItem(new string[] { _lpText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_lpText, lp);
            listViewFileCRCs.Items.Add(lp);
            UpdateItemCRC(null, _lpText);

            ListViewItem afas = new ListViewItem(new string[] { _afasText, _defaultDevCRC, _defaultFileCRC });
            _fileCRCCollection.Add(_afasText, afas);
            listViewFileCRCs.Items.Add(afas);
            UpdateItemCRC(null, _afasText);
        }

        /// <summary>
        /// The row is looked up first, so a file type that was never registered throws
        /// KeyNotFoundException before the switch. Each getter returns the device CRC first and the
        /// file CRC second, matching the two column indices used below.
        /// </summary>
        private void UpdateItemCRC(byte[] crcData, string fileType)
        {
            ListViewItem lvi = _fileCRCCollection[fileType];
            string[] crcTexts = new string[] { _defaultDevCRC, _defaultFileCRC };

            switch (fileType)
            {
                case _biosText:
                    crcTexts = GetBIOSCRCs(crcData);
                    break;
                case _loaderText:
                    crcTexts = GetLoaderCRCs(crcData);
                    break;
                case _appText:
                    crcTexts = GetAppCRCs(crcData);
                    break;
                case _setupText:
                    crcTexts = GetSetupCRCs(crcData);
                    break;
                case _retainText:
                    crcTexts = GetRetainCRCs(crcData);
                    break;
                case _factoryText:
                    crcTexts = GetFactoryCRCs(crcData);
                    break;
                case _p1131rText:
                    crcTexts = GetP1131RCRCs(crcData);
                    break;
                case _p1131gText:
                    crcTexts = GetP1131GCRCs(crcData);
                    break;
                case _lpText:
                    crcTexts = GetLPCRCs(crcData);
                    break;
                case _afasText:
                    crcTexts = GetAFASCRCs(crcData);
                    break;
            }

            SubItemUpdate(lvi, _deviceCRCIndex, crcTexts[0]);
            SubItemUpdate(lvi, _diskCRCIndex, crcTexts[1]);
        }

        /// <summary>
        /// The device reports each CRC as a little-endian 16-bit value: bytes 0x34 then 0x12 give
        /// 0x1234, shown as 1234 in four upper-case hex digits. The BIOS row never has a file, so
        /// its file column stays None.
        /// </summary>
        private string[] GetBIOSCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[0] | (crcData[1] << 8));
                deviceCRC = number.ToString("X4");
            }
            return new string[] { deviceCRC, _defaultFileCRC };
        }

        private string[] GetLoaderCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[2] | (crcData[3] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            // Besides computing the CRC, a set loader file name also sets loaderFile on the
            // installation form, and this happens on every refresh of the row.
            if (_deviceNode.installationForm.loaderFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.loaderFileName).ToString("X4");
                _deviceNode.installationForm.loaderFile = true;
            }
            return new string[] { deviceCRC, fileCRC };
        }

        private string[] GetAppCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[4] | (crcData[5] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            // The file column depends only on the installation form and not on crcData, so it is
            // filled even before the device has sent anything.
            if (_deviceNode.installationForm.applicationFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.applicationFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }
 
        private string[] GetSetupCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[6] | (crcData[7] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.setupFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.setupFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }

        /// <summary>
        /// The field order in the message differs from the row order: BIOS 0, loader 2, app 4,
        /// setup 6, P1131R 8, retain 10, factory 12, P1131G 14, language pack 16, AFAS 18, each two
        /// bytes long.
        /// </summary>
        private string[] GetRetainCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[10] | (crcData[11] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.retainFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.retainFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }
        
        private string[] GetFactoryCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[12] | (crcData[13] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.factoryDefaultFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.factoryDefaultFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }

        private string[] GetP1131RCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null)
            {
                ushort number = (ushort)(crcData[8] | (crcData[9] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.p1131rFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.p1131rFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }

        private string[] GetP1131GCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            // The last three fields are length-checked, so a 14-byte message leaves P1131G,
            // Language Pack and AFAS at Unknown while the first seven fields are still read.
            if (crcData != null && crcData.Length >= 16)
            {
                ushort number = (ushort)(crcData[14] | (crcData[15] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.p1131gFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.p1131gFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }

        private string[] GetLPCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            if (crcData != null && crcData.Length >= 18)
            {
                ushort number = (ushort)(crcData[16] | (crcData[17] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.lpFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.lpFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }

        private string[] GetAFASCRCs(byte[] crcData)
        {
            string deviceCRC = _defaultDevCRC;
            // GetLength(0) on a one-dimensional array equals Length, so this is the same kind of
            // check, here for 20 bytes.
            if (crcData != null && crcData.GetLength(0) >= 20)
            {
                ushort number = (ushort)(crcData[18] | (crcData[19] << 8));
                deviceCRC = number.ToString("X4");
            }
            string fileCRC = _defaultFileCRC;
            if (_deviceNode.installationForm.afasFileName != null)
            {
                fileCRC = FirmwareChecker.GetFileCRC(_deviceNode.installationForm.afasFileName).ToString("X4");
            }
            return new string[] { deviceCRC, fileCRC };
        }

        /// <summary>
        /// Reads the current text first and writes only when it differs, so unchanged cells are not
        /// rewritten on each refresh.
        /// </summary>
        private void SubItemUpdate(ListViewItem item, int subItemIndex, string text)
        {
            string itemText = "";
            if (listViewFileCRCs.InvokeRequired)
            {
                // The read has to return a value, so off the UI thread BeginInvoke is paired with
                // EndInvoke, which blocks this thread until the UI thread has run GetSubItemText.
                IAsyncResult result = listViewFileCRCs.BeginInvoke(new GetListViewSubItemText(this.GetSubItemText),
                   new object[] { item, subItemIndex });
                itemText = (string)listViewFileCRCs.EndInvoke(result);
            }
            else
            {
                itemText = item.SubItems[subItemIndex].Text;
            }

            if (!itemText.Equals(text))
            {
                if (listViewFileCRCs.InvokeRequired)
                {
                    // The write needs no result, so it is queued without waiting and the cell may
                    // change after this method returns.
                    listViewFileCRCs.BeginInvoke(new ChangeListViewSubItemText(SubItemTextChange),
                        new object[] { item, subItemIndex, text });
                }
                else
                {
                    item.SubItems[subItemIndex].Text = text;
                }
            }
        }

        /// <summary>
        /// Does the same lookup as GetFileCRCMSG, but for the app-CRC message type.
        /// </summary>
        private static byte[] GetAppCRCMSG(PraxisUDPMessage patMSG)
        {
            if (patMSG == null)
            {
                return null;
            }
            PraxisMessage msgType;
            try
            {
                // Any exception from the indexer is swallowed and treated the same as having no
                // message.
                msgType = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_APP_CRC];
            }
            catch
            {
                msgType = null;
            }

            byte[] msgData = null;
            if (msgType != null)
            {
                msgData = (msgType.Data.Data);
            }
            return msgData;
        }

        /// <summary>
        /// Returns the raw data bytes of the file-CRC message, or null when the UDP message is null
        /// or the lookup throws or yields null.
        /// </summary>
        private static byte[] GetFileCRCMSG(PraxisUDPMessage patMSG)
        {
            if (patMSG == null)
            {
                return null;
            }
            PraxisMessage msgType;
            try
            {
                msgType = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_FILE_CRC];
            }
            catch
            {
                msgType = null;
            }

            byte[] msgData = null;
            if (msgType != null)
            {
                msgData = (msgType.Data.Data);
            }
            return msgData;
        }

        private void SubItemTextChange(ListViewItem item, int subItemIndex, string text)
        {
            item.SubItems[subItemIndex].Text = text;
        }

        private delegate void ChangeListViewSubItemText(ListViewItem item, int subItemIndex, string text);

        private string GetSubItemText(ListViewItem item, int subItemIndex)
        {
            return item.SubItems[subItemIndex].Text;
        }

        private delegate string GetListViewSubItemText(ListViewItem item, int subItemIndex);

        // member variables
        private PraxisDeviceNode _deviceNode;
        private Dictionary<string, ListViewItem> _fileCRCCollection;
        /// <summary>
        /// These are column positions within each row: 0 is the file type, 1 the device CRC and 2
        /// the CRC of the chosen file.
        /// </summary>
        private const int _deviceCRCIndex = 1;
        private const int _diskCRCIndex = 2;
        private const string _defaultDevCRC = "Unknown";
        private const string _defaultFileCRC = "None";
        /// <summary>
        /// The row texts serve as dictionary keys, as the switch labels in UpdateItemCRC and as the
        /// first column's text, so changing one changes all three.
        /// </summary>
        private const string _biosText = "BIOS";
        private const string _loaderText = "Loader";
        private const string _appText = "App";
        private const string _setupText = "Setup";
        private const string _retainText = "Retain";
        private const string _factoryText = "Factory";
        private const string _p1131rText = "P1131R";
        private const string _p1131gText = "P1131G";
        private const string _lpText = "Language Pack";
        private const string _afasText = "AFAS CFG";
    }
}
