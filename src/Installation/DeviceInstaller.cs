/*
 * Runs a firmware installation for one network device on a worker thread and sends the selected
 * files to it over TFTP. Install unpacks the thread context and calls DeviceUploadHandler. That
 * method waits for the device to answer pings, sends the loader first when one is selected and not
 * yet done, and then uploads the remaining files through UploadFile, which retries. For loader
 * files, BeforeUploadFile reads the device's hardware and loader version through GetHWLoaderInfo
 * and may send a different loader first or refuse the upgrade. Per-file results go into the node's
 * upload result form, the node's ForeColor shows the outcome, and status text reaches a text box
 * through UI-thread marshalling. RequestStop clears a flag that the ping and retry loops check,
 * and DoneEvent is signalled when Install returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using XPUploading;
using FirmwareTool.Device;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// One instance serves one device node. The fields below belong to that run, while shared state
    /// such as the BIOS check flag, the error colour flag and the TFTP error text lives on
    /// FormFirmwareTool.MyApp.
    /// </summary>
    public class DeviceInstaller

    {    
        /// <summary>
        /// May be null, in which case InvokeChangeControlText does nothing, so status messages are
        /// only printed to the console.
        /// </summary>
        private TextBox _textBoxStatus;
        /// <summary>
        /// Handed to DeviceProperties when GetHWLoaderInfo reads the device's hardware and version
        /// data.
        /// </summary>
        private readonly EthInfo_Collector _infoCollector;
        /// <summary>
        /// Block size passed to every TFTP Put in UploadFile.
        /// </summary>
        private const int deviceTFTPBlockSize = 512;
        private static Color defaultColor = Color.Black;
        /// <summary>
        /// ForeColor values for the node: green after InstallSuccess, red after InstallFailed, and
        /// orange when a ping wait times out or a run is cancelled.
        /// </summary>
        private static Color successfulUploadColor = Color.Green;
        private static Color failedUploadColor = Color.Red;
        private static Color timeoutUploadColor = Color.Orange;

        /// <summary>
        /// Backing field for SuccesfulInstall, written only through InstallFailed and
        /// InstallSuccess.
        /// </summary>
        private bool _successfulInstall;
        /// <summary>
        /// Written by RequestStop from another thread and read by the worker's ping, file and retry
        /// loops. Marked volatile so each read sees the latest value.
        /// </summary>
        private volatile bool _allowThread;
        /// <summary>
        /// Belongs to the caller; Install sets it once DeviceUploadHandler returns, whichever path
        /// it returned by.
        /// </summary>
        private ManualResetEvent _doneEvent;
        public PraxisDeviceNode DeviceNode;
        /// <summary>
        /// Cleared at the start of each DeviceUploadHandler run. Within this class it is set only
        /// when ProtectCopyCheck reads 0, so a caller can tell that failure apart from others.
        /// </summary>
        public bool DoNoRetry;

        /// <summary>
        /// Signature used with BeginInvoke to run ChangeControlText on the control's UI thread.
        /// </summary>
        internal delegate void ChangeControlTextDel(Control control, string text);
        private delegate void TreeNodeCheckChangeDel(TreeNode control, bool checkStatus);

        /// <summary>
        /// These values are filled by GetHWLoaderInfo and cleared by ResetHWandRevision.
        /// uiLoaderVersion feeds the loader version checks, where 0 means the device reported no
        /// valid loader version.
        /// </summary>
        private string strHWRev {get;set;}
        private string strHWProc {get;set;}
        private int    iHWProc {get;set;}
        private string strHWProcType {get;set;}
        private int    iHWProcType {get;set;}
        private UInt32 uiLoaderVersion {get;set;}
        private UInt32 uiFirmwareVersion {get;set;}

        /// <summary>
        /// Called by the constructor and at the start of each GetHWLoaderInfo, so values from an
        /// earlier read cannot carry into the next version check.
        /// </summary>
        public void ResetHWandRevision()
        {
            this.strHWRev = "";
            this.strHWProc = "";
            this.iHWProc = 0;
            this.strHWProcType = "";
            this.iHWProcType = 0;
            this.uiLoaderVersion = 0;
            this.uiFirmwareVersion = 0;
        }


        /// <summary>
        /// The reported loader version is turned into a dotted string and the first two fields are
        /// read from it. It returns true when that version is at or below i_iVer1.i_iVer2, the
        /// first field deciding unless it equals i_iVer1. When no loader is known,
        /// MakeInvalid is used and parsing may fail, which leaves fields at 0. In that case 0 &lt;=
        /// limit gives true, so an unknown version counts as needing the update.
        /// </summary>
        public bool NeedUpdateVersionCheck(int i_iVer1, int i_iVer2, int i_iVer3, int i_iVer4 )
        {
            VersionInfo curVersion = new VersionInfo();
            bool UpgradeNeeded = false;

            if (this.uiLoaderVersion == 0)
            {
                curVersion.MakeInvalid();
            }
            else
            {
                curVersion.Set( this.uiLoaderVersion );
            }
            String curVersionStr = curVersion.ToString();
            int curVersion_1 = 0;
            int curVersion_2 = 0;
            int curVersion_3 = 0;
            int curVersion_4 = 0;

            string strLeft  = "";
            string strRight = "";
            string strNum   = "";

            if (FormFirmwareTool.MyApp.GetLeftAndRightString(curVersionStr, ref strLeft, ref strRight, false))
            {
                strNum = strLeft;
                Int32.TryParse(strNum, out curVersion_1);
                // The right part is taken without its first character before the next split, so
                // each pass peels off one field from the left.
                curVersionStr = strRight.Substring(1, strRight.Length - 1);
                strLeft = ""; strRight = ""; strNum = "";
                if (FormFirmwareTool.MyApp.GetLeftAndRightString(curVersionStr, ref strLeft, ref strRight, false))
                {
                    strNum = strLeft;
                    Int32.TryParse(strNum, out curVersion_2);
                    curVersionStr = strRight.Substring(1, strRight.Length - 1);
                    strLeft = ""; strRight = ""; strNum = "";
                    // Fields 3 and 4 are parsed, but the comparison below uses only the first two,
                    // and i_iVer3 and i_iVer4 are not read.
                    if (FormFirmwareTool.MyApp.GetLeftAndRightString(curVersionStr, ref strLeft, ref strRight, false))
                    {
                        strNum = strLeft;
                        Int32.TryParse(strNum, out curVersion_3);
                        curVersionStr = strRight.Substring(1, strRight.Length - 1);
                        strLeft = ""; strRight = ""; strNum = "";
                        if (FormFirmwareTool.MyApp.GetLeftAndRightString(curVersionStr, ref strLeft, ref strRight, false))
                        {
                            strNum = strLeft;
                            Int32.TryParse(strNum, out curVersion_4);
                        }
                    }
                }
            }

            // Example with limit 2.17: parsed 2 and 17 gives true, 2 and 18 gives false, any 1.x
            // gives true, and any 3.x gives false.
            if ((curVersion_1 >= 0) && (curVersion_1 <= i_iVer1))
            { // XP-Loader Version 
                if ((curVersion_1 < i_iVer1) || ((curVersion_2 >= 0) && (curVersion_2 <= i_iVer2)))
                { // XP-Loader Revision 
                    UpgradeNeeded = true;
                }
            }

            return UpgradeNeeded;
        }


        /// <summary>
        /// Applies the same rule as the string overload, but reads the fields from the bytes of
        /// Testversion in BitConverter's memory order. Byte 0 is compared to i_Ver1 and byte 1 to
        /// i_Ver2. On a little-endian machine, 0x1102 gives bytes 2 and 0x11 (17).
        /// </summary>
        public bool NeedUpdateVersionCheck(UInt32 Testversion, byte i_Ver1, byte i_Ver2, byte i_Ver3, byte i_Ver4)
        {
            byte[] tbyte = BitConverter.GetBytes(Testversion);
            byte Ver1 = tbyte[0];
            byte Ver2 = tbyte[1];

            // Example with limit 2,17: Ver1 2 and Ver2 17 return true, Ver1 2 and Ver2 18 return
            // false, and a Ver1 below 2 returns true whatever Ver2 is.
            if ((Ver1 >= 0) && (Ver1 <= i_Ver1))
            { // XP-Loader Version 
                if ((Ver1 < i_Ver1) || ((Ver2 >= 0) && (Ver2 <= i_Ver2)))
                { // XP-Loader Revision 
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// The hardware fields start cleared. The done event and the status box belong to the
        /// caller and are only signalled or written here.
        /// </summary>
        public DeviceInstaller(PraxisDeviceNode deviceNode, ManualResetEvent mrEvent, TextBox textBoxStatus, EthInfo_Collector infoCollector )
		{            
			DeviceNode = deviceNode;
            _doneEvent = mrEvent;
            _textBoxStatus = textBoxStatus;
            _infoCollector = infoCollector;
            this.ResetHWandRevision();
		}

		/// <summary>
		/// Only InstallFailed and InstallSuccess change it. Ping timeouts and cancelled waits
		/// return without touching it, so it keeps its previous value.
		/// </summary>
		public bool SuccesfulInstall
		{
            get
            {
                return _successfulInstall;
            }
            private set
            {
                _successfulInstall = value;
            }
		}

        public ManualResetEvent DoneEvent
        {
            get 
            { 
                return _doneEvent; 
            }
        }

        /// <summary>
        /// threadContext must be an object[] holding an InstallModes followed by two bools; any
        /// other shape throws on the casts before any work starts.
        /// </summary>
        public void Install(Object threadContext)
		{
			object[] contextArray = (object[])threadContext;
			InstallModes mode = (InstallModes) contextArray[0];
            bool forceLoader = (bool)contextArray[1];
            bool autoRestart = (bool)contextArray[2];

		    // Set back to true on every run, so a stop requested before the thread reaches this
		    // line is overwritten.
		    _allowThread = true;

			DeviceUploadHandler(DeviceNode, mode, forceLoader, autoRestart );
			// Reached after every return path of DeviceUploadHandler, including timeouts, failed
			// uploads and the copy protection stop.
			_doneEvent.Set();
		}

        /// <summary>
        /// Only clears the flag. Loops notice it at their next check, and the flag does not reach a
        /// Put that is already running.
        /// </summary>
        public void RequestStop()
		{
			_allowThread = false;
		}

		/// <summary>
		/// Returns true once the device reports a valid firmware version, after copying its
		/// hardware and version data into this instance. Returns false if no valid data arrives
		/// within the poll window.
		/// </summary>
		public bool GetHWLoaderInfo(PraxisDeviceNode deviceToHandle, bool i_bSetLoader )
		{
			const int iWaitLoops = 250;
            bool RetVal = false;

            // With i_bSetLoader the device is first reset through UDP with argument 2 and given 3
            // s. Both calls in this class pass false.
            if (i_bSetLoader)
            {
                PraxisUDP LFTtool = new PraxisUDP();
                LFTtool.fResetXProcessor(deviceToHandle.IPAddress.ToString(), 2);
                Thread.Sleep(3000);
            }

            this.ResetHWandRevision();
			// Starts the message collector; StopGetInfoFromMsg below ends it whether or not data
			// came in.
			DeviceProperties infoCollect = new DeviceProperties(FormFirmwareTool.MyApp.deviceTableCollection, deviceToHandle, _infoCollector );
			infoCollect.GetInfoFromMsg();
			
			int i = 0;
			// Polls every 100 ms while i runs from 1 to 251, so the wait gives up after about 25 s
			// without data.
			do 
			{
				Thread.Sleep(100);
				i++;
                if (infoCollect.userControlGeneralDevInfo1.ver_FirmwareVersion.IsValid())
                {
	  				RetVal = true;
	   				this.strHWRev = infoCollect.userControlGeneralDevInfo1.strHWRev;
	   				this.strHWProc = infoCollect.userControlGeneralDevInfo1.strHWProc;
	   				this.iHWProc = infoCollect.userControlGeneralDevInfo1.iHWProc;
	   				this.strHWProcType = infoCollect.userControlGeneralDevInfo1.strHWProcType;
					this.iHWProcType = infoCollect.userControlGeneralDevInfo1.iHWProcType;
	   				this.uiLoaderVersion = infoCollect.userControlGeneralDevInfo1.ver_LoaderVersion.IsValid() ? infoCollect.userControlGeneralDevInfo1.ver_LoaderVersion.Get() : 0;
	   				this.uiFirmwareVersion = infoCollect.userControlGeneralDevInfo1.ver_FirmwareVersion.IsValid() ? infoCollect.userControlGeneralDevInfo1.ver_FirmwareVersion.Get() : 0;
	   				break;
				}
			} while (i <= iWaitLoops);

			infoCollect.StopGetInfoFromMsg();

			Thread.Sleep(520);

			return RetVal;
		}

		/// <summary>
		/// Returns true when the caller should go on and upload info, and false when this method
		/// has already called InstallFailed. Only loader entries get checked, and only while a
		/// loader is selected; every other file passes straight through.
		/// </summary>
		private bool BeforeUploadFile(FileInstallInfo info, PraxisDeviceNode nodeToHandle, TFTPClient deviceTFTP )
		{
			bool updateFirst = true;

			if (!nodeToHandle.installationForm.loaderFile)
			{
				return true;
			}

            if (info.fileType != FileType.Loader)
            {
                return true;
            }
				
				// Check were files are located :
				// We have the following situation:
				// There are 3 LCD loaders:
				// - \\Resource\\Firmware\\loader-lcd.bin  // older LCD4xl or previous loaders 
				// - \\Resource\\Firmware\\loader-lcd4e.bin  // new LCD4xl or previous loaders 
				// - \\Resource\\Firmware\\loader-tft.bin (for TFT, including 15")
			{
				// Lower-cased so that the fixed file name comparisons below ignore case.
				string strSellectedFileName = nodeToHandle.installationForm.loaderFileName;
				strSellectedFileName = strSellectedFileName.ToLower();

				string strRegularExpressionToFindStringAfterLastSlash = "\\b[\\\\/]w*\\b";

				string strFileName = "";
				string strDirName = "";
				string strNewInstallFileName = "";

				// RightToLeft makes the match search from the end of the path, so Index is taken
				// from the last backslash or slash in the string; the name is split at Index + 1.
				// The folder keeps its case, as file names do on other systems than Windows.
				Match match = Regex.Match(strSellectedFileName, strRegularExpressionToFindStringAfterLastSlash, RegexOptions.RightToLeft);
				if (match.Success)
				{
                    //This calculated the index and then removes the filename to use for Path and for Copy new Filename
                    strFileName = strSellectedFileName.Substring(match.Index + 1, strSellectedFileName.Length - (match.Index + 1));
					// The folder part keeps its trailing separator, so a file name can be appended
					// to it directly. If no separator matches, both parts stay empty and the file
					// falls through to the final else, which uploads it without checks.
					strDirName = nodeToHandle.installationForm.loaderFileName.Substring(0, match.Index + 1);
				}

				// NOTE: LCD and XP4E loader require a different procedure when the loader version is different, 
				//       the firmware needs to be installed twice, due to the way the flash sectors are being reprogrammed
				//

				// Check for Flat File getting installed
				if (strFileName == "loader-lcd4e.bin")
				{
					// When the device loader is at or below 2.17, or unknown, loader-lcd.bin from
					// the same folder is sent first. After 3 s the names are set back, so the
					// caller's upload of loader-lcd4e.bin becomes the second step.
					if (GetHWLoaderInfo(nodeToHandle, false))
					{
						if (NeedUpdateVersionCheck(2, 17, 0, 0))
						{
							strNewInstallFileName = strDirName + "loader-lcd.bin";
							// The node's loader file name changes here and is set back below only
							// after the first upload succeeds.
							nodeToHandle.installationForm.loaderFileName = strNewInstallFileName;
							// info is a struct passed by value, so this new targetFile reaches
							// only the UploadFile call here; the caller keeps its own copy.
							info.targetFile = strNewInstallFileName;
							if (!UploadFile(info, nodeToHandle, deviceTFTP))
							{
								InstallFailed(nodeToHandle);
								return false;
							}
							Thread.Sleep(3000);

							strNewInstallFileName = strDirName + "loader-lcd4e.bin";
							nodeToHandle.installationForm.loaderFileName = strNewInstallFileName;
							info.targetFile = strNewInstallFileName;

                        }
					}
					else
					{
						// With no device data inside the poll window the install fails instead of
						// guessing the loader version.
						InstallFailed(nodeToHandle);
                        Console.WriteLine("No information retrieved for putting loader-lcd4e.");
                        InvokeChangeControlText(this._textBoxStatus, "No information retrieved for putting loader-lcd4e; LCD " + info.deviceIP.ToString());
						return false;
					}
				}
				else
					if (strFileName == "loader-xp4e.bin")
					{
						// Same two-step path as the LCD case, with loader-xp.bin sent first and
						// loader-xp4e.bin restored afterwards.
						if (GetHWLoaderInfo(nodeToHandle, false))
						{
							if (NeedUpdateVersionCheck(2, 17, 0, 0))
							{
								strNewInstallFileName = strDirName + "loader-xp.bin";
								nodeToHandle.installationForm.loaderFileName = strNewInstallFileName;
								info.targetFile = strNewInstallFileName;
								if (!UploadFile(info, nodeToHandle, deviceTFTP))
								{
									InstallFailed(nodeToHandle);
									return false;
								}
								Thread.Sleep(3000);

								// restore values
								strNewInstallFileName = strDirName + "loader-xp4e.bin";
								nodeToHandle.installationForm.loaderFileName = strNewInstallFileName;
								info.targetFile = strNewInstallFileName;
							}
						}
						else
						{
							InstallFailed(nodeToHandle);
                            Console.WriteLine("No information retrieved for putting loader-xp4e.");
                            this.InvokeChangeControlText(this._textBoxStatus, "No information retrieved for putting loader-xp4e; XP " + info.deviceIP.ToString());
							return false;
						}
                     }
					 else
						if ((strFileName == "loader-tft.bin") || ( strFileName == "loader-tft-24.bin" ) || ( strFileName == "loader-tft-hcs.bin" ))
						{
							if (GetHWLoaderInfo(nodeToHandle, false))
							{
                                VersionInfo InstVer = new VersionInfo();
                                VersionInfo CurVer = new VersionInfo();
                                VersionInfo TestVer = new VersionInfo();
                                VersionInfo ToVer = new VersionInfo();
                                bool debug = Settings.debug;
								InstVer.Set( this.uiLoaderVersion );
							    // The file version is read from the file on disk at the rebuilt
							    // path, in the original folder case.
							    CurVer.Set( FirmwareChecker.GetFileVersion(strDirName + strFileName) );

                                // This is first test
                                TestVer.Set(33949952);
								// TestVer equals ToVer here, so the rule becomes: a device below
								// this version may not take a file at or above it.
								ToVer.Set(33949952);
                                // Each Settings skip flag turns off one check, while the debug
                                // flag only adds console output.
                                if (Settings.skip_test_6006u09)
                                {
                                    if (debug)
                                        Console.WriteLine("SKIP Check upgrade TFT Loader to Release: 2014-06-28 (6.0.0.6_U09)");
                                }
                                else
								{
                                    if (debug)
                                    {
							   		    Console.WriteLine("Debug: " + strFileName + " Version: v" + InstVer.ToString() + " to v" + CurVer.ToString() + " Check range v" + TestVer.ToString() + "-v" + ToVer.ToString() );
							   		    Console.WriteLine("Check upgrade TFT Loader to Release: 2014-06-28 Update 09 (6.0.0.6_U09)");
									}

								    // Example with Get values 33949951 for the device and 33949952
								    // for the file: all three tests hold, so the install is
								    // refused. A device value of 33949952 passes, because it is no
								    // longer older than the file.
								    if (InstVer.Get() < CurVer.Get() )
								    { //Saved version need to go to 33949952 first before going higher.
										if ( InstVer.Get() < TestVer.Get() && CurVer.Get() >= ToVer.Get() )
                                   		{
											InstallFailed(nodeToHandle);
		 						       		Console.WriteLine("First Upgrade TFT Loader to Release: Release 2014-06-28 Update 09 (6.0.0.6_U09)");
		 						       		this.InvokeChangeControlText(this._textBoxStatus, "First Upgrade TFT Loader to Release: 2014-06-28 (6.0.0.6_U09); TFT " + info.deviceIP.ToString());
											return false;
										}
									}
                                }

                                // This range has a gap. A device below 34734080 may not jump to a
                                // file at or above 35061760, but files between the two values are
                                // allowed.
                                TestVer.Set(34734080);
								ToVer.Set(35061760);
                                if (Settings.skip_test_60111u00)
                                {
                                    if (debug)
                                        Console.WriteLine("SKIP Check upgrade TFT Loader to Release: 2019-12-07 (6.0.1.11)");
                                }
                                else
								{
                                    if (debug)
                                    {
							    	    Console.WriteLine("Debug: " + strFileName + " Version: v" + InstVer.ToString() + " to v" + CurVer.ToString() + " Check range v" + TestVer.ToString() + "-v" + ToVer.ToString() );
							    	    Console.WriteLine("Check upgrade TFT Loader to Release: 2019-12-07 (6.0.1.11)");
									}
                                
								    if (InstVer.Get() < CurVer.Get() ) 
                                    { //Saved version need to go to 34734080  first before going higher.
										// Example: device 34700000 with file 35061760 is refused,
										// while the same device with file 34900000 passes because
										// the file is below ToVer.
										if ( InstVer.Get() < TestVer.Get() && CurVer.Get() >= ToVer.Get() )
                                   		{
											InstallFailed(nodeToHandle);
		 						       		Console.WriteLine("First Upgrade TFT Loader to Release: 2019-12-07 (6.0.1.11)");
		 						       		this.InvokeChangeControlText(this._textBoxStatus, "First Upgrade TFT Loader to Release: 2019-12-07 (6.0.1.11); TFT " + info.deviceIP.ToString());
											return false;
										}
                                    }
								}
							 }
							 else
							 {
								 InstallFailed(nodeToHandle);
                                 Console.WriteLine("No information retrieved for putting loader-tft.");
                                 this.InvokeChangeControlText(this._textBoxStatus, "No information retrieved for putting loader-tft; TFT " + info.deviceIP.ToString());
								 return false;
							 }
						}
						else
						{
							// Any other loader name, including an empty one from an unsplit path,
							// is uploaded without version checks.
							return true;
						}
			} // End Check were files are located 

			// Reached when the LCD, XP or TFT checks pass; the caller then uploads the loader
			// named in its own info.
			return updateFirst;
		}

        /// <summary>
        /// The steps run in a fixed order: reach the device, send the loader, wait 5 s, reach the
        /// device again, then send the other files. Any failure returns at once with the node
        /// coloured, and only finishing the list calls InstallSuccess.
        /// </summary>
        private void DeviceUploadHandler(PraxisDeviceNode nodeToUpload, InstallModes mode, bool forceLoader, bool autoRestart)
        {
            // Measures the time between ARP table clears in the ping waits.
            Stopwatch stopPingWatch = Stopwatch.StartNew();
 
            string deviceIP =  nodeToUpload.IPAddress.ToString();
			// One TFTP client is reused for every file sent to this device.
			TFTPClient deviceTFTP = new TFTPClient(deviceIP);
			int iWaitLoops;
			int iTryCount = 2;
            int iStatus = 0;

            DoNoRetry = false;
            
            // Upload status is reset only when this device differs from iCurXPNr on the app.
            if (FormFirmwareTool.MyApp.iCurXPNr != nodeToUpload.DeviceNumber)
            {
                FormFirmwareTool.MyApp.ResetStatusUpload(nodeToUpload.DeviceNumber);
            }

			iWaitLoops = 120;
			//Wait till the device can be connected through TGTP
            iStatus = 0;
            // Up to 120 passes of XPPinger with 2 tries each. The wait stops early on a reply or
            // once RequestStop has cleared _allowThread.
            for (int iLoop = 0; ((iLoop < iWaitLoops) && (iStatus == 0) && _allowThread); iLoop++)
            {
			// When bResetArpTable is set, arp -d runs without a window and the stopwatch restarts.
			// The 30 s test is therefore measured from the previous clear, and any pass that
			// follows within 30 s clears the table again.
			if ((FormFirmwareTool.MyApp.bResetArpTable == true) && (stopPingWatch.Elapsed < TimeSpan.FromSeconds(30)) )
			{
			  Process.Start(new ProcessStartInfo("arp", "-d") { CreateNoWindow = true, UseShellExecute = false });
			  stopPingWatch.Restart();
			  }
				iStatus = XPPinger(deviceIP, iTryCount);
            }
			// A cancelled wait also lands here with status 0, so cancellation colours the node
			// orange and returns without calling InstallFailed.
			if ( iStatus != 1 ) 
			{
				nodeToUpload.ForeColor = timeoutUploadColor;
			    Console.WriteLine("Communication with device timed-out. Lost communication with device for more than 1 minute.");
				return;
			}

			// The loader goes first, and only when it is selected and not already marked
			// Successful.
			if (InstallLoader(nodeToUpload))
			{
				if (!LoaderFileUploader(nodeToUpload, deviceTFTP, mode))
				{
					// The above upload failed, drop out of the function
					InstallFailed(nodeToUpload);
					return;
				}
				// After a new loader, every other file is set back to NoAttempt, so
				// PopulateInstallList picks all of them up again.
				ResetInstallList(nodeToUpload);
            }

            // Pause after the loader step before pinging again. The stopwatch restart gives the
            // ARP logic a fresh window.
            Thread.Sleep(5000);
            stopPingWatch.Restart();
            
			//raise installfinished event after status change
			nodeToUpload.FileInstallFinished?.Invoke();

			//wait before lets append more software (Wait till the device can be connected through TGTP)
            iStatus = 0;
            for (int iLoop = 0; ((iLoop < iWaitLoops) && (iStatus == 0) && _allowThread); iLoop++)
            {
			if ((FormFirmwareTool.MyApp.bResetArpTable == true) && (stopPingWatch.Elapsed < TimeSpan.FromSeconds(30)) )
			{
			  Process.Start(new ProcessStartInfo("arp", "-d") { CreateNoWindow = true, UseShellExecute = false });
			  stopPingWatch.Restart();
			  }
				iStatus = XPPinger(deviceIP, iTryCount);
			}
			if ( iStatus != 1 ) 
			{
				nodeToUpload.ForeColor = timeoutUploadColor;
			    Console.WriteLine("Communication with device timed-out. Lost communication with device for more than 1 minute.");
				return; 
			}

			// The list never holds a Loader entry, so BeforeUploadFile returns true for each item
			// in the loop below.
			LinkedList<FileInstallInfo> files = PopulateInstallList(nodeToUpload,mode);

			foreach (FileInstallInfo info in files)
			{
				// Cancellation only recolours the node here. The following UploadFile then makes
				// no attempt and returns false, unless the entry has no file name, so the node
				// ends red through InstallFailed.
				if (!_allowThread) nodeToUpload.ForeColor = timeoutUploadColor; //mark node for cancelled
                // With an OEM record, the BIOS file is read and its copy protection value checked
                // before any file is sent. This happens only while bStatusGetBIOSFile is still
                // unset.
                if (FormFirmwareTool.MyApp.structTableOEM.RecordFound)
                {
                    bool CopyProtectionOk = true;
                    if (!FormFirmwareTool.MyApp.bStatusGetBIOSFile)
                    {
                        // The retrieve flags stay raised only around GetBIOSFile and the 1.5 s
                        // wait, then they are cleared.
                        FormFirmwareTool.MyApp.iRetrieveBIOS = 1; // ScreenShot/BIOSinfo
                        FormFirmwareTool.MyApp.bRetrieveBIOSFile = true;
                        FormFirmwareTool.MyApp.GetBIOSFile(nodeToUpload.DeviceNumber);
                        Thread.Sleep(1500);
                        FormFirmwareTool.MyApp.bRetrieveBIOSFile = false;
                        FormFirmwareTool.MyApp.iRetrieveBIOS = 0;
                        // A zero check value stops the whole run. It sets the error colour flag
                        // read by ChangeControlText and sets DoNoRetry.
                        if (FormFirmwareTool.MyApp._biosFileRead.ProtectCopyCheck == 0)
                        {
                            CopyProtectionOk = false;
                            string strLogText = "Copy Protection Code is not available, no installation possible";
                            FormFirmwareTool.MyApp.iDoErrorColor = 1;
                            Console.WriteLine(strLogText);
                            InvokeChangeControlText(_textBoxStatus, strLogText);
                            DoNoRetry = true;
                            InstallFailed(nodeToUpload);
                            return;
                        }
                        // Set only after the check passes, so a failed check runs again on the
                        // next attempt.
                        FormFirmwareTool.MyApp.bStatusGetBIOSFile = true;
                    }

                    if (CopyProtectionOk)
                    {
						// Nested if: UploadFile runs only when BeforeUploadFile returns true.
						if (BeforeUploadFile(info, nodeToUpload, deviceTFTP))
                        if (!UploadFile(info, nodeToUpload, deviceTFTP))
                        {
                            InstallFailed(nodeToUpload);
                            return;
                        }
                    }
				}
				else
				{
					if (BeforeUploadFile(info, nodeToUpload, deviceTFTP))
					if (!UploadFile(info, nodeToUpload, deviceTFTP))
					{
						InstallFailed(nodeToUpload);
						return;
					}
				}
				//raise installfinished event after status change
				nodeToUpload.FileInstallFinished?.Invoke();
			}
			// Reached only when UploadFile returned true for every listed file, whether or not a
			// loader was sent in this run.
			InstallSuccess(nodeToUpload);
		}

		/// <summary>
		/// Builds fresh install info for the loader. BeforeUploadFile may send a preliminary loader
		/// or refuse before the real upload.
		/// </summary>
		private bool LoaderFileUploader(PraxisDeviceNode nodeToHandle, TFTPClient deviceTFTP, InstallModes mode)
		{
			// If the file isnt selected thats perfectly fine = simply dont upload it
			if (!nodeToHandle.installationForm.loaderFile) return true;

			FileInstallInfo info = GetInstallInfo(nodeToHandle, FileType.Loader);
			// The && short-circuits. When BeforeUploadFile returns false it has already called
			// InstallFailed, and the caller calls it again, which only sets the same colour and
			// flag.
			return BeforeUploadFile(info, nodeToHandle, deviceTFTP) && UploadFile(info, nodeToHandle, deviceTFTP);
		}

		/// <summary>
		/// The loader status is left alone, so a loader just sent keeps its Successful mark and is
		/// not sent again on a rerun.
		/// </summary>
		private void ResetInstallList(PraxisDeviceNode nodeToHandle)
		{
			nodeToHandle.uploadResultForm.applicationUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.setupUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.retainUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.factoryDefaultUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.p1131rUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.p1131gUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.languagePackUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
			nodeToHandle.uploadResultForm.afasUpload = (int)DeviceInstallResultForm.UploadSuccess.NoAttempt;
		}

		/// <summary>
		/// It is true only when a loader is selected and has not already been sent with success
		/// (status Successful).
		/// </summary>
		private bool InstallLoader(PraxisDeviceNode nodeToHandle)
		{
			if (nodeToHandle.installationForm.loaderFile && nodeToHandle.uploadResultForm.loaderUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Selected files are added in this fixed order. A file already marked Successful is
		/// skipped unless the mode is Full. If nothing is selected, the list is empty and the run
		/// is reported as a success.
		/// </summary>
		private LinkedList<FileInstallInfo> PopulateInstallList(PraxisDeviceNode nodeToHandle, InstallModes mode)
		{
			LinkedList<FileInstallInfo> installFiles = new LinkedList<FileInstallInfo>();
			if (nodeToHandle.installationForm.applicationFile)
			{
				if (nodeToHandle.uploadResultForm.applicationUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.Application));
				}
			}
			if (nodeToHandle.installationForm.setupFile)
			{
				if (nodeToHandle.uploadResultForm.setupUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.Setup));
				}
			}
			if (nodeToHandle.installationForm.retainFile)
			{
				if (nodeToHandle.uploadResultForm.retainUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.Retain));
				}
			}
			if (nodeToHandle.installationForm.factoryDefaultFile)
			{
				if (nodeToHandle.uploadResultForm.factoryDefaultUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.Factory));
				}
			}
			if (nodeToHandle.installationForm.p1131rFile)
			{
				if (nodeToHandle.uploadResultForm.p1131rUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.P1131R));
				}
			}
			if (nodeToHandle.installationForm.p1131gFile)
			{
				if (nodeToHandle.uploadResultForm.p1131gUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.P1131G));
				}
			}
			if (nodeToHandle.installationForm.lpFile)
			{
				if (nodeToHandle.uploadResultForm.languagePackUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.LangPack));
				}
			}
			if (nodeToHandle.installationForm.afasFile)
			{
				if (nodeToHandle.uploadResultForm.afasUpload != (int)DeviceInstallResultForm.UploadSuccess.Successful || mode == InstallModes.Full)
				{
					installFiles.AddLast(GetInstallInfo(nodeToHandle, FileType.AFASCFG));
				}
			}

			return installFiles;
		}

		/// <summary>
		/// DeviceNumber is copied in because UploadFile checks it for device 249.
		/// </summary>
		private static FileInstallInfo GetInstallInfo(PraxisDeviceNode nodeToHandle, FileType type)
		{
			return new FileInstallInfo
			{
				deviceIP = nodeToHandle.IPAddress,
				fileType = type,
				targetFile = GetInstallFile(nodeToHandle, type),
				installMessage = GetInstallMessage(nodeToHandle, type),
				successMessage = GetSuccessMessage(nodeToHandle, type),
				failedMessage = GetFailedMessage(nodeToHandle, type),
                DeviceNumber = nodeToHandle.DeviceNumber
			};
		}

		/// <summary>
		/// This order does not decide upload order; PopulateInstallList does.
		/// </summary>
		private enum FileType
		{
			Loader,
			Application,
			Setup,
			Retain,
			Factory,
			P1131R,
			P1131G,
			LangPack,
			AFASCFG
		}

		/// <summary>
		/// A value type, so copies passed to BeforeUploadFile and UploadFile are independent and
		/// edits to targetFile do not flow back to the caller.
		/// </summary>
		private struct FileInstallInfo
		{
			public IPAddress deviceIP;
			public FileType fileType;
			public string targetFile;
			public string installMessage;
			public string successMessage;
			public string failedMessage;
            public int DeviceNumber;
		}

		/// <summary>
		/// An unlisted type gives null, which UploadFile treats as nothing to send and returns
		/// true.
		/// </summary>
		private static string GetInstallFile(PraxisDeviceNode nodeToHandle, FileType type)
		{
           switch (type)
            {
                case FileType.Loader: return nodeToHandle.installationForm.loaderFileName;
                case FileType.Application: return nodeToHandle.installationForm.applicationFileName;
            	case FileType.Setup: return nodeToHandle.installationForm.setupFileName;
            	case FileType.Retain: return nodeToHandle.installationForm.retainFileName;
                case FileType.Factory: return nodeToHandle.installationForm.factoryDefaultFileName;
                case FileType.P1131R: return nodeToHandle.installationForm.p1131rFileName;
                case FileType.P1131G: return nodeToHandle.installationForm.p1131gFileName;
                case FileType.LangPack: return nodeToHandle.installationForm.lpFileName;
                case FileType.AFASCFG: return nodeToHandle.installationForm.afasFileName;
                default: return null;
			}
		}

		/// <summary>
		/// Example: device 3 with a loader gives "Installing Device 3 loader."; with debug on it
		/// reads "Installing Device 3 Thread-id 7 loader." for thread 7.
		/// </summary>
		private static string GetInstallMessage(PraxisDeviceNode nodeToHandle, FileType type)
		{
			string message = "Installing Device " + nodeToHandle.DeviceNumber;
            if (Settings.debug)
			   message = message + " Thread-id " + Thread.CurrentThread.ManagedThreadId;
			switch (type)
			{
                case FileType.Loader: return message + " loader.";
                case FileType.Application: return message + " application.";
                case FileType.Setup: return message + " setup file.";
                case FileType.Retain: return message + " retain file.";
                case FileType.Factory: return message + " factory defaults.";
                case FileType.P1131R: return message + " PAL1131R file.";
                case FileType.P1131G: return message + " PAL1131G file.";
                case FileType.LangPack: return message + " language pack.";
                case FileType.AFASCFG: return message + " AFAS configuration file.";
                default: return message + " unknown file type.";
			}
		}
		/// <summary>
		/// Example: device 3 with a setup file gives "Device 3 setup file successfully installed."
		/// </summary>
		private static string GetSuccessMessage(PraxisDeviceNode nodeToHandle, FileType type)
		{
			const string successMessage = "successfully installed.";
			switch (type)
			{
                case FileType.Loader: return "Device " + nodeToHandle.DeviceNumber + " loader " + successMessage;
                case FileType.Application: return "Device " + nodeToHandle.DeviceNumber + " application " + successMessage;
                case FileType.Setup: return "Device " + nodeToHandle.DeviceNumber + " setup file " + successMessage;
                case FileType.Retain: return "Device " + nodeToHandle.DeviceNumber + " retain file " + successMessage;
                case FileType.Factory: return "Device " + nodeToHandle.DeviceNumber + " factory defaults " + successMessage;
                case FileType.P1131R: return "Device " + nodeToHandle.DeviceNumber + " PAL1131R file " + successMessage;
                case FileType.P1131G: return "Device " + nodeToHandle.DeviceNumber + " PAL1131G file " + successMessage;
                case FileType.LangPack: return "Device " + nodeToHandle.DeviceNumber + " language pack " + successMessage;
                case FileType.AFASCFG: return "Device " + nodeToHandle.DeviceNumber + " AFAS configuration file " + successMessage;
                default: return "Device " + nodeToHandle.DeviceNumber + " unknown file type " + successMessage;
			}
		}

		/// <summary>
		/// Example: device 3 with a retain file gives "Device 3 retain file installation failed."
		/// UploadFile prints it after all attempts are used.
		/// </summary>
		private static string GetFailedMessage(PraxisDeviceNode nodeToHandle, FileType type)
		{
            const string failedMessage = "installation failed.";
			switch (type)
			{
                case FileType.Loader: return "Device " + nodeToHandle.DeviceNumber + " loader " + failedMessage;
                case FileType.Application: return "Device " + nodeToHandle.DeviceNumber + " application " + failedMessage;
                case FileType.Setup: return "Device " + nodeToHandle.DeviceNumber + " setup file " + failedMessage;
                case FileType.Retain: return "Device " + nodeToHandle.DeviceNumber + " retain file " + failedMessage;
                case FileType.Factory: return "Device " + nodeToHandle.DeviceNumber + " factory defaults " + failedMessage;
                case FileType.P1131R: return "Device " + nodeToHandle.DeviceNumber + " PAL1131R file " + failedMessage;
                case FileType.P1131G: return "Device " + nodeToHandle.DeviceNumber + " PAL1131G file " + failedMessage;
                case FileType.LangPack: return "Device " + nodeToHandle.DeviceNumber + " language pack " + failedMessage;
                case FileType.AFASCFG: return "Device " + nodeToHandle.DeviceNumber + " AFAS configuration file " + failedMessage;
                default: return "Device " + nodeToHandle.DeviceNumber + " unknown file type " + failedMessage;
			}
		}

		/// <summary>
		/// A type without a case leaves the result form unchanged.
		/// </summary>
		private static void SetInstallStatus(PraxisDeviceNode nodeToHandle, FileType type, DeviceInstallResultForm.UploadSuccess success)
		{
			switch (type)
			{
                case FileType.Loader: nodeToHandle.uploadResultForm.loaderUpload = (int)success; break;
                case FileType.Application: nodeToHandle.uploadResultForm.applicationUpload = (int)success; break;
                case FileType.Setup: nodeToHandle.uploadResultForm.setupUpload = (int)success; break;
                case FileType.Retain: nodeToHandle.uploadResultForm.retainUpload = (int)success; break;
                case FileType.Factory: nodeToHandle.uploadResultForm.factoryDefaultUpload = (int)success; break;
                case FileType.P1131R: nodeToHandle.uploadResultForm.p1131rUpload = (int)success; break;
                case FileType.P1131G: nodeToHandle.uploadResultForm.p1131gUpload = (int)success; break;
                case FileType.LangPack: nodeToHandle.uploadResultForm.languagePackUpload = (int)success; break;
                case FileType.AFASCFG: nodeToHandle.uploadResultForm.afasUpload = (int)success; break;
			}
		}

		/// <summary>
		/// Does not stop anything by itself; every caller returns right after it.
		/// </summary>
		private void InstallFailed(PraxisDeviceNode nodeToUpload)
		{
		    nodeToUpload.ForeColor = failedUploadColor;
				SuccesfulInstall = false;
			}

		private void InstallSuccess(PraxisDeviceNode nodeToUpload)
		{
		    nodeToUpload.ForeColor = successfulUploadColor;
			SuccesfulInstall = true;
		}

		/// <summary>
		/// Target of the marshalled call in InvokeCheckboxCheckChange.
		/// </summary>
		private void ControlCheckChange(TreeNode control, bool checkStatus)
		{
			control.Checked = checkStatus;
		}
	
		/// <summary>
		/// BeginInvoke queues the change on the UI thread and returns at once. A node that is not
		/// in a tree is set directly.
		/// </summary>
		private void InvokeCheckboxCheckChange(TreeNode control, bool checkStatus)
		{
			TreeView parent = control.TreeView;
			if (parent != null && parent.InvokeRequired)
			{
                parent.BeginInvoke(new TreeNodeCheckChangeDel(ControlCheckChange), new object[] { control, checkStatus });
			}
			else
				control.Checked = checkStatus;
		}

		/// <summary>
		/// Example: "C:\fw\app.bin" gives "app.bin".
		/// </summary>
		private static string FileNameExtractor(String filePath)
		{
			String fileName = null;
			// The name after the last backslash or directory separator; with neither in the path
			// the result is null, not the input.
			if (filePath == null) return filePath;
			for (int i = filePath.Length - 1; i >= 0; i--)
			{
				if (filePath[i].Equals('\\') || filePath[i].Equals(System.IO.Path.DirectorySeparatorChar))
				{
					fileName = filePath.Remove(0, i + 1);
					break;
				}
			}
			return fileName;
		}

		private static bool FilesToUpload(ref PraxisDeviceNode nodeToHandle)
		{
			if (nodeToHandle.installationForm.loaderFile ||
				nodeToHandle.installationForm.applicationFile ||
				nodeToHandle.installationForm.setupFile ||
				nodeToHandle.installationForm.retainFile ||
				nodeToHandle.installationForm.p1131rFile ||
				nodeToHandle.installationForm.p1131gFile ||
				nodeToHandle.installationForm.lpFile ||
				nodeToHandle.installationForm.afasFile)
			{
				return true;
			}
			return false;
		}

	   
		/// <summary>
		/// Sends one file with up to three attempts, each preceded by a ping wait, and records
		/// Successful or FailedAttempt on the node.
		/// </summary>
		private bool UploadFile(FileInstallInfo info, PraxisDeviceNode nodeToHandle, TFTPClient deviceTFTP)
		{
                    //uploading project file
					int iFileUploadDelay= 0;
                    if (info.targetFile == null)
                    {
                        return true;
                    }

					// Both the bare name and the full targetFile path are passed to Put.
					string strFileToUpload = FileNameExtractor(info.targetFile);

					// Device number 249 gets fixed target names for four file types; other types
					// keep the extracted name.
					if (info.DeviceNumber == 249)
					{
						if (info.fileType == FileType.Loader)
						{
							strFileToUpload = "PANEL_BL.BIN";
						}
						else if (info.fileType == FileType.Application)
						{
							strFileToUpload = "PANEL_FW.BIN";
						}
						else if (info.fileType == FileType.Setup)
						{
							strFileToUpload = "PANEL.CFG";
						}
						else if (info.fileType == FileType.P1131R)
						{
							strFileToUpload = "PANEL.XCP";
						}
					}

					// UploadDelay is read in milliseconds and used as the sleep before each Put.
					// Int32.Parse throws a FormatException on a non-numeric value.
					String strUploadDelay = (string)Properties.Settings.Default["UploadDelay"];
					if (string.IsNullOrEmpty(strUploadDelay) == false)
						iFileUploadDelay= Int32.Parse(strUploadDelay);

					// P1131G always waits 350 ms, whatever the setting says.
					if (info.fileType == FileType.P1131G)
					{
						iFileUploadDelay = 350;
					}
			Console.WriteLine(info.installMessage);
            this.InvokeChangeControlText(this._textBoxStatus, info.installMessage);

			const int uploadTryCount = 3;
			const int iWaitLoops = 120;
	 	    const int iTryCount = 5;
			int i;
            int iStatus = 0;

                // iStatus is not reset between attempts, so after one reply the later attempts
                // skip the ping wait.
                for (i = 0; ((i < uploadTryCount) && _allowThread); i++)
                {
	        	    // Up to 120 passes of 5 pings each. This inner loop does not check
	        	    // _allowThread.
	        	    for (int iLoop = 0; ((iLoop < iWaitLoops) && (iStatus == 0)); iLoop++)
            		{
						iStatus = XPPinger(info.deviceIP.ToString(), iTryCount);
                    }
			        // A failed ping on the first or second attempt still goes on to the Put; only
			        // the last attempt returns false here.
			        if ( iStatus != 1 ) 
                    {
                        nodeToHandle.ForeColor = timeoutUploadColor;
         			    Console.WriteLine("Communication with device timed-out. Communication with device could not be established.");
                        this.InvokeChangeControlText(this._textBoxStatus, "Error: No ping with " + info.deviceIP.ToString());
						if ( i == (uploadTryCount-1) )
               			{
							return false;
            			}
					}
                    try
                    {
                        Thread.Sleep(iFileUploadDelay);

                        deviceTFTP.Put(strFileToUpload, info.targetFile, deviceTFTPBlockSize);
                        // Status is written only on success or after the last failed attempt;
                        // earlier failures leave it unchanged.
                        SetInstallStatus(nodeToHandle, info.fileType, DeviceInstallResultForm.UploadSuccess.Successful);
                        Console.WriteLine(info.successMessage);
                        this.InvokeChangeControlText(this._textBoxStatus, info.successMessage);

						return true;
                    }
                    catch (Exception)
                    { 
                        if (i >= uploadTryCount - 1)
                        {
					        Console.WriteLine("Error in installing file. Erorr in reading file or with device communication.");
					
							// Prints the TFTP error details held on the app, then clears the
							// message so it is not printed again.
							if ( (FormFirmwareTool.MyApp.strExpError != null) && ( FormFirmwareTool.MyApp.strExpError.Length > 0 ) )
							{
                                Console.WriteLine("Error Code: " + FormFirmwareTool.MyApp.GetTFTPErrorCode(FormFirmwareTool.MyApp.iExpErrorNr) +
                                                                           ", Message: " + FormFirmwareTool.MyApp.strExpError);
								FormFirmwareTool.MyApp.strExpError = "";
							}
                            SetInstallStatus(nodeToHandle, info.fileType, DeviceInstallResultForm.UploadSuccess.FailedAttempt);
                        }

                        // Wait before we try again
                        Thread.Sleep(1000);

                        continue;
                    }
                } // for

                // Reached when all three attempts throw, when _allowThread is already false on
                // entry, or when a stop is requested between attempts.
                Console.WriteLine(info.failedMessage);
                return false;
        }

		// Simple Device PING	
		internal static int XPPinger(string sIPAddress, int iTries)
		{
			const int pingTimeOut = 500;
            int iStatus = 0;

			// Returns 1 on the first reply and 0 otherwise. A status of 2 from DoPingFunction only
			// adds a wait; it is never passed back.
			for (int i = 0; i < iTries; i++)
			{
                // Return
               //0 - No ping
               //1 - Ping ok
               //2 - Device is busy/error
                iStatus = FormFirmwareTool.MyApp.DoPingFunction(sIPAddress, pingTimeOut);
                if (iStatus == 1)
                {
                    return 1;
                }
                else if (iStatus == 2)
                {
                    // Example with iTries 5: a busy reply waits 500 × 5 = 2500 ms before the next
                    // try, so five busy replies take about 12.5 s plus ping time.
                    Thread.Sleep(pingTimeOut * iTries); // Wait longer for busy devices
                }
            }

            return 0;
		}
	
	   	/// <summary>
	   	/// Target of the marshalled call in InvokeChangeControlText. A nonzero iDoErrorColor on the
	   	/// app gives red with white text, and zero gives green with black text.
	   	/// </summary>
	   	internal void ChangeControlText(Control control, string text)
		{
		    control.Text = text;
			if (FormFirmwareTool.MyApp.iDoErrorColor != 0)
			{
				control.BackColor = Color.Red;
                control.ForeColor = Color.White;
            }
			else
			{
				control.BackColor = Color.Green;
                control.ForeColor = Color.Black;
			}
		}

		/// <summary>
		/// Off the UI thread, the text and colours change through ChangeControlText; on the UI
		/// thread, only the text is set.
		/// </summary>
		internal void InvokeChangeControlText(Control control, string text)
		{
            if (control == null)
            {
                return;
            }
			if (control.InvokeRequired)
			{
                control.BeginInvoke(new ChangeControlTextDel(ChangeControlText), new object[] { control, text });
			}
			else
			    control.Text = text;
			}
        		
	}
}
