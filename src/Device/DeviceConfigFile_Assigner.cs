/*
 * Loads a system configuration file and applies the first device layout it yields to the matching
 * device nodes in a tree. AssignDevices pairs each node with the file entry of the same device
 * number and hands the pair to AssignDevice. AssignDevice looks the entry's product up in the
 * device table and chooses a core module configuration, taken from the file's first IO module
 * entry or else from the device table. It then sets the node's device type and copies the checked
 * state, per-module loader and application settings and BIOS options into the node and its forms.
 * Nodes without a file entry, and entries whose product ID is unknown, are left as they were.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FirmwareTool.Device
{
    class DeviceConfigFile_Assigner
    {
        public static void AssignDevices(TreeNodeCollection deviceNodeCollection, string configFilePath, Dictionary<string, DeviceFileInformation> deviceTableCollection, Dictionary<string, IOModuleConfigurationInformation> iomConfigCollection)
        {
            //load and parse the file
            Dictionary<string, Dictionary<int, SystemConfigDevice>> systemCollection = FirmwareTool_SystemConfigReader.LoadSystemConfigFile(configFilePath);
            // Stays null when the file yields no layout, so the method returns before touching any
            // node.
            Dictionary<int, SystemConfigDevice> deviceDictionary = null;

            //for now (only on) get the first dictionary of the 
            foreach (KeyValuePair<string, Dictionary<int, SystemConfigDevice>> pair in systemCollection)
            {
                deviceDictionary = pair.Value;
                // Only this one layout is used; any further entries in systemCollection are
                // ignored.
                break;
            }

            if (deviceDictionary == null)
                return; //dropping because we didn't find a layout

            //loop through every node to assign the device for our configuration file
            TreeNode[] tempNodeCollection = new TreeNode[deviceNodeCollection.Count];
            // The loop runs over this array, a snapshot of the collection taken here, rather than
            // over the live TreeNodeCollection.
            deviceNodeCollection.CopyTo(tempNodeCollection, 0);
            foreach (TreeNode node in tempNodeCollection)
            {
                PraxisDeviceNode pDeviceNode = node as PraxisDeviceNode;

                SystemConfigDevice configInfo = null;
                // A node whose DeviceNumber has no entry in the layout keeps its current settings.
                if (deviceDictionary.ContainsKey(pDeviceNode.DeviceNumber))
                    configInfo = deviceDictionary[pDeviceNode.DeviceNumber];

                if (configInfo != null)
                    AssignDevice(pDeviceNode, configInfo, deviceTableCollection, iomConfigCollection);
            }
        }

        /// <summary>
        /// Returns with nothing changed when the product ID is missing from the device table;
        /// otherwise it sets the device type, module and BIOS settings of one node from one file
        /// entry.
        /// </summary>
        private static void AssignDevice(PraxisDeviceNode deviceNode, SystemConfigDevice deviceConfigInfo, Dictionary<string, DeviceFileInformation> deviceTableCollection, Dictionary<string, IOModuleConfigurationInformation> iomConfigCollection)
        {
            if (!deviceTableCollection.ContainsKey(deviceConfigInfo.ProductID))
                return;

            //set the type of settings for the device
            DeviceFileInformation deviceInfo = deviceTableCollection[deviceConfigInfo.ProductID];

            //load the configuration for the core module
            IOModuleConfigurationInformation coreConfigInfo = null;
            // Chosen in priority order: the Application of the file's first IO module entry when
            // that entry exists, even if it is null and so gives no key; else the device table's
            // iomoduleConfiguration when non-empty; else null.
            string coreConfigKey;

            //when there is an IOMConfigCollection, we trust the information in, but ignore it during a propograte
            if (deviceConfigInfo.IOMConfigCollection != null &&
                deviceConfigInfo.IOMConfigCollection[0] != null)
            {
                if (deviceConfigInfo.IOMConfigCollection[0].Application != null)
                    coreConfigKey = deviceConfigInfo.IOMConfigCollection[0].Application;
                else
                    coreConfigKey = null;
            }
            else if (deviceInfo.iomoduleConfiguration != null && deviceInfo.iomoduleConfiguration.Length > 0)
                coreConfigKey = deviceInfo.iomoduleConfiguration;
            else
                coreConfigKey = null;


            // With no key, coreConfigInfo stays null and SetDeviceType receives null for the core
            // configuration.
            if (!string.IsNullOrEmpty(coreConfigKey))
            {
                //add on the suffix if this is "Standard" or "Standalone"
                bool configLookupFlag = false;
                string iomAppValueConfigString;
                // The key is tried exactly as written first; the aliases only match "STD", "std",
                // "SAB" or "sab" exactly, so "Std" is looked up unchanged. Example: "std" is not a
                // key, maps to "Standard", and is found if "Standard" is.
                if (iomConfigCollection.ContainsKey(coreConfigKey))
                {
                    iomAppValueConfigString = coreConfigKey;
                    configLookupFlag = true;
                }
                else
                {
                    if (coreConfigKey == "STD" || coreConfigKey == "std")
                        iomAppValueConfigString = "Standard";
                    else if (coreConfigKey == "SAB" || coreConfigKey == "sab")
                        iomAppValueConfigString = "Standalone";
                    else
                        iomAppValueConfigString = coreConfigKey;

                    if (iomConfigCollection.ContainsKey(iomAppValueConfigString))
                        configLookupFlag = true;
                }

                // When neither the key nor its alias is in the collection, coreConfigInfo stays
                // null.
                if (configLookupFlag)
                    coreConfigInfo = iomConfigCollection[iomAppValueConfigString];
            }

            deviceNode.SetDeviceType(deviceInfo, coreConfigInfo);
            // The node's checked state always comes from the file entry, whether or not a core
            // configuration was found.
            deviceNode.Checked = deviceConfigInfo.Checked;

            //Before trying to access the iomSetupFiles, ensure there is something there
            if (deviceNode.Nodes.Count > 0 && deviceConfigInfo.IOMConfigCollection != null)
            {
                //using this instead of IOMConfigCollection.Length so that each iom node is accounted for
                foreach (SystemConfigIOM iomConfigInfo in deviceConfigInfo.IOMConfigCollection)
                {
                    // Slots the file does not list are null and are skipped.
                    if (iomConfigInfo == null)
                        continue;

                    {   //scope this function to remove bad code
                        // IOMNumber is 1-based: module 1 maps to child node 0 and
                        // iomSetupFiles[0]. Numbers outside 1..Nodes.Count are skipped; with 4
                        // child nodes, module 5 changes nothing.
                        int iomNumber = iomConfigInfo.IOMNumber;
                        if (iomNumber >= 1 && iomNumber <= deviceNode.Nodes.Count)
                        {

                            deviceNode.Nodes[iomNumber - 1].Checked = iomConfigInfo.Checked;
                            deviceNode.installationForm.iomSetupFiles[iomNumber - 1].loaderFile = iomConfigInfo.CheckLoader;
                            deviceNode.installationForm.iomSetupFiles[iomNumber - 1].applicationFile = iomConfigInfo.CheckApp;

                            string iomConfigKey = iomConfigInfo.Application;
                            // The name is upper-cased first, so the exact match and the aliases
                            // below (STD or STANDARD, SAB or STANDALONE) compare upper-case text
                            // only.
                            string iomConfigString = iomConfigKey == null ? null : iomConfigKey.ToUpper();
                            if (!string.IsNullOrEmpty(iomConfigString))
                            {
                                //add on the suffix if this is "Standard" or "Standalone"
                                bool configLookupFlag = false;
                                string lookupString;
                                // Example: "standard" becomes "STANDARD"; if that is not a key, it
                                // maps to "Standard" for the second lookup.
                                if (iomConfigCollection.ContainsKey(iomConfigString))
                                {
                                    lookupString = iomConfigString;
                                    configLookupFlag = true;
                                }
                                else
                                {
                                    if (iomConfigString == "STD" || iomConfigString == "STANDARD")
                                        lookupString = "Standard";
                                    else if (iomConfigString == "SAB" || iomConfigString == "STANDALONE")
                                        lookupString = "Standalone";
                                    else
                                        lookupString = iomConfigString;

                                    if (iomConfigCollection.ContainsKey(lookupString))
                                        configLookupFlag = true;
                                }

                                // Only the first entry of GetIOMCollection supplies the file
                                // names. When neither lookup hits, the file names keep their
                                // previous values, while the checked state and loader and
                                // application flags above are still updated.
                                if (configLookupFlag)
                                {
                                    IOModuleFirmwareInfo[] iomFirmwareInfo = iomConfigCollection[lookupString].GetIOMCollection();
                                    deviceNode.installationForm.iomSetupFiles[iomNumber - 1].applicationFileName = iomFirmwareInfo[0].ApplicationFile;
                                    deviceNode.installationForm.iomSetupFiles[iomNumber - 1].loaderFileName = iomFirmwareInfo[0].LoaderFile;
                                }
                            }
                        }
                    }
                }
            }
            //this only loads the information into the form
            if (deviceConfigInfo.BIOSOptions.NetworkSettings)
            {
                // These enable flags are only switched on here; when NetworkSettings is false,
                // both the flags and the values keep what the form already holds.
                deviceNode.biosForm.LongCableSupport = true;
                deviceNode.biosForm.LongCableSupportValue = deviceConfigInfo.BIOSOptions.LCSSupport;
                deviceNode.biosForm.VLANMode = true;
                deviceNode.biosForm.VlanPortValue = deviceConfigInfo.BIOSOptions.VLANPort;
                deviceNode.biosForm.EdgePort = true;
                deviceNode.biosForm.EdgePortValue = deviceConfigInfo.BIOSOptions.EdgePort;
            }
            // The debug and copy-protection values are copied whether or not NetworkSettings is
            // set.
            deviceNode.biosForm.DebugModeValue = deviceConfigInfo.BIOSOptions.DebugMode;
            deviceNode.biosForm.DebugPortsValue = deviceConfigInfo.BIOSOptions.DebugPorts;
            deviceNode.biosForm.ProtectCopyCheckValue = deviceConfigInfo.BIOSOptions.ProtectCopyCheck;
        }
    }
}
