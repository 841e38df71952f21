/*
 * Holds the tool's shared state and the lookups built on it: public tables of XP rows, boards, EAS
 * panels, LCD menu rows and logging types, all empty at construction, plus flags that track one
 * upload at a time. The redundancy helpers resolve an XP number to its source through the CopyOfNr
 * and BackupProc fields. GetType then reads board 0 of that source and turns its hardware and
 * software IDs into a name with GetBrdType. Network helpers cache the host's interfaces once, and
 * only ping a target whose first three octets match a live local IPv4 address. BIOS calls pass
 * through to a coordinator that CreateBiosDirector must build first; the rest are string helpers
 * for file names, error text and path separators.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.NetworkInformation;

namespace FirmwareTool
{
    #region Structures

    /// <summary>
    /// One processor of the system: its number, address and redundancy partners.
    /// </summary>
    public struct Table_XP
    {
        /// <summary>
        /// Key that every lookup below matches against; each helper stops at the first row with a
        /// matching value.
        /// </summary>
        public int XP;
        public string IPAddress;
        /// <summary>
        /// XP number of this row's backup partner; a value above 0 makes IsXPRedundantProc report
        /// the row's own XP as redundant, and GetXPRedundantProcSource maps the partner back to
        /// this row's XP.
        /// </summary>
        public int BackupProc;
        /// <summary>
        /// A value above 0 marks this XP as a copy of the XP with that number and takes priority
        /// over BackupProc in all three redundancy helpers.
        /// </summary>
        public int CopyOfNr;
    }

    /// <summary>
    /// One board of a processor; board 0 is the processor itself.
    /// </summary>
    public struct Table_Board
    {
        public int XP;
        /// <summary>
        /// Only the row with BoardNr 0 feeds GetType; rows with other numbers are read by
        /// GetIOModType.
        /// </summary>
        public int BoardNr;
        public int HW_ID;
        public int SW_ID;
        /// <summary>
        /// Compared against fixed codes in GetIOModType; codes it does not list come out as "STD".
        /// </summary>
        public long BoardType;
    }

    /// <summary>
    /// One EAS panel of the system.
    /// </summary>
    public struct Table_EAS
    {
        public int Number;
        public string IPAddress;
        public bool UseTFTPanel;
        public bool UseMPCPanel;
    }

    /// <summary>
    /// A general-menu row of a processor's LCD; any row marks PAL 1131 logging.
    /// </summary>
    public struct Table_LCD_GeneralMenu
    {
        public int XP;
    }

    /// <summary>
    /// The logging type of a processor.
    /// </summary>
    public struct List_Type_Logging
    {
        /// <summary>
        /// Matched against the XP number in GetTypeLogging.
        /// </summary>
        public int Number;
        /// <summary>
        /// A Type of 0 is handled like a missing row, so the LCD menu check can still decide the
        /// result.
        /// </summary>
        public int Type;
    }

    /// <summary>
    /// Set when the system's data holds an OEM record, which asks for copy protection.
    /// </summary>
    public struct Table_OEM
    {
        public bool RecordFound;
    }

    /// <summary>
    /// BIOS settings of a processor.
    /// </summary>
    public struct Table_BIOS
    {
    }

    public class GlobalApp
    {
        /// <summary>
        /// Board hardware IDs used as cases in GetBrdType and as panel types in GetExpectedCfgFile
        /// and GetExpected1113RFile.
        /// </summary>
        public const int _brdType_WinWipers = 130;
        public const int _brdType_NavLight = 131;
        public const int _brdType_16chAP = 133;
        public const int _brdType_FireAP = 134;
        public const int _brdType_Bnwas = 135;
        public const int _brdType_TCP = 138;

        public Dictionary<string, DeviceFileInformation> deviceTableCollection;
        public Table_OEM structTableOEM;

        /// <summary>
        /// Null until CreateBiosDirector runs; every BIOS pass-through below dereferences it.
        /// </summary>
        private BIOS.BIOSCoordinator _biosDirector;

        /// <summary>
        /// Static, so every GlobalApp instance shares it. While it is set, CheckLocalIPv4 returns
        /// the last stored result instead of scanning the interfaces again.
        /// </summary>
        static private bool UpdatingLocalIPv4;
        /// <summary>
        /// Last answer of CheckLocalIPv4. Each exit path stores it, and calls made while a scan is
        /// in progress return it.
        /// </summary>
        static private bool retCheckLocalIPv4;

        public Device.BIOSOptions _biosFileRead { get; set; }

        public int iConfigVersion { get; set; }
        public int iConfigUpdate { get; set; }
        public int iRetrieveBIOS { get; set; }
        public int iRetrievePublicKey { get; set; }
        public bool bRetrieveBIOSFile { get; set; }
        public bool bRetrieveLogRetainFile { get; set; }
        public bool bCopyProtectCodeFail { get; set; }
        public string strSetupFolder { get; set; }
        public string strExpError { get; set; }
        public int iExpErrorNr { get; set; }
        public int iDoErrorColor { get; set; }
        /// <summary>
        /// XP that the bStatus flags below describe; ResetStatusUpload sets it and clears the flags
        /// together.
        /// </summary>
        public int iCurXPNr { get; set; }
        public bool bStatusGetBIOSFile { get; set; }
        public bool bStatusSetLoader { get; set; }
        public bool bStatusSetApp { get; set; }
        public bool bStatusSetSetup { get; set; }
        public bool bStatusSetSetup1131 { get; set; }
        public bool bStatusSetSetup1131G { get; set; }
        public bool bStatusSetLang { get; set; }
        public bool bStatusSetRetain { get; set; }
        public bool bStatusSetFactory { get; set; }
        public bool bUseSysConfigFile { get; set; } 
        public bool bResetArpTable { get; set; }

        /// <summary>
        /// Searched by XP and BoardNr; GetType and GetIOModType both use the first matching row.
        /// </summary>
        public IList<Table_Board> Table_Board_List = new List<Table_Board>();
        public IList<Table_BIOS> Table_BIOS = new List<Table_BIOS>();

        /// <summary>
        /// Row order matters: each redundancy helper stops at the first row that mentions the XP,
        /// so later rows for the same XP are never read.
        /// </summary>
        public IList<Table_XP> Table_XP_List = new List<Table_XP>();
        public IList<Table_XP> Table_VXP_List = new List<Table_XP>();
        public IList<Table_EAS> Table_EAS_List = new List<Table_EAS>();
        public IList<Table_LCD_GeneralMenu> Table_LCD_GeneralMenu_List = new List<Table_LCD_GeneralMenu>();
        public IList<List_Type_Logging> List_XP_TypeLogging = new List<List_Type_Logging>();
        /// <summary>
        /// Cache that CheckLocalNetworkInterfaces fills once and nothing here clears, so adapters
        /// that appear later are not seen.
        /// </summary>
        public IList<NetworkInterface> networkInterfaces = new List<NetworkInterface>();
        public IList<byte> NetAddr_List = new List<byte>();
        public IList<string> NetAddr_Names_List = new List<string>();

        /// <summary>
        /// Sets the starting values, creates an empty BIOS options object and clears the upload
        /// status for XP 0; the BIOS coordinator is not created here.
        /// </summary>
        public GlobalApp()
        {
            iConfigVersion = 608;
            iConfigUpdate = 0;
            iRetrieveBIOS = 0;
            iDoErrorColor = 0;
            iRetrievePublicKey = -1;

            bRetrieveBIOSFile = false;
            bRetrieveLogRetainFile = false;
            bCopyProtectCodeFail = false;

            bUseSysConfigFile = false;

            _biosFileRead = new Device.BIOSOptions();

            strExpError = "";

            // Puts iCurXPNr at 0 and every upload status flag at false.
            ResetStatusUpload(0);
        }

        /// <summary>
        /// Starts a fresh upload record for one XP: it sets iCurXPNr and clears all nine bStatus
        /// flags, so progress from a previous XP does not carry over.
        /// </summary>
        public void ResetStatusUpload(int i_iXP)
        {
            iCurXPNr = i_iXP;
            bStatusGetBIOSFile = false;
            bStatusSetLoader = false;
            bStatusSetApp = false;
            bStatusSetSetup = false;
            bStatusSetSetup1131 = false;
            bStatusSetSetup1131G = false;
            bStatusSetLang = false;
            bStatusSetRetain = false;
            bStatusSetFactory = false;
        }

        public bool GetLeftAndRightString(string i_strInput, ref string i_strLeft, ref string i_strRight, bool i_bStartRight)
        {
            bool bFound = false;
            string strPattern = @"\b.\w*\b";
            string strLeft = "";
            string strRight = "";

            if (i_bStartRight)
            {//Search from right to left.
                Match m = Regex.Match(i_strInput, strPattern, RegexOptions.RightToLeft);
                if (m.Success)
                {
                    // The right part starts at the match, so it keeps the leading dot; the left
                    // part is everything before it.
                    strRight = i_strInput.Substring(m.Index, m.Length);
                    strLeft = i_strInput.Substring(0, m.Index);
                    bFound = true;

                    i_strLeft = strLeft;
                    i_strRight = strRight;
                }
            }
            else
            {
                Match m = Regex.Match(i_strInput, strPattern);
                if (m.Success)
                {
                    // The right part is whatever follows the first match: its length is the input
                    // length minus the match's end position.
                    strRight = i_strInput.Substring(m.Index + m.Length, i_strInput.Length - (m.Index + m.Length));
                    strLeft = i_strInput.Substring(0, m.Index + m.Length);
                    bFound = true;

                    i_strLeft = strLeft;
                    i_strRight = strRight;
                }
            }
            return bFound;
        }

        // Extract filename from a file path
        public string GetFileNameFromPath(string targetFilePath)
        {
            // The result stays empty when the path contains no backslash, so a bare name such as
            // "file.bin" yields "".
            string currentFileName = "";

            // Needs a non-empty path, because this reads the last character. Dropping one trailing
            // backslash makes "C:\Setup\" return "Setup" instead of an empty string.
            if (targetFilePath[targetFilePath.Length - 1].Equals('\\'))
            {//Strip the last '\' character
                targetFilePath = targetFilePath.Remove(targetFilePath.Length - 1);
            }

            // Scans backward to the last backslash and keeps everything after it. Only '\' counts,
            // so "C:/a/b.bin" returns "".
            for (int i = targetFilePath.Length - 1; i >= 0; i--)
            {
                if (targetFilePath[i].Equals('\\'))
                {
                    currentFileName = targetFilePath.Remove(0, i + 1);
                    break;
                }
            }

            return currentFileName;
        }

        /// <summary>
        /// Fills the interface cache on first use and reports whether any interface exists. Once
        /// the cache has entries it returns true without asking the system again.
        /// </summary>
        public bool CheckLocalNetworkInterfaces()
        {
            if (networkInterfaces.Count > 0)
            {
                return true;
            }
            NetworkInterface[] availableNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface n in availableNetworkInterfaces)
            {
                networkInterfaces.Add(n);
            }
            if (networkInterfaces.Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool CheckLocalIPv4(NetworkInterfaceType _type, string _sIPAddress)
        {
            string sIPnew = "";
            string sIPLocalHead = "";
            string sIPHead = "";
            string sIPLocalPostfix = "";
            string sPostfix = "";

            // sIPHead receives the target's first three octets; sPostfix is not used after this.
            GetLeftAndRightString(_sIPAddress, ref sIPHead, ref sPostfix, true); // Check last IP Octet only!!
            

            // Re-entry guard: while a scan is marked as in progress, the stored result is returned
            // instead of scanning again.
            if (UpdatingLocalIPv4)
            {
                return retCheckLocalIPv4;
            }

            // Every return below clears this flag again, so the guard only covers one scan.
            UpdatingLocalIPv4 = true;

            if (!CheckLocalNetworkInterfaces())
            {
                UpdatingLocalIPv4 = false;
                retCheckLocalIPv4 = false;
                return retCheckLocalIPv4;
            }

            foreach (NetworkInterface network in this.networkInterfaces)
            {
                // Only interfaces of the requested type that are up count. DoPingFunction passes
                // Ethernet, so wireless adapters are skipped for its checks.
                if (network.NetworkInterfaceType == _type && network.OperationalStatus == OperationalStatus.Up)
                {
                    IPInterfaceProperties properties = network.GetIPProperties();
                    if (properties.UnicastAddresses.Count > 0)
                    {
                        foreach (UnicastIPAddressInformation ip in properties.UnicastAddresses)
                        {
                            // Skips IPv6 addresses, whose text has no dotted octets to compare.
                            if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                sIPnew = ip.Address.ToString();

                                // The last octet goes into sIPLocalPostfix, which is not used.
                                GetLeftAndRightString(sIPnew, ref sIPLocalHead, ref sIPLocalPostfix, true); // Check last IP Octet only!!

                                if (sIPLocalHead == sIPHead)
                                {
                                    retCheckLocalIPv4 = true;
                                    UpdatingLocalIPv4 = false;
                                    return retCheckLocalIPv4;
                                }
                            }
                        }
                    }
                }
            }
            // No qualifying interface had a matching address.
            retCheckLocalIPv4 = false;
            UpdatingLocalIPv4 = false;
            return retCheckLocalIPv4;
        }

        public int DoPingFunction(string sIPAddress, int iTimeOut)
        {//0= no device found, 1=found, 2=not found
            Ping _ping = new Ping();
            PingReply replyPing = null;
            int iReturn = 0;

            // A target outside every local three-octet prefix returns 0 without sending a ping.
            if (!CheckLocalIPv4(NetworkInterfaceType.Ethernet, sIPAddress))
            {
                return iReturn;
            }

            // Any exception from Send, such as one for a malformed address, is swallowed and
            // leaves replyPing null, which ends as 0.
            try
            {
                replyPing = _ping.Send(sIPAddress, iTimeOut);
            }
            catch
            { //Do nothing, no device found
            }

            // Success gives 1, a reply with any status other than TimedOut gives 2, and a timeout
            // or no reply gives 0.
            if (replyPing != null && replyPing.Status == IPStatus.Success)
            {//Device found, return OK!
                iReturn = 1;
            }
            else if (replyPing != null && replyPing.Status != IPStatus.TimedOut)
            {
                //This was not timeout
                iReturn = 2;
            }
            return iReturn;
        }

        public void CreateBiosDirector(TreeNodeCollection deviceCollection, Device.EthInfo_Collector infoCollector, TextBox textBoxStatus)
        {
            // Must run before ReadBIOSFile, GetBIOS, SetBIOS, GetBIOSFile and DoBiosFunc with 1,
            // because they all call through _biosDirector and throw NullReferenceException while
            // it is null.
            this._biosDirector = new BIOS.BIOSCoordinator(deviceCollection, infoCollector, textBoxStatus);
        }

        public void ReadBIOSFile(PraxisDeviceNode deviceNode)
        {
            // The coordinator takes a list of devices, so a single device is wrapped in a
            // one-element list.
            LinkedList<PraxisDeviceNode> _devicesWithSameBiosAssetNumber = new LinkedList<PraxisDeviceNode>();
            _devicesWithSameBiosAssetNumber.AddLast(deviceNode);
            this._biosDirector.ReadBIOSFiles(_devicesWithSameBiosAssetNumber);
        }

        // Functions that handles Bios File handling
        public void GetBIOS(string i_strSetupFolder)
        {
            _biosDirector.GetBIOS(i_strSetupFolder);
        }

        public void SetBIOS(string i_strSetupFolder, bool i_bForceLoader, bool i_bAutoRestart)
        {
            _biosDirector.SetBIOS(i_strSetupFolder, i_bForceLoader, i_bAutoRestart);
        }

        public void DoBiosFunc(int iFunc)
        {
            // Only code 1 does anything, asking the coordinator to stop; any other value is
            // ignored.
            if (iFunc == 1)
            {
                _biosDirector.RequestStop();
            }
        }

        public void GetBIOSFile(int iID)
        {
            // Reads the folder from strSetupFolder, which the constructor leaves null, so that
            // property must be set before this call.
            _biosDirector.GetBIOSSingleFile(strSetupFolder, iID);

        }

        public string GetExpectedCfgFile(int iNr, int iPanelType)
        {
            // Stays empty for any panel type without a case.
            string strReturn = "";
            int iSab;
            int iEnd;

            switch (iPanelType)
            {
                case _brdType_16chAP:
                    // 16-channel AP panels cover blocks of 16 numbers: index n starts at 1 + 16 ×
                    // (n − 1). So n = 3 gives 33 to 48 and "A33-48.cfg", while n of 1 or less
                    // skips the loop and gives "A1-16.cfg".
                    iSab = 1;

                    for (int i = 1; i < iNr; i++)
                    {
                        iSab = iSab + 16;
                    }
                    iEnd = iSab + 15;
                    strReturn = "A" + iSab + "-" + iEnd + ".cfg";
                    break;
                case _brdType_WinWipers:
                    //_brdType_WinWipers
                    iSab = iNr;
                    // The other panel types just append the index, so iNr 2 with the wiper type
                    // gives "WIPERS2.cfg".
                    strReturn = "WIPERS" + iSab + ".cfg";
                    break;
                case _brdType_NavLight:
                    //_brdType_NavLight
                    iSab = iNr;
                    strReturn = "NAVL_" + iSab + ".cfg";
                    break;
                case _brdType_FireAP:
                    //_brdType_FireAP
                    iSab = iNr;
                    strReturn = "FALR_" + iSab + ".cfg";
                    break;
                case _brdType_Bnwas:
                    //_brdType_Bnwas
                    iSab = iNr;
                    strReturn = "BNWAS_" + iSab + ".cfg";
                    break;
                default:
                    break;
            }
            return strReturn;
        }

        public string GetExpected1113RFile(int iNr, int iPanelType)
        {
            // Only the FireAP type produces a name here, "FALR_n.xcp"; the other listed types and
            // any unknown type return this empty string.
            string strReturn = "";
            int iSab;

            switch (iPanelType)
            {
                case _brdType_FireAP:
                    //_brdType_FireAP
                    iSab = iNr;
                    strReturn = "FALR_" + iSab + ".xcp";
                    break;
                case _brdType_WinWipers:
                    //_brdType_WinWipers XML
                    break;
                case _brdType_NavLight:
                    //_brdType_NavLight XML
                    break;
                case 132:
                    break;
                case _brdType_16chAP:
                    //_brdType_16chAP XML
                    break;
                case _brdType_Bnwas:
                    //_brdType_Bnwas XML
                    break;
                default:
                    break;
            }
            return strReturn;
        }

        public int GetNrOfCopyOfProc(int iXP)
        {
            // Returns the CopyOfNr of the first row for iXP, or 0 when no row matches or the row
            // is not a copy.
            int iReturn = 0;

            foreach (Table_XP tableRow in Table_XP_List)
            {//find original first
                if (tableRow.XP == iXP)
                {
                    iReturn = tableRow.CopyOfNr;
                    break;
                }
            }
            return iReturn;
        }

        public bool IsXPRedundantProc(int iXP)
        {
            // An XP counts as redundant when it is a copy, when it is some row's BackupProc, or
            // when its own row names a backup above 0. Only the first row that mentions it either
            // way is checked: with rows {XP 1, Backup 2} and {XP 3, Backup 0}, XPs 1 and 2 give
            // true and XP 3 gives false.
            bool bReturn = false;
            int i;
            int iMaxItems = Table_XP_List.Count;

            if (GetNrOfCopyOfProc(iXP) > 0)
            {
                bReturn = true;
                return bReturn;
            }

            for (i = 0; i < iMaxItems; i++)
            {
                Table_XP tableRow = Table_XP_List[i];
                if (tableRow.XP == iXP || tableRow.BackupProc == iXP)
                {
                    if (tableRow.BackupProc == iXP)
                    {
                        iXP = tableRow.XP;
                        bReturn = true;
                    }
                    else if (tableRow.XP == iXP)
                    {
                        if (tableRow.BackupProc > 0)
                        {
                            bReturn = true;
                        }
                        break;
                    }
                    break;
                }
            }
            return bReturn;
        }

        public int GetXPRedundantProcSource(int iXP)
        {
            int i;
            // Resolves an XP to the one whose data it mirrors: the CopyOfNr if above 0, else the
            // XP of the first row listing it as BackupProc, else iXP itself. With the row {XP 1,
            // Backup 2}, both 1 and 2 resolve to 1.
            int iReturn = iXP;
            int iMaxItems = Table_XP_List.Count;
            int iNr = GetNrOfCopyOfProc(iXP);

            if (iNr > 0)
            {
                iReturn = iNr;
                return iReturn;
            }

            for (i = 0; i < iMaxItems; i++)
            {
                Table_XP tableRow = Table_XP_List[i];
                if (tableRow.BackupProc == iXP)
                {
                    iReturn = tableRow.XP;
                    break;
                }
            }
            return iReturn;
        }

        public string GetType(int iXP)
        {
            // Resolves redundancy like GetXPRedundantProcSource, then takes HW_ID and SW_ID from
            // board 0 of the resolved XP and passes them to GetBrdType.
            int iSW = 0;
            int iHW = 0;
            int iNr;
            int iMax;
            bool bRedundant = false;

            iMax = Table_XP_List.Count;

            iNr = GetNrOfCopyOfProc(iXP);
            for (int i = 0; i < iMax; i++)
            {
                Table_XP tableRow = Table_XP_List[i];

                // For a copy, the loop jumps to the row of the XP it copies. If that row is
                // missing, iXP stays unchanged and the result is not flagged as redundant.
                if (iNr > 0)
                {
                    if (tableRow.XP != iNr)
                    {
                        continue;
                    }
                    //Redundant proc
                    iXP = tableRow.XP;
                    bRedundant = true;
                    break;
                }

                // Without a copy number, the first row that mentions iXP decides. If iXP is that
                // row's own XP, it is not flagged, even when the row has a backup, unlike in
                // IsXPRedundantProc. If iXP is the row's BackupProc, it switches to the row's XP.
                if (tableRow.XP == iXP || tableRow.BackupProc == iXP)
                {
                    if (tableRow.BackupProc != iXP)
                    {
                        //not	redundant
                        break;
                    }
                    //Redundant proc
                    iXP = tableRow.XP;
                    bRedundant = true;
                    break;
                }
            }

            iMax = Table_Board_List.Count;

            // Without a board 0 row both IDs stay 0, which GetBrdType maps to "Device Unknown".
            for (int i = 0; i < iMax; i++)
            {
                Table_Board tableRow = Table_Board_List[i];
                if (tableRow.XP == iXP && tableRow.BoardNr == 0)
                {
                    iSW = tableRow.SW_ID;
                    iHW = tableRow.HW_ID;
                    break;
                }
            }
            return GetBrdType(iHW, iSW, bRedundant);
        }

        public string GetBrdType(int iHWID, int iSWID, bool bRedundant)
        {
            // The hardware ID selects a family and the software ID a variant within it; any pair
            // that matches no case keeps this text.
            string strType = "Device Unknown";

            switch (iHWID)
            {
                case 129:
                case 139:
                    if (iSWID == 0)
                    {
                        strType = "XP";
                    }
                    if (iSWID == 1)
                    {
                        strType = "XP-CAN";
                    }
                    if (iSWID == 2)
                    {
                        strType = "XP-TW2";
                    }
                    if (iSWID == 3)
                    {
                        strType = "XP-EXT-RD";
                    }
                    if (iSWID == 4)
                    {
                        strType = "XP-EXT-RD-2";
                    }
                    if (iSWID == 5)
                    {
                        strType = "XP-MODBUS";
                    }
                    if (iSWID == 6)
                    {
                        strType = "XP4E-1131";
                    }
                    if (iSWID == 7)
                    {
                        strType = "XP4E";
                    }
                    // Checked after the other ifs so it replaces the plain "XP": (129, 0, true)
                    // gives "XP-RED" and (129, 0, false) gives "XP". Other SW IDs ignore
                    // bRedundant.
                    if (bRedundant && iSWID == 0)
                    {
                        strType = "XP-RED"; //Redundant XP on SAB!
                    }
                    break;
                case 132:
                case 141:
                    if (iSWID == 0)
                    {
                        strType = "PMS-LOP";
                    }
                    if (iSWID == 1)
                    {
                        strType = "EAS-LOP";
                    }
                    if (iSWID == 2)
                    {
                        strType = "ODS-LOP";
                    }
                    if (iSWID == 3)
                    {
                        strType = "TMS-LOP";
                    }
                    if (iSWID == 4)
                    {
                        strType = "EMT-LOP";
                    }
                    if (iSWID == 5)
                    {
                        strType = "AFAS-LOP";
                    }
                    if (iSWID == 6)
                    {
                        strType = "ALM-LOP";
                    }
                    if (iSWID == 7)
                    {
                        strType = "AFAS-LOP-SLV";
                    }
                    if (iSWID == 8)
                    {
                        strType = "STD-LOP";
                    }
                    break;
                case 136:
                case 137:
                    if (iSWID == 0)
                    {
                        strType = "TFT";
                    }
                    // Any nonzero SW ID gives the AFAS variant, so (136, 3) gives "TFT-AFAS".
                    if (iSWID != 0)
                    {
                        strType = "TFT-AFAS";
                    }
                    break;
                case GlobalApp._brdType_TCP: //TCP
                    if (iSWID == 0)
                    {
                        strType = "TCP";
                    }
                    break;
                case 140:
                    // The families 140, 142 and 143 accept SW 0 or 1 for the same name; any other
                    // SW ID stays unknown.
                    if (iSWID == 0 || iSWID == 1)
                    {
                        strType = "TFT-PCS";
                    }
                    break;
                case 142:
                    if (iSWID == 0 || iSWID == 1)
                    {
                        strType = "TFT-HCS";
                    }
                    break;
                case 143:
                    if (iSWID == 0 || iSWID == 1)
                    {
                        strType = "TFT-HPI";
                    }
                    break;
                case 145:
                    if (iSWID == 0)
                    {
                        strType = "TFT-57T";
                    }
                    if (iSWID != 0)
                    {
                        strType = "TFT-57T-AFAS";
                    }
                    break;
                //AP and CPL Panels
                case _brdType_WinWipers:
                    //Wipers
                    if (iSWID == 0)
                    {
                        strType = "WIPERS-CPL";
                    }
                    break;
                case _brdType_NavLight:
                    //Navlight
                    if (iSWID == 0)
                    {
                        strType = "NAVL-CPL";
                    }
                    break;
                case _brdType_16chAP:
                    //16ch AP
                    if (iSWID == 0)
                    {
                        strType = "16-CH-AP";
                    }
                    break;
                case _brdType_FireAP:
                    //Fire AP
                    if (iSWID == 0)
                    {
                        strType = "FIRE-AP";
                    }
                    break;
                case _brdType_Bnwas:
                    //_brdType_Bnwas
                    if (iSWID == 0)
                    {
                        strType = "BNWAS-PANEL";
                    }
                    break;
            }

            return strType;
        }

        // get error codes for TFTP error codes.
        // codes are sent bak from the XP TFTP Server
        // (Note. TFTP App do not use see RFC 1350)
        public string GetTFTPErrorCode(int i_iError)
        {
            // Codes outside 0 to 7 return this empty string, so callers get no text rather than an
            // exception.
            string strErr = "";

            switch (i_iError)
            {
                case 0:
                    strErr = "Not defined";
                    break;
                case 1:
                    strErr = "File not found";
                    break;
                case 2:
                    strErr = "Access violation";
                    break;
                case 3:
                    strErr = "Disk full or allocation exceeded";
                    break;
                case 4:
                    strErr = "Illegal TFTP operation";
                    break;
                case 5:
                    strErr = "Unknown transfer ID";
                    break;
                case 6:
                    strErr = "File already exists";
                    break;
                case 7:
                    strErr = "No such user";
                    break;
            }
            return strErr;
        }

        public string GetIOModType(int iXP, int iBoardNr)
        {
            // Empty when no board row has this XP and board number; otherwise the first matching
            // row's BoardType picks the name.
            string strReturn = "";
            int iMax = Table_Board_List.Count;
            long lBoardType;

            for (int i = 0; i < iMax; i++)
            {
                Table_Board tableRow = Table_Board_List[i];
                if (tableRow.XP == iXP && tableRow.BoardNr == iBoardNr)
                {
                    //Found!
                    lBoardType = tableRow.BoardType;

                    switch (lBoardType)
                    {
                        // These four codes also give an empty name, just like a missing row.
                        case 0:
                        case 255:
                        case 300:
                        case 400:
                            break;
                        case 6010888:
                            strReturn = "HPI";
                            break;
                        case 6010816:
                            strReturn = "HPI-DSP";
                            break;
                        case 6034802:
                            strReturn = "PMS";
                            break;
                        case 6034804:
                            strReturn = "AFAS";
                            break;
                        case 6030800:
                        case 6030801:
                        case 6030802:
                        case 6030804:
                        case 6030805:
                        case 6034805:
                            strReturn = "SAB";
                            break;
                        case 6040807:
                            strReturn = "BMS";
                            break;
                        // Every BoardType not listed above is reported as "STD".
                        default:
                            strReturn = "STD";
                            break;
                    }
                    break;
                }
            }
            return strReturn;
        }

        bool PathEndsWithDirectorySeparator(string path)
        {
            // Empty input returns false, so PathAddBackslash turns an empty path into just a
            // separator.
            if (path.Length == 0)
            {
                return false;
            }
            char ch = path[path.Length - 1];
            return ch == Path.DirectorySeparatorChar || ch == Path.AltDirectorySeparatorChar;
        }

        char GetDirectorySeparatorUsedInPath(string path)
        {
            // Picks the alternate separator as soon as it appears anywhere in the path, so mixed
            // paths get it; otherwise it picks the primary one.
            string sep = Path.AltDirectorySeparatorChar.ToString();
            if (path.Contains(sep)) return Path.AltDirectorySeparatorChar;
            return Path.DirectorySeparatorChar;
        }

        public string PathAddBackslash(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Trailing whitespace is trimmed first, so "C:\Setup " gives "C:\Setup\" and "C:/data"
            // gives "C:/data/". A path that already ends in either separator comes back trimmed
            // but otherwise unchanged.
            path = path.TrimEnd();
            if (PathEndsWithDirectorySeparator(path))
            {
                return path;
            }

            return path + GetDirectorySeparatorUsedInPath(path);
        }

        public int GetTypeLogging(int iXP)
        {
            // Starts at 0: the Type of the first List_XP_TypeLogging row for the XP replaces it.
            int iRetVal = 0;
            foreach (List_Type_Logging tableRow in List_XP_TypeLogging)
            {
                if (tableRow.Number == iXP)
                {
                    iRetVal = tableRow.Type; break;
                }
            }
            // A stored Type of 0 counts the same as a missing row, so the LCD menu check can still
            // raise the result to 1.
            if (iRetVal == 0)
            {
                iRetVal = CheckIfPal1131Logging(iXP);
            }
            return iRetVal;
        }

        public int CheckIfPal1131Logging(int iXP)
        {
            // Becomes 1 at the first general-menu row for the XP, and stays 0 when there is none.
            int iRetValue = 0;
            foreach (Table_LCD_GeneralMenu tableRow in Table_LCD_GeneralMenu_List)
            {
                if (tableRow.XP == iXP)
                {
                    iRetValue = 1;
                    break;
                }
            }
            return iRetValue;
        }
    }
    #endregion
}
