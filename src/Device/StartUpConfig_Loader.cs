/*
 * Builds the device tree nodes shown at start-up. The device list comes from
 * firmwaretool_sysconfig.xml in the setup folder, or, when that file is missing and the
 * application's XP table has entries, from the application's XP and EAS tables. Each device then
 * gets a node, a device type and module configuration from the product tables, BIOS options,
 * setup-folder product data, a language pack, and per-module file names and check states. Returns
 * null when the file is missing and the XP table is empty, or when the file yields no
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace FirmwareTool.Device
{
    internal class StartUpConfig_Loader
    {
        private static uint IPToUINT(string sIPAddress)
        {
            byte[] ip = IPAddress.Parse(sIPAddress).GetAddressBytes();
            Array.Reverse(ip);
            return BitConverter.ToUInt32(ip, 0);
        }

        private static IPAddress ToIPAddress(uint u32IPInt)
        {
            var bytes = BitConverter.GetBytes(u32IPInt);
            Array.Reverse(bytes);
            return new IPAddress(bytes);
        }

        public static PraxisDeviceNode[] LoadConfiguration(string firmwareFolder, string setupFolder,
            Dictionary<string, DeviceFileInformation> deviceTableCollection, Dictionary<string, IOModuleConfigurationInformation>
            iomConfigCollection, ContextMenuStrip deviceCMS, DeviceFileInformation defaultDevice, Form MainWindowParent)
        {
            bool bNoSysConfigFound = false;

            SetupDirectory_Assigner setupAssigner = new SetupDirectory_Assigner(deviceTableCollection, iomConfigCollection);

            Dictionary<int, SystemConfigDevice> knownSystemDevices = null;

            // Ensures a trailing backslash so file names can be appended by concatenation.
            if (string.Compare(setupFolder.Substring(setupFolder.Length - 1, 1), "\\") != 0)
                setupFolder += "\\";

            string systemConfigFilePath = setupFolder + @"firmwaretool_sysconfig.xml";
            // A configuration file that exists always wins over the tables; a missing file with an
            // empty XP table ends in the null return below.
            if (!File.Exists(systemConfigFilePath))//no configration file found
            {
                if (FormFirmwareTool.MyApp.Table_XP_List.Count > 0)
                {
                    bNoSysConfigFound = true;
                }
            }

            if (!bNoSysConfigFound)
            {
                if (!File.Exists(systemConfigFilePath))
                    return null;

                Dictionary<string, Dictionary<int, SystemConfigDevice>> systemConfigs =
                    FirmwareTool_SystemConfigReader.LoadSystemConfigFile(systemConfigFilePath);

                if (systemConfigs == null || systemConfigs.Count < 1)
                    return null;

                // Only the first configuration in the file is used.
                foreach (KeyValuePair<string, Dictionary<int, SystemConfigDevice>> firstKvp in systemConfigs)
                {
                    knownSystemDevices = firstKvp.Value;
                    break;
                }

                // Later decides whether module types and check flags come from the configuration
                // file or from the application tables.
                FormFirmwareTool.MyApp.bUseSysConfigFile = true;
            }
            else
            {
                knownSystemDevices = new Dictionary<int, SystemConfigDevice>();

                int nSize = FormFirmwareTool.MyApp.Table_XP_List.Count;
                string sIOModType = "none";
                int nResults = 0;


                // Each XP entry becomes a device keyed by its position, with eight module slots;
                // slot j asks GetIOModType for module j + 1, and any non-empty type marks the slot
                // checked with loader and application selected.
                for (int i = 0; i < nSize; ++i)
                {
                    Table_XP   mytab = FormFirmwareTool.MyApp.Table_XP_List[i];
                    IPAddress mycomAddr = IPAddress.Parse(mytab.IPAddress);
                    string mytype = FormFirmwareTool.MyApp.GetType(mytab.XP); 
                    SystemConfigDevice mc = new SystemConfigDevice(mytab.XP, mycomAddr, mytype, sIOModType, true);

                    for (int j = 0; j < 8; ++j)
                    {
                        SystemConfigIOM iom = new SystemConfigIOM(j);
                        string modtype = FormFirmwareTool.MyApp.GetIOModType(mytab.XP, (j + 1));
                        if (modtype != "")
                        {
                            iom.SetChecked(true);
                            iom.SetCheckApp(true);
                            iom.SetCheckLoader(true);
                            iom.SetApplication(modtype);
                        }
                        mc._iomConfigCollection[j] = iom;

                    }

                    knownSystemDevices.Add(i, mc);

                    ++nResults;
                }

                nSize = FormFirmwareTool.MyApp.Table_EAS_List.Count;
                sIOModType = "none";

                // EAS entries with neither a TFT nor an MPC panel become "EAS-LOP" devices
                // numbered Number + 75 and keyed after the XP devices: with three XP devices, the
                // first such entry gets key 3.
                for (int i = 0; i < nSize; ++i)
                {
                    Table_EAS myEAStab = FormFirmwareTool.MyApp.Table_EAS_List[i];
                    IPAddress myEAScomAddr = IPAddress.Parse(myEAStab.IPAddress);

                    if (!myEAStab.UseTFTPanel && !myEAStab.UseMPCPanel)
                    {
                        string myEAStype = "EAS-LOP";
                        SystemConfigDevice myEAS = new SystemConfigDevice((myEAStab.Number + 75), myEAScomAddr, myEAStype, sIOModType, true);

                        knownSystemDevices.Add(nResults, myEAS);
                        ++nResults;
                    }
                }
            }


            PraxisDeviceNode[] deviceList = new PraxisDeviceNode[knownSystemDevices.Count];
            int iNumber = 0;
            string loaderFilePath = "";
            string applicationFilePath = "";
            // Array positions follow the dictionary's enumeration order; the array is sized to the
            // device count and each pass fills one slot.
            foreach (KeyValuePair<int, SystemConfigDevice> deviceKVP in knownSystemDevices)
            {
                PraxisDeviceNode node = new PraxisDeviceNode(deviceCMS, deviceKVP.Value.DeviceNumber, deviceKVP.Value.DeviceIP, defaultDevice);

                node.ImageIndex = (int)ImgIndex.OFFLINE;
                node.SelectedImageIndex = node.ImageIndex;

                string productID = deviceKVP.Value.ProductID;

                // A product ID missing from the device table gets no type here; AssignDevice below
                // may still set one from the setup folder.
                if (deviceTableCollection.ContainsKey(productID))
                {
                    DeviceFileInformation memberInfo = deviceTableCollection[productID];

                    IOModuleConfigurationInformation iomodInfo = null;
                    if (memberInfo.iomoduleConfiguration != null && memberInfo.iomoduleConfiguration.Length > 0)
                    {
                        string iomType = null;

                        // The module type comes from slot 0 of the configuration file, or from
                        // module 1 in the application tables; an empty result falls back to "STD".
                        if (FormFirmwareTool.MyApp.bUseSysConfigFile)                        
                        {
                            if (deviceKVP.Value.IOMConfigCollection != null)
                            {
                                iomType = deviceKVP.Value.IOMConfigCollection[0].Application;
                            }
                        }
                        else
                        {
                            iomType = FormFirmwareTool.MyApp.GetIOModType(node.DeviceNumber, 1);
                        }

                        if (string.IsNullOrEmpty(iomType)) iomType = "STD";

                        // A type differing from the entry's own configuration is looked up
                        // directly, then through the short names "STD" for "Standard" and "SAB"
                        // for "Standalone"; a hit is written to memberInfo.iomoduleConfiguration
                        // before SetDeviceType. Example: "SAB" with no "SAB" key but a
                        // "Standalone" key selects "Standalone". An unknown type leaves iomodInfo
                        // null.
                        if (iomType != "" && iomType != memberInfo.iomoduleConfiguration)
                        {
                            if (iomConfigCollection.ContainsKey(iomType))
                            {
                                iomodInfo = iomConfigCollection[iomType];
                                memberInfo.iomoduleConfiguration = iomType;
                            }
                            else if (iomType == "STD")
                            {
                                iomType = "Standard";
                                if (iomConfigCollection.ContainsKey(iomType))
                                {
                                    iomodInfo = iomConfigCollection[iomType];
                                    memberInfo.iomoduleConfiguration = iomType;
                                }
                            }
                            else if (iomType == "SAB")
                            {
                                iomType = "Standalone";
                                if (iomConfigCollection.ContainsKey(iomType))
                                {
                                    iomodInfo = iomConfigCollection[iomType];
                                    memberInfo.iomoduleConfiguration = iomType;
                                }
                            }
                        }
                        else if (iomConfigCollection.ContainsKey(memberInfo.iomoduleConfiguration))
                        {
                            // Same type as the entry: its own configuration is used if the module
                            // table has it.
                            iomodInfo = iomConfigCollection[memberInfo.iomoduleConfiguration];
                        }
                    }

                    node.SetDeviceType(memberInfo, iomodInfo);
                }

                node.Checked = deviceKVP.Value.Checked;

                // With BIOS options present, the edge-port, long-cable and VLAN settings are
                // enabled and their values copied; NetworkSettings false then turns the three off
                // again, keeping the copied values. Debug and copy-protection values are copied
                // either way.
                if (deviceKVP.Value.BIOSOptions != null)
                {
                    node.biosForm.EdgePort = true;
                    node.biosForm.EdgePortValue = deviceKVP.Value.BIOSOptions.EdgePort;

                    node.biosForm.LongCableSupport = true;
                    node.biosForm.LongCableSupportValue = deviceKVP.Value.BIOSOptions.LCSSupport;

                    node.biosForm.VLANMode = true;
                    node.biosForm.VlanPortValue = deviceKVP.Value.BIOSOptions.VLANPort;
                    if (!deviceKVP.Value.BIOSOptions.NetworkSettings)
                    {
                        node.biosForm.EdgePort = false;
                        node.biosForm.VLANMode = false;
                        node.biosForm.LongCableSupport = false;
                    }

                    node.biosForm.DebugModeValue = deviceKVP.Value.BIOSOptions.DebugMode;

                    node.biosForm.DebugPortsValue = deviceKVP.Value.BIOSOptions.DebugPorts;

                    node.biosForm.ProtectCopyCheckValue = deviceKVP.Value.BIOSOptions.ProtectCopyCheck;
                }

                // Runs after the product-table assignment and calls SetDeviceType again when the
                // setup folder gives a product in the device table; its result is not checked.
                setupAssigner.AssignDevice(node, setupFolder);
         
                // A pack that is null or "none" is skipped; otherwise its name is prefixed with
                // firmwareFolder and the pack is flagged.
                if (deviceKVP.Value.LanguagePack != null && deviceKVP.Value.LanguagePack != "none")
                {
                    node.installationForm.lpFile = true;
                    node.installationForm.lpFileName = firmwareFolder + deviceKVP.Value.LanguagePack;
                } 

                // Goes only as far as both the configured slots and the node's children reach.
                // Each non-null slot copies its check state to the matching child; checked slots
                // from index 1 also resolve their module type with the same "STD" and "SAB" short
                // names and get file names, while slot 0 gets only its check state.
                for (int i = 0; i < deviceKVP.Value.IOMConfigCollection.Length && i < node.Nodes.Count; ++i)
                {
                    if (deviceKVP.Value.IOMConfigCollection[i] != null)
                    {
                        node.Nodes[i].Checked = deviceKVP.Value.IOMConfigCollection[i].Checked;

                        if (deviceKVP.Value.IOMConfigCollection[i].Checked && i > 0)
                        {
                            string setupIOModType;
                            IOModuleConfigurationInformation myIOModInfo = null;

                            setupIOModType = deviceKVP.Value.IOMConfigCollection[i].Application;

                            if (iomConfigCollection.ContainsKey(setupIOModType))
                            {
                                myIOModInfo = iomConfigCollection[setupIOModType];
                            }
                            else if (setupIOModType == "STD")
                            {
                                setupIOModType = "Standard";
                                if (iomConfigCollection.ContainsKey(setupIOModType))
                                {
                                    myIOModInfo = iomConfigCollection[setupIOModType];
                                }
                            }
                            else if (setupIOModType == "SAB")
                            {
                                setupIOModType = "Standalone";
                                if (iomConfigCollection.ContainsKey(setupIOModType))
                                {
                                    myIOModInfo = iomConfigCollection[setupIOModType];
                                }
                            }
                            if (myIOModInfo != null)
                            {
                                IOModuleFirmwareInfo[] infoCollection = myIOModInfo.GetIOMCollection();

                                // The first entry of the module configuration's collection
                                // supplies the file names for whichever slot is being filled.
                                applicationFilePath = infoCollection[0].ApplicationFile;
                                loaderFilePath = infoCollection[0].LoaderFile;

                                // An empty path leaves that name unset. The form's check flags are
                                // copied from the configuration file only in configuration-file
                                // mode; in table mode they keep their earlier values.
                                if (loaderFilePath != "")
                                {
                                    node.IOMConfigInfo.SetLoaderName(i, loaderFilePath);
                                    node.installationForm.iomSetupFiles[i].loaderFileName = loaderFilePath;
                                    if (FormFirmwareTool.MyApp.bUseSysConfigFile)
                                    {
                                        node.installationForm.iomSetupFiles[i].loaderFile = deviceKVP.Value.IOMConfigCollection[i].CheckLoader;
                                    }
                                }

                                if (applicationFilePath != "")
                                {
                                    node.IOMConfigInfo.SetApplicationName(i, applicationFilePath);
                                    node.installationForm.iomSetupFiles[i].applicationFileName = applicationFilePath;
                                    if (FormFirmwareTool.MyApp.bUseSysConfigFile)
                                    {
                                        node.installationForm.iomSetupFiles[i].applicationFile = deviceKVP.Value.IOMConfigCollection[i].CheckApp;
                                    }
                                }

                            }


                        }
                    }
                }

                deviceList[iNumber] = node;
                ++iNumber;
            }
            return deviceList;

        }
    }
}
