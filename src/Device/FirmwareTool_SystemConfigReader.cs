using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using System.IO;

namespace FirmwareTool.Device
{
    /// <summary>
    /// This class helps load and read the system configurations for the firmware update program
    /// </summary>
    class FirmwareTool_SystemConfigReader
    {
        /// <summary>
        /// Loads all system configurations from the xml configuration file
        /// </summary>
        /// <param name="filePath"> string containing the location of the xml configuration file to
        /// be loaded</param>
        /// <returns>Dictionary
        /// <String name of configuration,
        /// Dictionary
        /// <int device number,
        /// SystemConfigDevice
        ///  deviceConfiguration
        /// >
        /// >
        /// </returns>
        public static Dictionary<string, Dictionary<int, SystemConfigDevice>> LoadSystemConfigFile(string filePath)
        {
            //Instatiate the container that will contain all of the configurations stored in the
            //xml file
            Dictionary<string, Dictionary<int, SystemConfigDevice>> configCollection =
                new Dictionary<string, Dictionary<int, SystemConfigDevice>>();
            
            // Open the config file
            FileStream xmlFile;
            try
            {
                // FileShare.Read lets other readers open the file but blocks writers while it is
                // parsed.
                xmlFile = new FileStream(filePath, FileMode.Open,
                FileAccess.Read, FileShare.Read);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine("Could not open config file at " + filePath);
                return configCollection;
            }
            // Move into an xml interpretation of the file
            
            // Attempt to read in the xml configuration file and process the file information
            try
            {
                XmlReader xmlConfigReader = XmlReader.Create(xmlFile);
                while (xmlConfigReader.Read())
                {
                    // Detect that an element has been found
                    if (xmlConfigReader.IsStartElement())
                    {
                        //With each of the code blocks the proper case will be specificed
                        //as well with the datatype expected to be retrieved from the xml reader
                        switch (xmlConfigReader.Name.ToString())
                        {
                            // If the appropriate point in the file has been found where
                            // system configurations are lsited call
                            // SystemCollectionHandler with the reader and the config collection
                            case "system_configurations":
                                SystemCollectionHandler(xmlConfigReader, configCollection);
                                break;
                        }
                    }
                    // Detect the end of the xml file
                    else
                    {
                        // The reader stops at the first node that is not a start element, such as
                        // a declaration, whitespace or end tag.
                        xmlFile.Close();
                        return configCollection;
                    }
                }
            }
            // File could not be found for any number of reasons
            catch(Exception e)
            {
                // A parse error keeps every system read so far and returns a partial collection.
                Console.WriteLine("Could not read config file at " + filePath +  "|"
                    + e.Message);
            }

            xmlFile.Close();
            return configCollection;
        }

        /// <summary>
        /// Called when the start tag for collection of system configurations occurs
        /// </summary>
        /// <param name="xmlConfigReader">reads the xml configuration file</param>
        /// <param name="configCollection">
        /// container to hold the system configurations that are being gathered</param>
        private static void SystemCollectionHandler(
            XmlReader xmlConfigReader, Dictionary<string, Dictionary<int, SystemConfigDevice>>
            configCollection)
        {
            // Cycle through and look for the first system tag until the close collection tag
            while (xmlConfigReader.Read())
            {
                // Found a tag that has a start
                if (xmlConfigReader.IsStartElement())
                {
                    // Put the name of the element in a string to facilitate a comparison
                    string xmlTagName = xmlConfigReader.Name.ToString();
                    // Found the name of the system to which the device configurations should
                    // be bound.
                    if (xmlTagName == "system")
                    {
                        // Get the name of the system to use as the key in the configCollection
                        // container
                        string systemName = xmlConfigReader.GetAttribute(0);
                        // Get the dictionary of configDevices to hold the device configurations
                        // for that system
                        Dictionary<int, SystemConfigDevice> configDevices = 
                            SystemHandler(xmlConfigReader);
                        // Unconditionally add the configDevices for the system to the collection
                        // container
                        try
                        {
                            // A repeated system name replaces the earlier one, so the last
                            // occurrence in the file wins.
                            configCollection.Add(systemName, configDevices);
                        }
                        // Overwrite existing system configDevices if the system has already been
                        // found
                        catch
                        {
                            // Overwrites the earlier entry so a duplicated system name does not
                            // abort loading.
                            configCollection[systemName] = configDevices;
                        }
                    }
                }
                // Found the close of the collection container and exit the process
                else if (xmlConfigReader.Name.ToString().Equals("system_configurations"))
                    return;
            }
        }

        /// <summary>
        /// Responsible for the handling and collecting of all the devices that are contained
        /// in a particular system
        /// </summary>
        /// <param name="xmlConfigReader">reads the xml configuration file</param>
        /// <returns>
        /// A dictionary containing the SystemConfigDevices (value) with the device numbers
        /// as the keys
        /// </returns>
        private static Dictionary<int, SystemConfigDevice> SystemHandler(
            XmlReader xmlConfigReader)
        {
            // container holds the type used and the value for that type
            Dictionary<int, SystemConfigDevice> dictDevices =
                new Dictionary<int, SystemConfigDevice>();
            while (xmlConfigReader.Read())
            {
                // Found an element with an open tag that contains information within
                // its elements
                if (xmlConfigReader.IsStartElement())
                {
                    // String containing the tag from the element
                    string tag = xmlConfigReader.Name.ToString();
                    switch (tag)
                    {
                        // This is the element that signals the beginning of a device
                        case "device":
                            {
                                // Device where results of handling a device up to its end tag
                                // will be saved to
                                SystemConfigDevice newDeviceConfig
                                    = ConfigDeviceHandler(xmlConfigReader);

                                // Make sure the new device object is not null
                                if (newDeviceConfig != null)
                                {
                                    // Place device in collection if nonexistant
                                    try
                                    {
                                        // A repeated device number replaces the earlier device;
                                        // null devices (incomplete entries) are skipped.
                                        dictDevices.Add(newDeviceConfig.DeviceNumber,
                                            newDeviceConfig);
                                    }
                                    catch
                                    {
                                        // Replace device config for device if device 
                                        // configuration already exists in dictionary
                                        dictDevices[newDeviceConfig.DeviceNumber]
                                            = newDeviceConfig;
                                    }
                                }
                                break;
                            }
                    }
                }
                // Found the end of the configDeviceFile
                else if (xmlConfigReader.Name.ToString().Equals("system"))
                    return dictDevices;
            }
            return dictDevices;
        }

        //The section within the xml configuration file for a particular device
        private static SystemConfigDevice ConfigDeviceHandler(
            XmlReader xmlConfigReader)
        {
            // SystemConfigDevice that is used to hold the system configuration device
            SystemConfigDevice configDevice = null;

            // Declare temporary values to be used to instiationte the SystemConfigDevice
            // if all the values have been read in before the </device> is found start
            // device is considered found
            int deviceNumber = 0;
            // A device is only built if device_number is non-zero, device_ip is present and
            // device_productid is present.
            IPAddress deviceIP = null;
            string productType = null;
            string languagePack = null;
            bool checkedState = false;
            SystemConfigIOM[] iomConfigCollection = null;
            BIOSOptions biosOptions = null;


            // Read in each element attribute to be used to construct the device configuration
            while (xmlConfigReader.Read())
            {
                // Found an element with an open tag that contains information
                // within its elements
                if (xmlConfigReader.IsStartElement())
                {
                    // String containing the tag from the element
                    string tag = xmlConfigReader.Name.ToString();
                    switch (tag)
                    {
                        // The number for the device
                        case "device_number":
                            {
                                // Read as a string, which stops on the end tag as the other
                                // elements do, so the following Read reaches the next sibling.
                                deviceNumber = XmlConvert.ToInt32(xmlConfigReader.ReadString());
                                break;
                            }
                        // The IP Address for the device
                        case "device_ip":
                            {
                                // IPAddress.Parse throws on a bad address, and the exception ends
                                // loading for the whole file.
                                deviceIP =
                                    IPAddress.Parse(xmlConfigReader.ReadString());
                                break;
                            }
                        // The type of device
                        case "device_productid":
                            {
                                productType = xmlConfigReader.ReadString();
                                break;
                            }
                        // The the language pack for the device
                        case "language_pack":
                            {
                                languagePack = xmlConfigReader.ReadString();
                                break;
                            }
                        // Used to define the collection of IOMs associated with the particular
                        // device defined by this element
                        case "iom_collection":
                            {
                                // Get the collection of IOModules
                                iomConfigCollection = IOMCollectionHandler(xmlConfigReader);
                                break;
                            }
                        case "checked":
                            {
                                // Needs "true"/"false" or "1"/"0" in XML boolean form; other text
                                // throws.
                                checkedState = XmlConvert.ToBoolean(xmlConfigReader.ReadString());
                                break;
                            }
                        case "bios_settings":
                            {
                                biosOptions = BIOSOptionsHandler(xmlConfigReader);
                                break;
                            }
                    }
                }
                // End of device in the configuration file found
                else if (xmlConfigReader.Name.ToString().Equals("device"))
                {
                    // Instatiate the SystemConfigDevice as all of the information has been
                    // successfully read in
                    if (deviceNumber != 0 && deviceIP != null && productType != null)
                    {
                        // If the required fields are missing, configDevice stays null, and
                        // the entry's IOMs and BIOS options are not applied.
                        configDevice = new SystemConfigDevice(deviceNumber, deviceIP,
                            productType, languagePack, checkedState);

                    }
                    if (iomConfigCollection != null && configDevice != null)
                    {
                        foreach (SystemConfigIOM iomConfig in iomConfigCollection)
                        {
                            if (iomConfig == null)
                                continue;// Error, there is supposed to be 8 in the list for items
                                        // that are not configured they should be null.

                            // This ensures better functionality due to some of the config files
                            // coming in IOM order but not including all iomodules before the
                            // device end tag
                            int iomConfigNumber = iomConfig.IOMNumber;
                            // Places each module by its own number, not by file order. Example:
                            // iom_number 3 goes to slot 2. Numbers outside 1 to 8 throw.
                            configDevice._iomConfigCollection[iomConfigNumber - 1]
                                = iomConfig;
                        }
                    }
                    if (biosOptions != null && configDevice != null)
                    {
                        // The options are copied field by field into the device's own BIOSOptions
                        // instance; ProtectCopyCheck is not copied.
                        configDevice.BIOSOptions.NetworkSettings = biosOptions.NetworkSettings;
                        configDevice.BIOSOptions.LCSSupport = biosOptions.LCSSupport;
                        configDevice.BIOSOptions.VLANPort = biosOptions.VLANPort;
                        configDevice.BIOSOptions.EdgePort = biosOptions.EdgePort;
                        configDevice.BIOSOptions.DebugMode = biosOptions.DebugMode;
                        configDevice.BIOSOptions.DebugPorts = biosOptions.DebugPorts;
                    }
                    return configDevice;
                }
            }
            //Reaching this point means that the necessary values were not found to instantiate
            //the SystemConfig
            return configDevice;
        }
        private static BIOSOptions BIOSOptionsHandler(XmlReader xmlConfigReader)
        {
            BIOSOptions biosOptions = new BIOSOptions();
            while (xmlConfigReader.Read())
            {
                // Found a bios setting element
                if (xmlConfigReader.IsStartElement())
                {
                    // Element tag for a bios setting
                    string tag = xmlConfigReader.Name.ToString();
                    switch (tag)
                    {
                        case "networksettings":
                            {
                                biosOptions.NetworkSettings = XmlConvert.ToBoolean(xmlConfigReader.ReadString());
                                break;
                            }
                        case "lcssupport":
                            {
                                biosOptions.LCSSupport = XmlConvert.ToBoolean(xmlConfigReader.ReadString());
                                break;
                            }
                        case "vlansupport":
                            {
                                string value = xmlConfigReader.ReadString();
                                // Accepts either a byte number or an older true/false value, which
                                // becomes 1 or 0.
                                if (!byte.TryParse(value, out biosOptions.VLANPort))
                                {
                                    biosOptions.VLANPort = Convert.ToByte(bool.Parse(value));
                                }
                                break;
                            }
                        case "edgeport":
                            {
                                // Byte.Parse throws on text outside 0 to 255, and the exception
                                // aborts the whole load.
                                biosOptions.EdgePort = Byte.Parse(xmlConfigReader.ReadString());
                                break;
                            }
                        case "debugmode":
                            {
                                biosOptions.DebugMode = Byte.Parse(xmlConfigReader.ReadString());
                                break;
                            }
                        case "debugports":
                            {
                                biosOptions.DebugPorts = Byte.Parse(xmlConfigReader.ReadString());
                                break;
                            }
                            
                    }

                }
                else if (xmlConfigReader.Name.ToString().Equals("bios_settings"))
                {
                    return biosOptions;
                }
            }
            //Read to the end of the file without finding a close bios_settings
            return biosOptions;
        }

        /// <summary>
        /// Used to handle and read within an iom_collection element
        /// </summary>
        /// <param name="xmlConfigReader">xml reader to read from</param>
        /// <returns>array of SystemConfig IOM classes</returns>
        private static SystemConfigIOM[] IOMCollectionHandler(XmlReader xmlConfigReader)
        {
            // Container to hold the SystemConfigIOMs being collected
            // Array size set to 8 becacuse it is the maximum device can have
            // This is done so that the array index represents the iom number
            // Accounts for the fact that all ioms are not configured in the
            // config files
            SystemConfigIOM[] iomConfigCollection = new SystemConfigIOM[8];
            // count indexes the array in file order; a ninth iomodule throws IndexOutOfRange.
            int count = 0;

            // An empty iom_collection element holds no ioms
            if (xmlConfigReader.IsEmptyElement)
                return null;

            // Look for either the start element of iom or end tag iom_collection
            while (xmlConfigReader.Read())
            {
                // Found an iom element
                if (xmlConfigReader.IsStartElement())
                {
                    // Element tag for an iom
                    string tag = xmlConfigReader.Name.ToString();
                    switch (tag)
                    {
                        case "iomodule":
                            {
                                // Populate the efficient list with an ioModule
                                iomConfigCollection[count] = ConfigIOMHandler(xmlConfigReader);
                                // Move to the next index
                                ++count;
                                break;
                            }
                    }
                }
                // End of iom_collection found
                else if (xmlConfigReader.Name.ToString().Equals("iom_collection"))
                {
                    // Return the collection
                    return iomConfigCollection;
                }
            }
            // Read to the end of the file without finding a close iom_collection
            return iomConfigCollection;
        }


        private static SystemConfigIOM ConfigIOMHandler(XmlReader xmlConfigReader)
        {
            // Temporary variable to hold device number for SystemConfigIOM
            int iomNumber = 0;
            bool iisChecked = false;
            bool iis_Ldr = false;
            bool iis_App = false;

            // String to hold the application field will eventually be used as enum
            string application = "STD";

            // Find the end tag or contents that are expected to be within and
            // store this info within a temp element
            while (xmlConfigReader.Read())
            {
                // Found the beginning of an element
                if (xmlConfigReader.IsStartElement())
                {
                    // switch on the element name
                    switch (xmlConfigReader.Name.ToString())
                    {
                        case "iom_number":
                            {
                                iomNumber = XmlConvert.ToInt32(xmlConfigReader.ReadString());
                                break;
                            }
                        case "checked":
                            {
                                iisChecked = XmlConvert.ToBoolean(xmlConfigReader.ReadString());
                                break;
                            }
                        case "check_ldr":
                            {
                                iis_Ldr = XmlConvert.ToBoolean(xmlConfigReader.ReadString());
                                break;
                            }
                        case "check_app":
                            {
                                iis_App = XmlConvert.ToBoolean(xmlConfigReader.ReadString());
                                break;
                            }
                        case "application":
                            {
                                // Stored in upper case, while the writer saves it in lower case,
                                // so round trips always come back upper case.
                                application = xmlConfigReader.ReadString().ToUpper();
                                break;
                            }
                    }

                }
                // End of iomodule configuration
                else if (xmlConfigReader.Name.ToString().Equals("iomodule"))
                {
                    // Create the SystemConfigIOM as all information has been
                    // passed
                    return new SystemConfigIOM(iomNumber, iisChecked, application,
                        iis_Ldr, iis_App);
                }
            }
            // Read to the end of the file without finding a close iomodule
            return new SystemConfigIOM(iomNumber, iisChecked, application,
                        iis_Ldr, iis_App);            
        }
    }
}
