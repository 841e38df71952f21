/*
 * Decodes a device status message into a WinForms panel that shows detected type, loader mode,
 * hardware revision, loader and firmware versions, and an eight-row table of I/O modules.
 * UpdateInfo is the entry point. It pulls a type payload, taken directly or from a CRC-bearing
 * message after skipping 21 bytes, and a board-support payload, then hands them to handlers that
 * choose byte offsets by payload length. With i_bDialog true the labels and module table are
 * written; with it false the hardware and version results go into the public properties instead.
 * All control writes are marshalled to the UI thread when needed.
 */
using log4net;
using ZalleLor_Global_DotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FirmwareTool.Device
{
	using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

	public class UserControlGeneralDevInfo : UserControl
	{
		/// <summary>
		/// Lookup table searched by GetDeviceType_Function for an entry whose EthID_HW and EthID_SW
		/// pair matches the message; while it is null the detected type from that lookup stays
		/// "Unknown".
		/// </summary>
		public Dictionary<string, DeviceFileInformation> DeviceCollection
		{
			get
			{
				return this._deviceTableCollection;
			}
			set
			{
				this._deviceTableCollection = value;
			}
		}

		/// <summary>
		/// This and the following hardware and version properties are written only by UpdateInfo
		/// calls with i_bDialog false; dialog calls show the values on labels and leave these
		/// untouched.
		/// </summary>
		public string strHWRev { get; set; }

		public string strHWProc { get; set; }

		public int iHWProc { get; set; }

		public string strHWProcType { get; set; }

		public int iHWProcType { get; set; }

		/// <summary>
		/// Non-dialog updates replace this with a new VersionInfo, so a reference a caller kept
		/// earlier still holds the older version.
		/// </summary>
		public VersionInfo ver_LoaderVersion { get; set; }

		public VersionInfo ver_FirmwareVersion { get; set; }

		/// <summary>
		/// Calls MakeInvalid on both version properties, so they must be non-null; the constructor
		/// creates them before calling this.
		/// </summary>
		public void ResetHWandRevision()
		{
			this.strHWRev = "";
			this.strHWProc = "";
			this.iHWProc = 0;
			this.strHWProcType = "";
			this.iHWProcType = 0;
			this.ver_LoaderVersion.MakeInvalid();
			this.ver_FirmwareVersion.MakeInvalid();
		}

		/// <summary>
		/// InitializeComponent must run before InitializeIOMCollection, which fills listViewIOM,
		/// and the versions must exist before ResetHWandRevision.
		/// </summary>
		public UserControlGeneralDevInfo()
		{
			this.ver_LoaderVersion = new VersionInfo();
			this.ver_FirmwareVersion = new VersionInfo();
			this.InitializeComponent();
			this.InitializeIOMCollection();
			this.ResetHWandRevision();
		}

		/// <summary>
		/// A null message returns at once and leaves every label and property as it was.
		/// </summary>
		public void UpdateInfo(PraxisUDPMessage patMSG, bool i_bDialog)
		{
			if (patMSG == null)
			{
				return;
			}
			byte[] typeMSGData = this.GetTYPE_MSG_Data(patMSG);
			if (i_bDialog)
			{
				this.HandleDeviceLabel(typeMSGData);
				this.HandleLoaderModeLabel(typeMSGData);
			}
			// This runs after the device and loader-mode handlers because it reads those two
			// labels to decide whether to overwrite the detected type.
			this.HandleHWRevLabel(patMSG, i_bDialog);
			this.HandleLoaderVerLabel(typeMSGData, i_bDialog);
			this.HandleFirmwareVerLabel(typeMSGData, i_bDialog);
			if (i_bDialog)
			{
				this.UpdateIOMCollection(typeMSGData);
			}
		}

		/// <summary>
		/// Gives two uppercase hex digits, so 10 becomes "0A".
		/// </summary>
		private string GetCharRep(byte data)
		{
			return data.ToString("X2");
		}

		/// <summary>
		/// Resets the five value labels to "Unknown"; the module table is not touched.
		/// </summary>
		private void NoDeviceInfo()
		{
			string text = "Unknown";
			this.UpdateText(this.labelDevTypeDesc, text);
			this.UpdateText(this.labelHWRevDesc, text);
			this.UpdateText(this.labelLoaderModeDesc, text);
			this.UpdateText(this.labelLVerDesc, text);
			this.UpdateText(this.labelFVerDesc, text);
		}

		/// <summary>
		/// Two payload layouts exist: a 14-byte header followed by 12-byte module records (14, 26,
		/// 38 or 110 bytes, 110 being 14 + 8×12) keeps the hardware and software IDs at bytes 2 and
		/// 3, while 14-byte records (28, 42 or 126 bytes, 126 being 14 + 8×14) keep them at bytes 0
		/// and 1. Any other length is logged when Settings.log_patmsg is set and shown as
		/// "Unknown".
		/// </summary>
		private void HandleDeviceLabel(byte[] msgData)
		{
			string deviceType_Function;
			if (msgData != null)
			{
				switch (msgData.Length)
				{
				case 14:
				case 26:
				case 38:
				case 110:
					deviceType_Function = this.GetDeviceType_Function(msgData[2], msgData[3]);
					break;
				case 28:
				case 42:
				case 126:
					deviceType_Function = this.GetDeviceType_Function(msgData[0], msgData[1]);
					break;
				default:
					if (Settings.log_patmsg)
					{
						LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (10): invalid size " + msgData.Length + "bytes");
					}
					deviceType_Function = "Unknown";
					break;
				}
			}
			else
			{
				deviceType_Function = "Unknown";
			}
			this.UpdateText(this.labelDevTypeDesc, deviceType_Function);
		}

		/// <summary>
		/// Scans linearly and stops at the first entry whose pair matches, giving "typeName -
		/// functionName". If several entries match, dictionary enumeration order decides which one
		/// is shown.
		/// </summary>
		private string GetDeviceType_Function(int ethIDHW, int ethIDSW)
		{
			string text = "Unknown";
			if (this._deviceTableCollection == null)
			{
				return text;
			}
			using (Dictionary<string, DeviceFileInformation>.Enumerator enumerator = this._deviceTableCollection.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, DeviceFileInformation> keyValuePair = enumerator.Current;
					DeviceFileInformation value = keyValuePair.Value;
					if (value.EthID_HW != ethIDHW || value.EthID_SW != ethIDSW)
					{
						continue;
					}
					text = value.deviceTypeName + " - " + value.deviceFunctionName;
					break;
				}
			}
			return text;
		}

		private void HandleLoaderModeLabel(byte[] msgData)
		{
			string text;
			if (msgData != null)
			{
				// The value 256 marks "not read": an unexpected length leaves it at 256, which
				// matches neither 0 nor 1, so the label shows "Unknown".
				int loaderMode = 256;
				switch (msgData.Length)
				{
				case 14:
				case 26:
				case 38:
				case 110:
					// The older layout uses the whole byte, so a value such as 2 also ends as
					// "Unknown"; the newer layout below keeps only bit 0, which is always 0 or 1.
					loaderMode = msgData[4];
					break;
				case 28:
				case 42:
				case 126:
					loaderMode = (msgData[2] & 1);
					break;
				default:
					if (Settings.log_patmsg)
					{
						LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (9): invalid size " + msgData.Length + "bytes");
					}
					break;
				}
				if (loaderMode == 0)
				{
					text = "In Application";
				}
				else if (loaderMode == 1)
				{
					text = "In Loader";
				}
				else
				{
					text = "Unknown";
				}
			}
			else
			{
				text = "Unknown";
			}
			this.UpdateText(this.labelLoaderModeDesc, text);
		}

		/// <summary>
		/// Byte 2 of the board-support payload is the revision character, byte 0 the processor code
		/// and byte 1 the board type code. Codes not listed leave the matching name empty.
		/// </summary>
		private void HandleHWRevLabel(PraxisUDPMessage patMSG, bool i_bDialog)
		{
			byte[] bspMSGData = this.GetBSP_MSG_Data(patMSG);
			string hwRev;
			if (bspMSGData != null)
			{
				// A byte of 0x41 is shown as "A".
				hwRev = ((char)bspMSGData[2]).ToString();
			}
			else
			{
				hwRev = "Unknown";
			}
			if (i_bDialog)
			{
				this.UpdateText(this.labelHWRevDesc, hwRev);
			}
			if (!i_bDialog)
			{
				this.strHWRev = hwRev;
			}
			// With no board-support payload, a non-dialog call sets strHWRev to "Unknown" but
			// leaves the processor and board properties holding their previous values.
			if (bspMSGData != null)
			{
				string strHWProc = "";
				int iHWProc = bspMSGData[0];
				switch (iHWProc)
				{
				case 0:
					strHWProc = " [UNKNOWN]";
					break;
				case 1:
					strHWProc = " [LPC-2361]";
					break;
				case 2:
					strHWProc = " [LPC-2362]";
					break;
				case 3:
					strHWProc = " [LPC-2387]";
					break;
				case 4:
					strHWProc = " [LPC-2468]";
					break;
				case 5:
					strHWProc = " [LPC-2478]";
					break;
				}
				if (!i_bDialog)
				{
					this.strHWProc = strHWProc;
					this.iHWProc = iHWProc;
				}
				string strHWProcType = "";
				int iHWProcType = bspMSGData[1];
				// The high bit is ignored, so 0x8B and 0x0B both give 11, "XP-4E".
				iHWProcType &= 127;
				switch (iHWProcType)
				{
				case 0:
					strHWProcType = "UNKNOWN";
					break;
				case 1:
					strHWProcType = "XP-2E";
					break;
				case 2:
					strHWProcType = "WIN-WIPERS";
					break;
				case 3:
					strHWProcType = "XP-2E";
					break;
				case 4:
					strHWProcType = "LCD";
					break;
				case 5:
					strHWProcType = "16CH-AP";
					break;
				case 6:
					strHWProcType = "FIRE-AP";
					break;
				case 7:
					strHWProcType = "BNWAS";
					break;
				case 8:
					strHWProcType = "TFT-84";
					break;
				case 9:
					strHWProcType = "TFT-57";
					break;
				case 10:
					strHWProcType = "TCP";
					break;
				case 11:
					strHWProcType = "XP-4E";
					break;
				case 12:
					strHWProcType = "TFT-24-1";
					break;
				case 13:
					strHWProcType = "LCD-4E";
					break;
				case 14:
					strHWProcType = "TFT-50";
					break;
				case 15:
					strHWProcType = "TFT-HPI";
					break;
				case 16:
					strHWProcType = "TFT-24-2";
					break;
				case 17:
					strHWProcType = "TFT-57T";
					break;
				}
				if (!i_bDialog)
				{
					this.strHWProcType = strHWProcType;
					this.iHWProcType = iHWProcType;
				}
				// Replaces the detected type with the board name followed by the processor (e.g.
				// "LCD [LPC-2468]", the processor string carrying its own leading space) when the
				// device is not in application mode or the table lookup failed. This reads label
				// text, so it relies on UpdateText having applied the earlier writes
				// synchronously.
				if (i_bDialog && (this.labelLoaderModeDesc.Text != "In Application" || this.labelDevTypeDesc.Text == "Unknown"))
				{
					this.UpdateText(this.labelDevTypeDesc, strHWProcType + strHWProc);
				}
			}
		}

		/// <summary>
		/// Both layouts read the loader version at offset 6 of the type payload; any other length
		/// or a null payload yields an invalid version, which the label shows with a "v" prefix.
		/// </summary>
		private void HandleLoaderVerLabel(byte[] msgData, bool i_bDialog)
		{
			VersionInfo versionInfo = new VersionInfo();
			if (msgData != null)
			{
				switch (msgData.Length)
				{
				case 14:
				case 26:
				case 38:
				case 110:
					versionInfo.SetFromTargetDevice(msgData, 6);
					break;
				case 28:
				case 42:
				case 126:
					versionInfo.SetFromTargetDevice(msgData, 6);
					break;
				default:
					if (Settings.log_patmsg)
					{
						LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (8): invalid size " + msgData.Length + "bytes");
					}
					versionInfo.MakeInvalid();
					break;
				}
			}
			else
			{
				versionInfo.MakeInvalid();
			}
			if (!i_bDialog)
			{
				this.ver_LoaderVersion = versionInfo;
			}
			if (i_bDialog)
			{
				this.UpdateText(this.labelLVerDesc, "v" + versionInfo.ToString());
			}
		}

		/// <summary>
		/// Same as the loader handler, but reads the firmware version at offset 10.
		/// </summary>
		private void HandleFirmwareVerLabel(byte[] msgData, bool i_bDialog)
		{
			VersionInfo versionInfo = new VersionInfo();
			if (msgData != null)
			{
				switch (msgData.Length)
				{
				case 14:
				case 26:
				case 38:
				case 110:
					versionInfo.SetFromTargetDevice(msgData, 10);
					break;
				case 28:
				case 42:
				case 126:
					versionInfo.SetFromTargetDevice(msgData, 10);
					break;
				default:
					if (Settings.log_patmsg)
					{
						LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (7): invalid size " + msgData.Length + "bytes");
					}
					versionInfo.MakeInvalid();
					break;
				}
			}
			else
			{
				versionInfo.MakeInvalid();
			}
			if (!i_bDialog)
			{
				this.ver_FirmwareVersion = versionInfo;
			}
			if (i_bDialog)
			{
				this.UpdateText(this.labelFVerDesc, "v" + versionInfo.ToString());
			}
		}

		/// <summary>
		/// Any exception from the message lookup is treated as the message being absent. The
		/// primary type message is returned whole, and a null entry there falls through to the
		/// CRC-bearing message. Only that second message has its leading bytes removed.
		/// </summary>
		private byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
		{
			PraxisMessage praxisMessage;
			try
			{
				praxisMessage = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
			}
			catch
			{
				praxisMessage = null;
			}
			byte[] array = null;
			if (praxisMessage != null)
			{
				array = praxisMessage.Data.Data;
			}
			else
			{
				try
				{
					praxisMessage = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
				}
				catch
				{
					return null;
				}
				byte[] data = praxisMessage.Data.Data;
				// A fallback payload shorter than 21 bytes holds no type data. A 47-byte payload
				// gives a 26-byte result that starts at source byte 21.
				if (data.Length < 21)
				{
					return null;
				}
				array = new byte[data.Length - 21];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = data[i + 21];
				}
			}
			return array;
		}

		/// <summary>
		/// A lookup that throws yields null, which HandleHWRevLabel shows as "Unknown".
		/// </summary>
		private byte[] GetBSP_MSG_Data(PraxisUDPMessage patMSG)
		{
			PraxisMessage praxisMessage;
			try
			{
				praxisMessage = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_BSP_DETECTED_TYPE];
			}
			catch
			{
				return null;
			}
			return praxisMessage.Data.Data;
		}

		private void UpdateText(Control controlToUpdate, string text)
		{
			// Off the UI thread the change is made there before this returns, so a later read of
			// the label text, as HandleHWRevLabel's, sees it.
			if (controlToUpdate.InvokeRequired)
			{
				controlToUpdate.Invoke(new UserControlGeneralDevInfo.ChangeControlText(this.changeControlText), new object[]
				{
					controlToUpdate,
					text
				});
				return;
			}
			controlToUpdate.Text = text;
		}

		/// <summary>
		/// Creates exactly eight rows numbered 1 to 8 with six cells each, filled from default
		/// module records. UpdateIOMCollection only edits these rows and does nothing if fewer than
		/// eight exist.
		/// </summary>
		private void InitializeIOMCollection()
		{
			for (int i = 0; i < 8; i++)
			{
				ModuleInfoFromEthernet moduleInfoFromEthernet = new ModuleInfoFromEthernet();
				string iomtype = this.GetIOMType(moduleInfoFromEthernet);
				string iomlver = this.GetIOMLVer(moduleInfoFromEthernet);
				string iomfver = this.GetIOMFVer(moduleInfoFromEthernet);
				string iomcpu = this.GetIOMCPU(moduleInfoFromEthernet);
				string iomrev = this.GetIOMRev(moduleInfoFromEthernet);
				int moduleNumber = i + 1;
				ListViewItem value = new ListViewItem(new string[]
				{
					moduleNumber.ToString(),
					iomtype,
					iomlver,
					iomfver,
					iomcpu,
					iomrev
				});
				this.listViewIOM.Items.Add(value);
			}
		}

		/// <summary>
		/// Record i starts at byte 14 + i×size, where size is 12 or 14 depending on the layout. For
		/// a 38-byte payload, records at offsets 14 and 26 are read, but at i = 2 the offset 38 is
		/// not below the length, so that record is skipped. Rows for skipped records keep their
		/// earlier text. The 12-byte layout updates only the type and version columns, so the CPU
		/// and Rev cells are left unchanged.
		/// </summary>
		private void UpdateIOMCollection(byte[] typeMSGData)
		{
			if (this.listViewIOM.Items.Count < 8)
			{
				return;
			}
			for (int i = 0; i < 8; i++)
			{
				// A new array is made on each pass and only element i is used, so nothing carries
				// over between modules.
				ModuleInfoFromEthernet[] array = new ModuleInfoFromEthernet[8];
				if (typeMSGData == null)
				{
					break;
				}
				array[i] = new ModuleInfoFromEthernet();
				switch (typeMSGData.Length)
				{
				case 14:
				case 26:
				case 38:
				case 110:
					if (typeMSGData.Length > 14 + i * 12)
					{
						array[i].FromNetwork(typeMSGData, 14 + i * 12, 12U);
						string iomType = this.GetIOMType(array[i]);
						string loaderVersion = this.GetIOMLVer(array[i]);
						string firmwareVersion = this.GetIOMFVer(array[i]);
						this.SubItemUpdate(i, 1, iomType);
						this.SubItemUpdate(i, 2, loaderVersion);
						this.SubItemUpdate(i, 3, firmwareVersion);
					}
					break;
				case 28:
				case 42:
				case 126:
					if (typeMSGData.Length > 14 + i * 14)
					{
						array[i].FromNetwork(typeMSGData, 14 + i * 14, 14U);
						string iomType = this.GetIOMType(array[i]);
						string loaderVersion = this.GetIOMLVer(array[i]);
						string firmwareVersion = this.GetIOMFVer(array[i]);
						string cpu = this.GetIOMCPU(array[i]);
						string revision = this.GetIOMRev(array[i]);
						this.SubItemUpdate(i, 1, iomType);
						this.SubItemUpdate(i, 2, loaderVersion);
						this.SubItemUpdate(i, 3, firmwareVersion);
						this.SubItemUpdate(i, 4, cpu);
						this.SubItemUpdate(i, 5, revision);
					}
					break;
				default:
					// The length does not change inside the loop, so an unexpected length is
					// logged on each of the eight passes.
					if (Settings.log_patmsg)
					{
						LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (6): invalid size " + typeMSGData.Length + "bytes");
					}
					break;
				}
			}
		}

		/// <summary>
		/// There are four outcomes: an invalid record gives "Unknown", a present module gives its
		/// board type description, an absent module with a real board type gives "Not present", and
		/// anything else gives "Unknown (2)".
		/// </summary>
		private string GetIOMType(ModuleInfoFromEthernet data)
		{
			string result;
			if (!data.IsValid())
			{
				result = "Unknown";
			}
			else if (data.IsPresent())
			{
				result = UserControlGeneralDevInfo.GetEnumDescription(data.Get_HwType());
			}
			else if (BoardType.BOARD_TYPE_NONE != data.Get_HwType())
			{
				result = "Not present";
			}
			else
			{
				result = "Unknown (2)";
			}
			return result;
		}

		/// <summary>
		/// On a valid record, a CPU value of 0 is treated as not reported; any other value is shown
		/// in decimal.
		/// </summary>
		private string GetIOMCPU(ModuleInfoFromEthernet data)
		{
			string result;
			ushort cpu = data.Get_CPU();
			if (!data.IsValid())
			{
				result = "Unknown";
			}
			else if (cpu == 0)
			{
				result = "Unavailabe";
			}
			else
			{
				result = string.Format("{0}", cpu);
			}
			return result;
		}

		/// <summary>
		/// An invalid record shows "?", and a valid one with a '\0' revision shows "Unavailable".
		/// </summary>
		private string GetIOMRev(ModuleInfoFromEthernet data)
		{
			string result;
			char c = data.Get_HwRev();
			if (!data.IsValid())
			{
				result = "?";
			}
			else if (c == '\0')
			{
				result = "Unavailable";
			}
			else
			{
				result = string.Format("{0}", c);
			}
			return result;
		}

		private string GetIOMLVer(ModuleInfoFromEthernet data)
		{
			string text = "";
			if (!data.IsValid())
			{
				text = "None";
			}
			else if (data.IsPresent())
			{
				uint version = data.Get_Version_Loader();
				int byte3 = (int)(version >> 24 & 255U);
				int byte2 = (int)(version >> 16 & 255U);
				int byte1 = (int)(version >> 8 & 255U);
				int byte0 = (int)(version & 255U);
				text = string.Format("{0}.{1}.{2}.{3}", new object[]
				{
					byte0,
					byte1,
					byte2,
					byte3
				});
			}
			else if (BoardType.BOARD_TYPE_NONE != data.Get_HwType())
			{
				text = "Unknown";
			}
			return text;
		}

		/// <summary>
		/// Formats the application version the same way the loader version is formatted above.
		/// </summary>
		private string GetIOMFVer(ModuleInfoFromEthernet data)
		{
			string text = "";
			if (!data.IsValid())
			{
				text = "None";
			}
			else if (data.IsPresent())
			{
				uint version = data.Get_Version_App();
				int byte3 = (int)(version >> 24 & 255U);
				int byte2 = (int)(version >> 16 & 255U);
				int byte1 = (int)(version >> 8 & 255U);
				int byte0 = (int)(version & 255U);
				text = string.Format("{0}.{1}.{2}.{3}", new object[]
				{
					byte0,
					byte1,
					byte2,
					byte3
				});
			}
			else if (BoardType.BOARD_TYPE_NONE != data.Get_HwType())
			{
				text = "Unknown";
			}
			return text;
		}

		/// <summary>
		/// Reads the cell first and returns if the text is already equal, so unchanged cells are
		/// not rewritten. Off the UI thread the read waits through EndInvoke, but the write is only
		/// queued with BeginInvoke, so this can return before the cell changes.
		/// </summary>
		private void SubItemUpdate(int itemIndex, int subItemIndex, string text)
		{
			string itemText = "";
			if (this.listViewIOM.InvokeRequired)
			{
				IAsyncResult asyncResult = this.listViewIOM.BeginInvoke(new UserControlGeneralDevInfo.GetListViewSubItemText(this.GetSubItemText), new object[]
				{
					itemIndex,
					subItemIndex
				});
				itemText = (string)this.listViewIOM.EndInvoke(asyncResult);
			}
			else
			{
				itemText = this.listViewIOM.Items[itemIndex].SubItems[subItemIndex].Text;
			}
			if (itemText.Equals(text))
			{
				return;
			}
			if (this.listViewIOM.InvokeRequired)
			{
				this.listViewIOM.BeginInvoke(new UserControlGeneralDevInfo.ChangeListViewSubItemText(this.SubItemTextChange), new object[]
				{
					itemIndex,
					subItemIndex,
					text
				});
				return;
			}
			this.listViewIOM.Items[itemIndex].SubItems[subItemIndex].Text = text;
		}

		/// <summary>
		/// Reads the enum field's first DescriptionAttribute and falls back to the member name when
		/// it has none.
		/// </summary>
		private static string GetEnumDescription(BoardType value)
		{
			DescriptionAttribute[] array = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (array != null && array.Length != 0)
			{
				return array[0].Description;
			}
			return value.ToString();
		}

		/// <summary>
		/// Marshalled target of UpdateText for writes made off the UI thread.
		/// </summary>
		internal void changeControlText(Control controlToChange, string text)
		{
			controlToChange.Text = text;
		}

		/// <summary>
		/// Replaces a whole row.
		/// </summary>
		internal void ListViewUpdate(int index, ListViewItem item)
		{
			this.listViewIOM.Items[index] = item;
		}

		/// <summary>
		/// Marshalled target used by SubItemUpdate to write a cell.
		/// </summary>
		internal void SubItemTextChange(int itemIndex, int subItemIndex, string text)
		{
			this.listViewIOM.Items[itemIndex].SubItems[subItemIndex].Text = text;
		}

		/// <summary>
		/// Marshalled target used by SubItemUpdate to read a cell before comparing.
		/// </summary>
		internal string GetSubItemText(int itemIndex, int subItemIndex)
		{
			return this.listViewIOM.Items[itemIndex].SubItems[subItemIndex].Text;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds an upper grid of caption and value labels above the module list. The list's six
		/// columns are created in the order that gives SubItemUpdate its sub-item indices 0 to 5.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.labelFVer = new Label();
			this.labelFVerDesc = new Label();
			this.labelLVerDesc = new Label();
			this.labelHWRevDesc = new Label();
			this.labelLoaderModeDesc = new Label();
			this.labelDevTypeDesc = new Label();
			this.labelDevType = new Label();
			this.labelLoaderMode = new Label();
			this.labelHWRev = new Label();
			this.labelLVer = new Label();
			this.listViewIOM = new ListView();
			this.columnHeaderIOMNumber = new ColumnHeader();
			this.columnHeaderIOMType = new ColumnHeader();
			this.columnHeaderIOMLVer = new ColumnHeader();
			this.columnHeaderIOMFVer = new ColumnHeader();
			this.columnHeaderIOMCPU = new ColumnHeader();
			this.columnHeaderIOMRev = new ColumnHeader();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			base.SuspendLayout();
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.CellBorderStyle = TableLayoutPanelCellBorderStyle.Outset;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.listViewIOM, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Margin = new Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 164f));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			this.tableLayoutPanel1.Size = new Size(360, 490);
			this.tableLayoutPanel1.TabIndex = 3;
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			this.tableLayoutPanel2.Controls.Add(this.labelFVer, 0, 4);
			this.tableLayoutPanel2.Controls.Add(this.labelFVerDesc, 0, 4);
			this.tableLayoutPanel2.Controls.Add(this.labelLVerDesc, 1, 3);
			this.tableLayoutPanel2.Controls.Add(this.labelHWRevDesc, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.labelLoaderModeDesc, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.labelDevTypeDesc, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.labelDevType, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.labelLoaderMode, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.labelHWRev, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.labelLVer, 0, 3);
			this.tableLayoutPanel2.Dock = DockStyle.Fill;
			this.tableLayoutPanel2.Location = new Point(5, 5);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 5;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30f));
			this.tableLayoutPanel2.Size = new Size(350, 158);
			this.tableLayoutPanel2.TabIndex = 0;
			this.labelFVer.AutoSize = true;
			this.labelFVer.Dock = DockStyle.Fill;
			this.labelFVer.Location = new Point(3, 120);
			this.labelFVer.Name = "labelFVer";
			this.labelFVer.Size = new Size(169, 38);
			this.labelFVer.TabIndex = 9;
			this.labelFVer.Text = "Firmware Version";
			this.labelFVerDesc.AutoSize = true;
			this.labelFVerDesc.Dock = DockStyle.Fill;
			this.labelFVerDesc.Location = new Point(178, 120);
			this.labelFVerDesc.Name = "labelFVerDesc";
			this.labelFVerDesc.Size = new Size(169, 38);
			this.labelFVerDesc.TabIndex = 8;
			this.labelFVerDesc.Text = "Unknown";
			this.labelLVerDesc.AutoSize = true;
			this.labelLVerDesc.Dock = DockStyle.Fill;
			this.labelLVerDesc.Location = new Point(178, 90);
			this.labelLVerDesc.Name = "labelLVerDesc";
			this.labelLVerDesc.Size = new Size(169, 30);
			this.labelLVerDesc.TabIndex = 7;
			this.labelLVerDesc.Text = "Unknown";
			this.labelHWRevDesc.AutoSize = true;
			this.labelHWRevDesc.Dock = DockStyle.Fill;
			this.labelHWRevDesc.Location = new Point(178, 60);
			this.labelHWRevDesc.Name = "labelHWRevDesc";
			this.labelHWRevDesc.Size = new Size(169, 30);
			this.labelHWRevDesc.TabIndex = 6;
			this.labelHWRevDesc.Text = "Unknown";
			this.labelLoaderModeDesc.AutoSize = true;
			this.labelLoaderModeDesc.Dock = DockStyle.Fill;
			this.labelLoaderModeDesc.Location = new Point(178, 30);
			this.labelLoaderModeDesc.Name = "labelLoaderModeDesc";
			this.labelLoaderModeDesc.Size = new Size(169, 30);
			this.labelLoaderModeDesc.TabIndex = 5;
			this.labelLoaderModeDesc.Text = "Unknown";
			this.labelDevTypeDesc.AutoSize = true;
			this.labelDevTypeDesc.Dock = DockStyle.Fill;
			this.labelDevTypeDesc.Location = new Point(178, 0);
			this.labelDevTypeDesc.Name = "labelDevTypeDesc";
			this.labelDevTypeDesc.Size = new Size(169, 30);
			this.labelDevTypeDesc.TabIndex = 4;
			this.labelDevTypeDesc.Text = "Unknown";
			this.labelDevType.AutoSize = true;
			this.labelDevType.Dock = DockStyle.Fill;
			this.labelDevType.Location = new Point(3, 0);
			this.labelDevType.Name = "labelDevType";
			this.labelDevType.Size = new Size(169, 30);
			this.labelDevType.TabIndex = 0;
			this.labelDevType.Text = "Detected Type";
			this.labelLoaderMode.AutoSize = true;
			this.labelLoaderMode.Dock = DockStyle.Fill;
			this.labelLoaderMode.Location = new Point(3, 30);
			this.labelLoaderMode.Name = "labelLoaderMode";
			this.labelLoaderMode.Size = new Size(169, 30);
			this.labelLoaderMode.TabIndex = 1;
			this.labelLoaderMode.Text = "Loader Mode";
			this.labelHWRev.AutoSize = true;
			this.labelHWRev.Dock = DockStyle.Fill;
			this.labelHWRev.Location = new Point(3, 60);
			this.labelHWRev.Name = "labelHWRev";
			this.labelHWRev.Size = new Size(169, 30);
			this.labelHWRev.TabIndex = 2;
			this.labelHWRev.Text = "Hardware Revision";
			this.labelLVer.AutoSize = true;
			this.labelLVer.Dock = DockStyle.Fill;
			this.labelLVer.Location = new Point(3, 90);
			this.labelLVer.Name = "labelLVer";
			this.labelLVer.Size = new Size(169, 30);
			this.labelLVer.TabIndex = 3;
			this.labelLVer.Text = "Loader Version";
			this.listViewIOM.Columns.AddRange(new ColumnHeader[]
			{
				this.columnHeaderIOMNumber,
				this.columnHeaderIOMType,
				this.columnHeaderIOMLVer,
				this.columnHeaderIOMFVer,
				this.columnHeaderIOMCPU,
				this.columnHeaderIOMRev
			});
			this.listViewIOM.Dock = DockStyle.Fill;
			this.listViewIOM.FullRowSelect = true;
			this.listViewIOM.HideSelection = false;
			this.listViewIOM.Location = new Point(5, 171);
			this.listViewIOM.MaximumSize = new Size(344, 286);
			this.listViewIOM.Name = "listViewIOM";
			this.listViewIOM.Size = new Size(344, 286);
			this.listViewIOM.TabIndex = 1;
			this.listViewIOM.UseCompatibleStateImageBehavior = false;
			this.listViewIOM.View = View.Details;
			this.columnHeaderIOMNumber.Text = "IOM #";
			this.columnHeaderIOMNumber.Width = 52;
			this.columnHeaderIOMType.Text = "Type";
			this.columnHeaderIOMType.Width = 74;
			this.columnHeaderIOMLVer.Text = "Loader Version";
			this.columnHeaderIOMLVer.Width = 98;
			this.columnHeaderIOMFVer.Text = "Firmware Version";
			this.columnHeaderIOMFVer.Width = 114;
			this.columnHeaderIOMCPU.Text = "CPU";
			this.columnHeaderIOMCPU.Width = 50;
			this.columnHeaderIOMRev.Text = "Rev";
			this.columnHeaderIOMRev.Width = 50;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			base.Controls.Add(this.tableLayoutPanel1);
			base.Margin = new Padding(0);
			base.Name = "UserControlGeneralDevInfo";
			base.Size = new Size(360, 490);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private const string _defaultUnknownText = "Unknown";

		private Dictionary<string, DeviceFileInformation> _deviceTableCollection;

		private IContainer components;

		private TableLayoutPanel tableLayoutPanel1;

		private TableLayoutPanel tableLayoutPanel2;

		private Label labelFVer;

		private Label labelFVerDesc;

		private Label labelLVerDesc;

		private Label labelHWRevDesc;

		private Label labelLoaderModeDesc;

		private Label labelDevTypeDesc;

		private Label labelDevType;

		private Label labelLoaderMode;

		private Label labelHWRev;

		private Label labelLVer;

		private ListView listViewIOM;

		private ColumnHeader columnHeaderIOMNumber;

		private ColumnHeader columnHeaderIOMType;

		private ColumnHeader columnHeaderIOMLVer;

		private ColumnHeader columnHeaderIOMFVer;

		private ColumnHeader columnHeaderIOMCPU;

		private ColumnHeader columnHeaderIOMRev;

		/// <summary>
		/// These delegate signatures match the internal methods above so that they can be passed to
		/// Invoke and BeginInvoke.
		/// </summary>
		internal delegate void ChangeControlText(Control controlToChange, string text);

		internal delegate void ChangeListViewItem(int index, ListViewItem item);

		internal delegate void ChangeListViewSubItemText(int itemIndex, int subItemIndex, string text);

		internal delegate string GetListViewSubItemText(int itemIndex, int subItemIndex);
	}
}
