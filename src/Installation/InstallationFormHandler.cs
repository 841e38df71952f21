/*
 * Decides which files a device's installation form offers and stores the chosen paths on that
 * form. RefreshForm sorts the device by its EthID_HW into stand-alone panel or networked device.
 * It then calls one Refresh method per file kind, and each one writes a flag and a file name on
 * deviceToHandle.installationForm. A Refresh method keeps a name already on the form while
 * FirmwareChecker.FileCheck still passes it; otherwise it builds a new candidate from names in
 * DeviceFileInformation or through a Locator that searches a per-device XP folder.
 * CheckAvailableFiles only raises the same flags, while the Refresh methods also clear them.
 */
using System;
using System.IO;

using FirmwareTool.Utilities;


namespace FirmwareTool.Installation
{
	/// <summary>
	/// Holds only static methods and no state of its own; every result is written into the
	/// DeviceInstallationForm of the node passed in.
	/// </summary>
	public class InstallationFormHandler
	{
		/// <summary>
		/// This function can be useful for stand-alone downloading.
		/// </summary>
		/// <param name="devInfo"></param>
		/// <returns></returns>
		public static bool IsStandAlonePanel(DeviceFileInformation devInfo)
		{
			// Stays false for any hardware ID not listed in the switch, so every other board type
			// is handled as a networked device.
			bool result = false;

			// The case labels must be compile-time constants from GlobalApp; five board types fall
			// through to the same branch that returns true.
			switch( devInfo.EthID_HW )
			{
				case GlobalApp._brdType_WinWipers:
				case GlobalApp._brdType_NavLight:
				case GlobalApp._brdType_16chAP:
				case GlobalApp._brdType_FireAP:
				case GlobalApp._brdType_Bnwas:
					result = true;
					break;
			}
			
			return result;
		}

		/// <summary>
		/// Refreshes the form with the files that are found based on the given criteria for each device.
		/// Stand-alone panels and networked devices are handled differently.
		/// </summary>
		/// <param name="deviceToHandle"></param>
		/// <param name="devInfo">Device specific information retrieved from file firmware and packages</param>
		/// <param name="firmwareFolder">Base folder for firmware of networked devices</param>
		/// <param name="setupFolder">Base folder for BIOS, setup & retain files</param>
		/// <param name="firmwareFolderStdAlone">Base folder for firmware of stand-alone devices</param>
		public static void RefreshForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string firmwareFolder, string setupFolder, string firmwareFolderStdAlone)
		{
			// The choice also selects the folders: stand-alone panels read loader, application,
			// setup, P1131R and language pack files from firmwareFolderStdAlone, networked devices
			// from firmwareFolder or setupFolder.
			bool bIsStandAlone = IsStandAlonePanel(devInfo);

			if (bIsStandAlone) //panel stand alone
			{
				// Stand-alone panels get no BIOS refresh, and the true argument switches the
				// loader, application, setup and P1131R refreshes to their stand-alone rules.
				RefreshLoaderForm(deviceToHandle, devInfo, firmwareFolderStdAlone, true);
				RefreshAppForm(deviceToHandle, devInfo, firmwareFolderStdAlone, true);
				RefreshSetupForm(deviceToHandle, devInfo, firmwareFolderStdAlone, true);
				// Retain, factory, P1131G and AFAS files come from setupFolder in both branches.
				RefreshRetainForm(deviceToHandle, devInfo, setupFolder);
				RefreshFactoryForm(deviceToHandle, devInfo, setupFolder);
				RefreshP1131RForm(deviceToHandle, devInfo, firmwareFolderStdAlone, true);
				RefreshP1131GForm(deviceToHandle, devInfo, setupFolder);
				// The language pack is left alone when a system configuration file is in use and
				// the form already holds a non-empty lpFileName, so that name is not replaced by
				// the search.
				bool bRefreshLP = true;
				if( FormFirmwareTool.MyApp.bUseSysConfigFile == true && deviceToHandle.installationForm.lpFileName != null && deviceToHandle.installationForm.lpFileName.Length > 0)
					bRefreshLP = false;
				if( bRefreshLP == true )
					RefreshLPForm(deviceToHandle, devInfo, firmwareFolderStdAlone);
				RefreshAFASForm(deviceToHandle, devInfo, setupFolder);
			} 
			else // PraxisXP Device
			{
#region BIOSFile
				// The BIOS file is refreshed only here, for networked devices.
				RefreshBIOSForm(deviceToHandle, devInfo, setupFolder);
#endregion

#region LoaderFile
				RefreshLoaderForm(deviceToHandle, devInfo, firmwareFolder, false);
#endregion

#region AppFile
				RefreshAppForm(deviceToHandle, devInfo, firmwareFolder, false);
#endregion

				// Networked devices find setup and P1131R files through the per-device XP folder
				// search in setupFolder, unlike the stand-alone branch above.
				RefreshSetupForm(deviceToHandle, devInfo, setupFolder, false);
				RefreshRetainForm(deviceToHandle, devInfo, setupFolder);
				RefreshFactoryForm(deviceToHandle, devInfo, setupFolder);
				RefreshP1131RForm(deviceToHandle, devInfo, setupFolder, false);
				RefreshP1131GForm(deviceToHandle, devInfo, setupFolder);

#region LPFile
				// Same guard as in the stand-alone branch, but a refresh here searches
				// firmwareFolder.
				bool bRefreshLP = true;
				if( FormFirmwareTool.MyApp.bUseSysConfigFile == true && deviceToHandle.installationForm.lpFileName != null && deviceToHandle.installationForm.lpFileName.Length > 0)
					bRefreshLP = false;
				if( bRefreshLP == true )
					RefreshLPForm(deviceToHandle, devInfo, firmwareFolder);
#endregion
				RefreshAFASForm(deviceToHandle, devInfo, setupFolder);
			}
		}

		/// <summary>
		/// Just sets the flags if the files are available from firmware folders.
		/// </summary>
		/// <param name="nodeToHandle"></param>
		/// <param name="devInfo"></param>
		public static void CheckAvailableFiles(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo)
		{
#region LoaderFile
			// Each check only sets a flag to true and never resets it, so a flag already true
			// stays true even when devInfo no longer lists the file; the Refresh methods are where
			// flags go back to false.
			if( devInfo.loaderFile != null && devInfo.loaderFile.Length > 0 )			nodeToHandle.installationForm.loaderFile = true;
#endregion
#region AppFile
			// A null or empty application list leaves applicationFile unchanged.
			if( devInfo.GetApplicationFiles() != null && devInfo.GetApplicationFiles().Length > 0 )   nodeToHandle.installationForm.applicationFile = true;
#endregion
#region RetainConfig
			if( devInfo.retainFile == true ) nodeToHandle.installationForm.retainFile = true;
#endregion
#region FactoryConfig
			if( devInfo.FactoryFile == true ) nodeToHandle.installationForm.factoryDefaultFile = true;
#endregion
#region P1131R
			if( devInfo.p1131rFile == true ) nodeToHandle.installationForm.p1131rFile = true;
#endregion
#region P1131G
			if( devInfo.p1131gFile == true ) nodeToHandle.installationForm.p1131gFile = true;
#endregion
#region SetupFile
			if( devInfo.setupFile == true ) nodeToHandle.installationForm.setupFile = true;
#endregion
#region LPFile
			// As with application files, a null or empty language pack list leaves lpFile
			// unchanged.
			if( devInfo.GetLanguagePackFiles() != null && devInfo.GetLanguagePackFiles().Length > 0 )  nodeToHandle.installationForm.lpFile = true;
#endregion
#region AFASFile
			if( devInfo.afasCFGFile == true ) nodeToHandle.installationForm.afasFile = true;
#endregion
		}

		/// <summary>
		/// Finds the firmware that is relevant and sets the file name for them.
		/// </summary>
		/// <param name="deviceToHandle"></param>
		/// <param name="devInfo"></param>
		/// <param name="firmwareFolder"></param>
		private static void RefreshLoaderForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string firmwareFolder, bool bStandAlone)
		{
			// f is the node's own form object, so every assignment below changes the node's state
			// directly.
			DeviceInstallationForm f = deviceToHandle.installationForm;

			// Networked devices check the loader against CPL_BL_ETH with bCheckEthIDOrRootDir
			// true; stand-alone panels use CPL_BL_USB and pass false.
			FirmwareChecker.BinaryTypeSignatures signature = FirmwareChecker.BinaryTypeSignatures.CPL_BL_ETH;
			bool bCheckEthIDOrRootDir = true; // Check hardware (For Panel type)

			// For stand alone 
			if( bStandAlone )
			{
				signature = FirmwareChecker.BinaryTypeSignatures.CPL_BL_USB;
				bCheckEthIDOrRootDir = false; // Check root dir only
			}		

			// Reload only if the file is no longer OK
			if( devInfo.loaderFile != null && !devInfo.loaderFile.Equals("") )
			{
				// Check whether current file is OK
				if( f.loaderFileName != null && !f.loaderFileName.Equals("") && 
					FirmwareChecker.FileCheck(f.loaderFileName, devInfo.idBlockHW, devInfo.EthID_HW, signature, devInfo.idBlockProduct, bCheckEthIDOrRootDir) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					// A name already on the form that still passes is kept, so a refresh leaves an
					// earlier selection in place while it stays valid.
					return;
				}

				// devInfo.loaderFile is appended without a separator, so firmwareFolder must
				// already end with one; a folder "FW\" and file "BL.BIN" give "FW\BL.BIN".
				string fileToCheck = firmwareFolder + devInfo.loaderFile;

				// The newly built path is checked with the same signature and flag as the current
				// name was.
				if( FirmwareChecker.FileCheck(fileToCheck, devInfo.idBlockHW, devInfo.EthID_HW, signature, devInfo.idBlockProduct, bCheckEthIDOrRootDir) != FirmwareChecker.FirmwareCheckResults.Passed )
				{
					// A failing candidate clears the name but leaves the loaderFile flag as it
					// was.
					f.loaderFileName = null;
					return;
				}

				f.loaderFileName = fileToCheck;
				return;
			}

			// Reached only when devInfo lists no loader file (null or empty); then both flag and
			// name are cleared.
			f.loaderFile = false;
			f.loaderFileName = null;
			return;
		}

		/// <summary>
		/// Follows the loader pattern with signature CPL_FW, but devInfo may list several
		/// application files and the first one that passes is taken.
		/// </summary>
		private static void RefreshAppForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string firmwareFolder, bool bStandAlone)
		{
			string[] appFiles = devInfo.GetApplicationFiles();

			DeviceInstallationForm f = deviceToHandle.installationForm;

			// For stand alone 
			bool bCheckEthIDOrRootDir = true;
			// bCheckEthIDOrRootDir is passed to FileCheck as false for stand-alone panels and true
			// otherwise.
			if( bStandAlone )
			{
				bCheckEthIDOrRootDir = false; 
			}

			// Reload only if the file is no longer OK
			if( appFiles != null && appFiles.Length > 0 )
			{

				// Check whether current file is OK
				if( f.applicationFileName != null && !f.applicationFileName.Equals("") && 
					FirmwareChecker.FileCheck(f.applicationFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_FW, devInfo.idBlockProduct, bCheckEthIDOrRootDir) == FirmwareChecker.FirmwareCheckResults.Passed )
					return;

				// Check the first file found in the list of firmware files
				string fileToCheck = null;
				// Files are tried in list order; for a list of "A.BIN" and "B.BIN" where only B
				// passes, the form gets firmwareFolder + "B.BIN".
				foreach(string file in appFiles)
				{
					fileToCheck = firmwareFolder + file;
					if( FirmwareChecker.FileCheck(fileToCheck, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_FW, devInfo.idBlockProduct, bCheckEthIDOrRootDir) == FirmwareChecker.FirmwareCheckResults.Passed )
					{
						f.applicationFileName = fileToCheck;
						return;
					}
				}
				// When no file passes, applicationFileName keeps the value it had, including an
				// earlier name that just failed, and applicationFile is not changed.
				return;
			}

			// Only an absent or empty list clears both flag and name.
			f.applicationFile = false;
			f.applicationFileName = null;
			return;
		}

		/// <summary>
		/// The BIOS name is taken from BIOSFileLocator without any FileCheck and replaces the
		/// current name on every call, with null when nothing is found.
		/// </summary>
		private static void RefreshBIOSForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			DeviceInstallationForm f = deviceToHandle.installationForm;

			if( devInfo.biosFile )
			{
				string fileToCheck = BIOSFileLocator(deviceToHandle, devInfo, setupFolder);
				f.biosFileName = fileToCheck;
				return;

			}

			f.biosFile = false;
			f.biosFileName = null;
		}
		/// <summary>
		/// The current name is reused only for networked devices; the !bStandAlone term in the test
		/// below makes stand-alone panels rebuild the name on every call.
		/// </summary>
		private static void RefreshSetupForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder, bool bStandAlone)
		{
			DeviceInstallationForm f = deviceToHandle.installationForm;

			// For stand alone 
			bool bCheckEthIDOrRootDir = true;
			if( bStandAlone )
			{
				bCheckEthIDOrRootDir = false; 
			}

			// With devInfo.setupFile false the form loses both its setupFile flag and its name at
			// the end of the method.
			if( devInfo.setupFile )
			{
				// Check whether current file is OK
				if( f.setupFileName != null && !f.setupFileName.Equals("") && !bStandAlone && 
					FirmwareChecker.FileCheck(f.setupFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_SETUP, devInfo.idBlockProduct, bCheckEthIDOrRootDir) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					return;
				}

				string fileToCheck = null;

				// Networked devices search the per-device XP folder, which may yield null;
				// stand-alone panels join setupFolder (the stand-alone firmware folder in that
				// branch) with devInfo.setupFileName and run no FileCheck on the result.
				if( bStandAlone == false )
				{
					fileToCheck = SetupFileLocator(deviceToHandle, devInfo, setupFolder);
				}
				else
				{
					fileToCheck = setupFolder + devInfo.setupFileName;
				}

				// The result is stored even when null, leaving setupFile set while the name is
				// empty.
				f.setupFileName = fileToCheck;
				return;
			}

			f.setupFile = false;
			f.setupFileName = null;
		}

		/// <summary>
		/// For Standard setup files compliant with writing setup storage on cpu
		/// </summary>
		/// <param name="deviceToHandle"></param>
		/// <param name="devInfo"></param>
		/// <param name="setupFolder"></param>
		private static void RefreshRetainForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			// Retain files always pass true for bCheckEthIDOrRootDir and use signature CPL_RETAIN
			// for both device kinds.
			DeviceInstallationForm f = deviceToHandle.installationForm;

			if( devInfo.retainFile )
			{
				// Check whether current file is OK
				if( f.retainFileName != null && !f.retainFileName.Equals("") && 
					FirmwareChecker.FileCheck(f.retainFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_RETAIN, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					return;
				}

				// On failure the name comes from RetainFileLocator, which switches to the
				// GetXPRedundantProcSource number when IsXPRedundantProc is true for the device.
				string fileToCheck = RetainFileLocator(deviceToHandle, devInfo, setupFolder);
				f.retainFileName = fileToCheck;
				return;
			}

			f.retainFile = false;
			f.retainFileName = null;
		}

		/// <summary>
		/// Same pattern as RefreshRetainForm with signature CPL_FACTORY and FactoryFileLocator.
		/// </summary>
		private static void RefreshFactoryForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			DeviceInstallationForm f = deviceToHandle.installationForm;

			if( devInfo.FactoryFile )
			{
				// Check whether current file is OK
				if( f.factoryDefaultFileName != null && !f.factoryDefaultFileName.Equals("") && 
					FirmwareChecker.FileCheck(f.factoryDefaultFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_FACTORY, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					return;
				}

				string fileToCheck = FactoryFileLocator(deviceToHandle, devInfo, setupFolder);
				f.factoryDefaultFileName = fileToCheck;
				return;
			}

			f.factoryDefaultFile = false;
			f.factoryDefaultFileName = null;
		}

		/// <summary>
		/// Mirrors RefreshSetupForm with signature CPL_RT_1131: the current name is reused only for
		/// networked devices, and stand-alone panels always rebuild it from setupFolder +
		/// devInfo.p1131rFileName.
		/// </summary>
		private static void RefreshP1131RForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder, bool bStandAlone)
		{
			DeviceInstallationForm f = deviceToHandle.installationForm;

			// For stand alone 
			bool bCheckEthIDOrRootDir = true;
			if( bStandAlone )
			{
				bCheckEthIDOrRootDir = false; 
			}

			if( devInfo.p1131rFile )
			{
				// Check whether current file is OK
				if( f.p1131rFileName != null && !f.p1131rFileName.Equals("") && !bStandAlone && 
					FirmwareChecker.FileCheck(f.p1131rFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_RT_1131, devInfo.idBlockProduct, bCheckEthIDOrRootDir) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					return;
				}

				string fileToCheck = null;

				if( bStandAlone == false )
				{
					fileToCheck = P1131RFileLocator(deviceToHandle, devInfo, setupFolder);
				}
				else
				{
					fileToCheck = setupFolder + devInfo.p1131rFileName;
				}

				f.p1131rFileName = fileToCheck;
				return;
			}

			f.p1131rFile = false;
			f.p1131rFileName = null;
		}

		/// <summary>
		/// Like RefreshRetainForm with CPL_GPH_1131 and P1131GFileLocator, handled the same way for
		/// both device kinds.
		/// </summary>
		private static void RefreshP1131GForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			DeviceInstallationForm f = deviceToHandle.installationForm;

			if( devInfo.p1131gFile )
			{
				// Check whether current file is OK
				if( f.p1131gFileName != null && !f.p1131gFileName.Equals("") && 
					FirmwareChecker.FileCheck(f.p1131gFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_GPH_1131, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					return;
				}

				string fileToCheck = P1131GFileLocator(deviceToHandle, devInfo, setupFolder);
				f.p1131gFileName = fileToCheck;
				return;
			}

			f.p1131gFile = false;
			f.p1131gFileName = null;
		}

		/// <summary>
		/// Differs from the other refreshes in two ways: null entries in the list are skipped, and
		/// a file that fails for a product string containing "TFT" is checked a second time with
		/// the product given as just "TFT".
		/// </summary>
		private static void RefreshLPForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string firmwareFolder)
		{
			string[] lpFiles = devInfo.GetLanguagePackFiles();

			DeviceInstallationForm f = deviceToHandle.installationForm;

			// Check if the filename is not empty and whether the file already selected is valid.
			// If so, we don't search for anything.
			if( lpFiles != null && lpFiles.Length > 0 )
			{
				// Check whether current file is OK
				if( f.lpFileName != null && !f.lpFileName.Equals("") && 
					FirmwareChecker.FileCheck(f.lpFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_LP, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
				{
					return;
				}

				// Check the first file found in the list of firmware files
				string fileToCheck = null;
				foreach(string file in lpFiles)
				{
					// Skipping null entries keeps the bare folder path, which concatenation with
					// null would produce, from being checked as a file.
					if( file != null )
					{
						fileToCheck = firmwareFolder + file;
					
						if( FirmwareChecker.FileCheck(fileToCheck, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_LP, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							f.lpFileName = fileToCheck;
							return;
						}
						else if( devInfo.idBlockProduct.Contains("TFT") )
						{
							// Before the retry the path goes to FirmwareChecker.RemoveCheckedFile;
							// the retry then uses the literal "TFT" as product, so a product
							// "XYZ-TFT" that fails gets a second FileCheck with "TFT".
							FirmwareChecker.RemoveCheckedFile(fileToCheck);
							if( FirmwareChecker.FileCheck(fileToCheck, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_LP, "TFT", true) == FirmwareChecker.FirmwareCheckResults.Passed )
							{
								f.lpFileName = fileToCheck;
								return;
							}
						}
					}
				}
				// With no passing entry, lpFileName keeps its earlier value and lpFile is
				// unchanged.
				return;
			}

			f.lpFile = false;
			f.lpFileName = null;
			return;
		}

		/// <summary>
		/// The AFAS name is kept only while it passes the CPL_CFG_AFAS_IO check; in every other
		/// case it ends up as the result of AFASFileLocator.
		/// </summary>
		private static void RefreshAFASForm(PraxisDeviceNode deviceToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			DeviceInstallationForm f = deviceToHandle.installationForm;

			if( devInfo.afasCFGFile )
			{
				// Check whether current file is OK
				if( f.afasFileName != null && !f.afasFileName.Equals("") )
				{
					if( FirmwareChecker.FileCheck(f.afasFileName, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_CFG_AFAS_IO, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
					{
						return;
					}
					else
					{
						// Search for new AFAS file 
						string fileToCheck1 = AFASFileLocator(deviceToHandle, devInfo, setupFolder);
						f.afasFileName = fileToCheck1;
					}
				}

				// Reached when the form had no name or its name failed the check; the located
				// file, or null, becomes the new name.
				string fileToCheck = AFASFileLocator(deviceToHandle, devInfo, setupFolder);
				f.afasFileName = fileToCheck;
				return;
			}

			f.afasFile = false;
			f.afasFileName = null;
		}


		/// <summary>
		/// Searches setupFolder\XP\XPnn for BIOSXPnn_*.BIN, where nn comes from the node's own
		/// DeviceNumber without redundant source mapping, and runs no FileCheck on the matches.
		/// </summary>
		private static string BIOSFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			// setupFolder must be non-null and non-empty, since Substring(Length-1, 1) throws on
			// an empty string; a missing trailing backslash is added, so "Setup" and "Setup\" give
			// the same folder.
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			string strNumber = GetNumberString(nodeToHandle.DeviceNumber);

			string fileToCheck = null;

			// For DeviceNumber 7 this gives Setup\XP\XP07 and the pattern BIOSXP07_*.BIN.
			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "BIOSXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				// GetFiles returns full paths in the order the file system gives them; when the
				// folder is missing, the result stays null.
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the first file that matches file name
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						// The loop runs from the last entry down to index 0 and overwrites on each
						// step, so the result is always potentialFiles[0].
						fileToCheck = potentialFiles[i];
					}
				}
			}

			return fileToCheck;
		}

		/// <summary>
		/// Searches setupFolder\XP\XPnn for SetupXPnn_*.BIN and returns the last match in GetFiles
		/// order that passes FileCheck with CPL_SETUP, or null when none passes or the folder is
		/// missing.
		/// </summary>
		private static string SetupFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			// A redundant processor uses its source's number, so both read the same folder and
			// names; if GetXPRedundantProcSource(12) returned 2, the search would go to XP02 for
			// SetupXP02_*.BIN.
			int nrToUse = nodeToHandle.DeviceNumber;
			if( FormFirmwareTool.MyApp.IsXPRedundantProc(nrToUse) )
				nrToUse = FormFirmwareTool.MyApp.GetXPRedundantProcSource(nrToUse);

			string strNumber = GetNumberString(nrToUse);

			string fileToCheck = null;

			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "SetupXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the last valid file 
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						// Scanning from the end returns the last passing entry; with matches
						// ending _A.BIN and _B.BIN that both pass, _B.BIN is returned.
						if( FirmwareChecker.FileCheck(potentialFiles[i], devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_SETUP, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							fileToCheck = potentialFiles[i];
							return fileToCheck;
						}
					}
				}
			}

			return fileToCheck;
		}


		/// <summary>
		/// Same search as SetupFileLocator with prefix RetainXP and signature CPL_RETAIN, including
		/// the redundant source mapping.
		/// </summary>
		private static string RetainFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			int nrToUse = nodeToHandle.DeviceNumber;
			if( FormFirmwareTool.MyApp.IsXPRedundantProc(nrToUse) )
				nrToUse = FormFirmwareTool.MyApp.GetXPRedundantProcSource(nrToUse);

			string strNumber = GetNumberString(nrToUse);

			string fileToCheck = null;

			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "RetainXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the last valid file 
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						if( FirmwareChecker.FileCheck(potentialFiles[i], devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_RETAIN, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							fileToCheck = potentialFiles[i];
							return fileToCheck;
						}
					}
				}
			}

			return fileToCheck;
		}

		/// <summary>
		/// Same search with prefix FactoryXP and signature CPL_FACTORY, including the redundant
		/// source mapping.
		/// </summary>
		private static string FactoryFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			int nrToUse = nodeToHandle.DeviceNumber;
			if( FormFirmwareTool.MyApp.IsXPRedundantProc(nrToUse) )
				nrToUse = FormFirmwareTool.MyApp.GetXPRedundantProcSource(nrToUse);

			string strNumber = GetNumberString(nrToUse);

			string fileToCheck = null;

			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "FactoryXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the last valid file 
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						if( FirmwareChecker.FileCheck(potentialFiles[i], devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_FACTORY, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							fileToCheck = potentialFiles[i];
							return fileToCheck;
						}
					}
				}
			}

			return fileToCheck;
		}

		/// <summary>
		/// Same search with prefix PAL1131RXP and signature CPL_RT_1131, including the redundant
		/// source mapping.
		/// </summary>
		private static string P1131RFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			int nrToUse = nodeToHandle.DeviceNumber;
			if( FormFirmwareTool.MyApp.IsXPRedundantProc(nrToUse) )
				nrToUse = FormFirmwareTool.MyApp.GetXPRedundantProcSource(nrToUse);

			string strNumber = GetNumberString(nrToUse);

			string fileToCheck = null;

			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "PAL1131RXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the last valid file 
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						if( FirmwareChecker.FileCheck(potentialFiles[i], devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_RT_1131, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							fileToCheck = potentialFiles[i];
							return fileToCheck;
						}
					}
				}
			}

			return fileToCheck;
		}

		/// <summary>
		/// Same search with prefix PAL1131GXP and signature CPL_GPH_1131, including the redundant
		/// source mapping.
		/// </summary>
		private static string P1131GFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			int nrToUse = nodeToHandle.DeviceNumber;
			if( FormFirmwareTool.MyApp.IsXPRedundantProc(nrToUse) )
				nrToUse = FormFirmwareTool.MyApp.GetXPRedundantProcSource(nrToUse);

			string strNumber = GetNumberString(nrToUse);

			string fileToCheck = null;

			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "PAL1131GXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the last valid file 
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						if( FirmwareChecker.FileCheck(potentialFiles[i], devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_GPH_1131, devInfo.idBlockProduct, true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							fileToCheck = potentialFiles[i];
							return fileToCheck;
						}
					}
				}
			}

			return fileToCheck;
		}

		/// <summary>
		/// Same search with prefix IOMAFASXP and signature CPL_CFG_AFAS_IO but, like
		/// BIOSFileLocator, it uses the node's own DeviceNumber with no redundant source mapping.
		/// </summary>
		private static string AFASFileLocator(PraxisDeviceNode nodeToHandle, DeviceFileInformation devInfo, string setupFolder)
		{
			bool isLastSlash = string.Compare(setupFolder.Substring(setupFolder.Length-1, 1),@"\") == 0;
			string setupStorageFolder = setupFolder;
			if( !isLastSlash )
				setupStorageFolder += @"\";

			string strNumber = GetNumberString(nodeToHandle.DeviceNumber);

			string fileToCheck = null;

			string folderName = setupStorageFolder + "XP" + @"\" + "XP" + strNumber;
			string search = "IOMAFASXP" + strNumber + "_";

			if( System.IO.Directory.Exists(folderName) )
			{
				string[] potentialFiles = System.IO.Directory.GetFiles(folderName, search + "*.BIN");
				if( potentialFiles.Length > 0 )
				{
					// Take the last valid file 
					for(int i = potentialFiles.Length-1; i >= 0; i-- )
					{
						if( FirmwareChecker.FileCheck(potentialFiles[i], devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_CFG_AFAS_IO, devInfo.idBlockProduct,true) == FirmwareChecker.FirmwareCheckResults.Passed )
						{
							fileToCheck = potentialFiles[i];
							return fileToCheck;
						}
					}
				}
			}

			return fileToCheck;
		}

		/// <summary>
		/// Pads to at least two characters: 7 gives "07", 12 stays "12", 123 stays "123", and -5
		/// stays "-5" because its text already has two characters.
		/// </summary>
		private static string GetNumberString(int number)
		{
			string str = number.ToString();
			if(str.Length == 1)
				str = "0" + str;
			return str;
		}
	}
}
