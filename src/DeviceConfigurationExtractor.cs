/*
 * Reads a device-definition XML file into lookup tables: per-device firmware file records keyed by
 * the ID-block product, a translator from "type - function" descriptions back to that product, an
 * ordered list of descriptions, one shared IOM file record, and IO-module setups keyed by name.
 * PopulateDeviceInformation walks the file with a single forward-only XmlReader and passes it to a
 * handler for each section it meets. Each handler reads until the end tag of its own element and
 * returns, so the caller's loop resumes just after that section. Handlers fill a fresh object per
 * device or setup and then hand it to AddDeviceInfoToTable or AddIOMConfigInfoToTable, which
 * validate it and drop duplicates. The tables stay empty until PopulateDeviceInformation runs, and
 * a second call adds to them rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using PRIDEVIO.Praxis.EAgent.Firmware;
namespace FirmwareTool
{
    internal class DeviceConfigurationExtractor
    {
        /// <summary>
        /// Joined to xmlFileName by plain string concatenation, so it must end with a path
        /// separator or be empty; "data\\" + "devices.xml" gives "data\\devices.xml", but "data"
        /// gives "datadevices.xml".
        /// </summary>
        private string applicationLocation;
        private string xmlFileName;

        /// <summary>
        /// Keyed by the idBlockProduct text; the first accepted device with a given product wins
        /// and later ones are dropped.
        /// </summary>
        private Dictionary<string, DeviceFileInformation> _deviceTableCollection = new Dictionary<string, DeviceFileInformation>(); // <BlockID, DeviceInformation>
        /// <summary>
        /// Holds entries only for devices that were first accepted into _deviceTableCollection.
        /// </summary>
        private Dictionary<string, string> _deviceTableTranslator = new Dictionary<string, string>(); // <DeviceDescription, BlockID>
        /// <summary>
        /// Keeps descriptions in the order they were accepted, which Dictionary enumeration does
        /// not promise.
        /// </summary>
        private LinkedList<string> _deviceFileInfoCollection = new LinkedList<string>();


        // IOM FIle info 
        private IOMFileInformation _iomFileInfo = new IOMFileInformation();
        /// <summary>
        /// Empty or missing configuration names are never stored here.
        /// </summary>
        private Dictionary<string, IOModuleConfigurationInformation> _iomConfigCollection = new Dictionary<string, IOModuleConfigurationInformation>(); // <ConfigName, IOM File Info>

        /// <summary>
        /// Only stores the two path parts; no file is opened until PopulateDeviceInformation is
        /// called.
        /// </summary>
        public DeviceConfigurationExtractor(string applicationLocation, string xmlFileName)
        {
            this.applicationLocation = applicationLocation;
            this.xmlFileName = xmlFileName;
        }

        //Get Methods
        public Dictionary<string, DeviceFileInformation> GetDeviceTableCollection()
        {
            // Each getter returns the field itself, not a copy, so any change a caller makes shows
            // up in the extractor's tables.
            return _deviceTableCollection;
        }

        public Dictionary<string, string> GetDeviceTableTranslator()
        {
            return _deviceTableTranslator;
        }

        public LinkedList<string> GetDeviceFileInfoCollection()
        {
            return _deviceFileInfoCollection;
        }
        /// <summary>
        /// A single instance that every IOModule_Information section writes into, not one object
        /// per section.
        /// </summary>
        public IOMFileInformation GetIOMFileInfo()
        {
            return _iomFileInfo;
        }

        public Dictionary<string, IOModuleConfigurationInformation> GetIOMConfigCollection()
        {
            return _iomConfigCollection;
        }

        /// <summary>
        /// Retrieves all relevant device information and places it
        /// into the dictionary class variables to be used for look-
        /// ups at run time.
        /// </summary>
        /// <returns></returns>
        public int PopulateDeviceInformation()
        {
            // File Parsing Variables
            FileStream io_xmlDeviceFile;

            // Open the XML file
            try
            {
                // Opened read-only. Any failure to open is caught, printed and reported as 0, but
                // exceptions thrown later while parsing, such as a bad integer, are not caught in
                // this method and reach the caller.
                io_xmlDeviceFile = new FileStream(applicationLocation + xmlFileName, FileMode.Open, FileAccess.Read);

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
                System.Console.WriteLine("Error in attempting to read XML file.");
                return 0;
            }

            // File Opened sucessfully
            // Assign xmlReader to the FileStream of the XML file
            XmlReader xmlDeviceReader = XmlReader.Create(io_xmlDeviceFile);

            // Begin Parsing for device information to populate the dictionaries
            while (xmlDeviceReader.Read())
            {
                // IsStartElement first moves past whitespace, comments and declarations. Unknown
                // elements fall to default and are only stepped through, so a known section is
                // still found when it sits inside an unknown wrapper element.
                if (xmlDeviceReader.IsStartElement())
                {
                    switch (xmlDeviceReader.Name.ToString())
                    {
                        case "device_collection":
                            {
                                // Call to parse through all the device information
                                DeviceCollectionHandler(ref xmlDeviceReader);
                                break;
                            }
                        case "IOModule_SetupConfigs":
                            {
                                IOModuleSetupHandler(ref xmlDeviceReader);
                                break;
                            }
                        case "IOModule_Information":
                            {
                                IOModuleDeviceHandler(ref xmlDeviceReader);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
            }

            // Only the stream is disposed. A return of 1 means the file was opened and read to its
            // end, not that any device passed validation.
            io_xmlDeviceFile.Dispose();
            return 1;
        }

        private void DeviceCollectionHandler(ref XmlReader xmlDeviceReader)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strDeviceElement = xmlDeviceReader.Name.ToString();
                    // Each device starts with ID-block HW 0 and product "", the values
                    // AddDeviceInfoToTable treats as absent, so a device lacking either element is
                    // dropped.
                    if (m_strDeviceElement == "device")
                    {
                        DeviceFileInformation deviceToBeAdded = new DeviceFileInformation(0, "");
                        DeviceHandler(ref xmlDeviceReader, ref deviceToBeAdded);
                        AddDeviceInfoToTable(ref deviceToBeAdded);
                    }
                }
                else
                {
                    // Reached on non-start content nodes, in practice end tags. On its own end tag
                    // the handler returns with the reader still on that tag, so the caller's next
                    // Read moves past it.
                    if (xmlDeviceReader.Name.ToString().Equals("device_collection"))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Fills deviceToBeAdded from the children of one device element and returns at its end
        /// tag. Unknown children are ignored, and a repeated element overwrites the earlier value.
        /// </summary>
        private void DeviceHandler(ref XmlReader xmlDeviceReader, ref DeviceFileInformation deviceToBeAdded)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strDeviceElement = xmlDeviceReader.Name.ToString();
                    switch (m_strDeviceElement)
                    {
                        case "idBlockProduct":
                            {
                                string m_strIDBlockProduct = xmlDeviceReader.ReadString();
                                deviceToBeAdded.idBlockProduct = m_strIDBlockProduct;
                                break;
                            }
                        case "idBlockHW":
                            {
                                // Throws if the element text is not a valid integer, and the
                                // exception ends the whole parse. Read as a string, which stops on
                                // the end tag, so the loop's Read reaches the next element.
                                int m_iIDBlockHW = XmlConvert.ToInt32(xmlDeviceReader.ReadString());
                                deviceToBeAdded.idBlockHW = m_iIDBlockHW;
                                break;
                            }
                        case "ethIDHW":
                            {
                                // Same integer rule as idBlockHW: text "12" becomes 12, while
                                // "0x0C" or an empty element throws.
                                int ethIDHW = XmlConvert.ToInt32(xmlDeviceReader.ReadString());
                                deviceToBeAdded.EthID_HW = ethIDHW;
                                break;
                            }
                        case "ethIDSW":
                            {
                                int ethIDSW = XmlConvert.ToInt32(xmlDeviceReader.ReadString());
                                deviceToBeAdded.EthID_SW = ethIDSW;
                                break;
                            }
                        case "deviceType":
                            {
                                string m_strDeviceTypeName = xmlDeviceReader.ReadString();
                                deviceToBeAdded.deviceTypeName = m_strDeviceTypeName;
                                break;
                            }
                        case "deviceFunction":
                            {
                                string m_strDeviceFunctionName = xmlDeviceReader.ReadString();
                                deviceToBeAdded.deviceFunctionName = m_strDeviceFunctionName;
                                break;
                            }
                        case "files":
                            {
                                // The whole files block is handed off. DeviceFilesHandler returns
                                // on the files end tag, and this loop carries on with the device's
                                // remaining children.
                                DeviceFilesHandler(ref xmlDeviceReader, ref deviceToBeAdded);
                                break;
                            }
                        case "IOModule_Count":
                            {
                                // Replaces the default count of 8 from DeviceFileInformation only
                                // when this element is present.
                                int numberofiomodules = XmlConvert.ToInt32(xmlDeviceReader.ReadString());
                                deviceToBeAdded.iomoduleCount = numberofiomodules;
                                break;
                            }
                        case "IOModule_Configuration":
                            {
                                string iomconfiguration = xmlDeviceReader.ReadString();
                                deviceToBeAdded.iomoduleConfiguration = iomconfiguration;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                else
                {
                    // The end tags of the device's children carry other names and are passed over
                    // until the device end tag arrives.
                    if (xmlDeviceReader.Name.ToString().Equals("device"))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Named files have their text stored, and presence-only files become flags. Each node is
        /// checked twice: once against the start-tag cases, then against the end-tag and
        /// empty-element cases. The method returns on the files end tag.
        /// </summary>
        private void DeviceFilesHandler(ref XmlReader xmlDeviceReader, ref DeviceFileInformation deviceToHandle)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strStartTagValue = xmlDeviceReader.Name.ToString();

                    switch (m_strStartTagValue)
                    {
                        case "bios_file":
                            {
                                // The flag is set on the start tag even when the element has no
                                // text, so an empty bios_file element still marks a BIOS file but
                                // leaves biosFileName null.
                                deviceToHandle.biosFile = true;
                                string biosFileNameTemp = xmlDeviceReader.ReadString();
                                if (biosFileNameTemp == null || biosFileNameTemp.Equals(""))
                                {
                                    break;
                                }
                                else
                                {
                                    deviceToHandle.biosFileName = biosFileNameTemp;
                                    break;
                                }
                            }
                        case "loader_file":
                            {
                                string m_strLoaderFile = xmlDeviceReader.ReadString();
                                deviceToHandle.loaderFile = m_strLoaderFile;
                                break;
                            }
                        case "application_file":
                            {
                                string m_strApplicationFile = xmlDeviceReader.ReadString();
                                // Each application_file element adds one entry; entries past the
                                // eighth are silently dropped by DeviceFileInformation.
                                deviceToHandle.AddApplicationFile(m_strApplicationFile);
                                break;
                            }
                        case "languagepack_file":
                            {
                                string m_strLanguagePackFile = xmlDeviceReader.ReadString();
                                deviceToHandle.AddLanguagePackFile(m_strLanguagePackFile);
                                break;
                            }
                        case "setup_file":
                            {
                                deviceToHandle.setupFile = true;
                                string setupFileNameTemp = xmlDeviceReader.ReadString();
                                if (setupFileNameTemp == null || setupFileNameTemp.Equals(""))
                                {
                                    break;
                                }
                                else
                                {
                                    deviceToHandle.setupFileName = setupFileNameTemp;
                                    break;
                                }
                            }
                        case "p1131r_file":
                            {
                                deviceToHandle.p1131rFile = true;
                                string p1131rFileNameTemp = xmlDeviceReader.ReadString();
                                if (p1131rFileNameTemp == null || p1131rFileNameTemp.Equals(""))
                                {
                                    break;
                                }
                                else
                                {
                                    deviceToHandle.p1131rFileName = p1131rFileNameTemp;
                                    break;
                                }
                            }
                        default:
                            break;
                    }
                }
                // After ReadString in a start-tag case, the reader sits on that element's end tag,
                // so this check also sees it. For setup_file and p1131r_file, that only sets the
                // already-set flag again.
                if (!xmlDeviceReader.IsStartElement() || xmlDeviceReader.IsEmptyElement)
                {
                    // The flags are set here when an end tag comes, and for an empty element such
                    // as <retain_file/>, which has none; some of these flags have no start-tag
                    // case at all.
                    switch (xmlDeviceReader.Name.ToString())
                    {
                        case "setup_file":
                            {
                                deviceToHandle.setupFile = true;
                                break;
                            }
                        case "retain_file":
                            {
                                deviceToHandle.retainFile = true;
                                break;
                            }
                        case "factory_file":
                            {
                                deviceToHandle.FactoryFile = true;
                                break;
                            }
                        case "p1131r_file":
                            {
                                deviceToHandle.p1131rFile = true;
                                break;
                            }
                        case "p1131g_file":
                            {
                                deviceToHandle.p1131gFile = true;
                                break;
                            }
                        case "afascfg_file":
                            {
                                deviceToHandle.afasCFGFile = true;
                                break;
                            }
                        case "log_file":
                            {
                                deviceToHandle.logFile = true;
                                break;
                            }
                        case "files":
                            {
                                // Leaves the reader on the files end tag for DeviceHandler's next
                                // Read.
                                return;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a device only if its product is non-empty, its ID-block HW is non-zero and both
        /// names were read; anything else is dropped without notice. Example: type "A", function
        /// "B" and product "P" give _deviceTableCollection["P"], _deviceTableTranslator["A - B"] =
        /// "P", and "A - B" appended to the list.
        /// </summary>
        private void AddDeviceInfoToTable(ref DeviceFileInformation deviceToBeAdded)
        {
            if (deviceToBeAdded.idBlockProduct.Equals("") || deviceToBeAdded.idBlockHW == 0 || deviceToBeAdded.deviceTypeName == null || deviceToBeAdded.deviceFunctionName == null)
            {
                return;
            }
            else
            {
                string m_strDictionaryKey = deviceToBeAdded.idBlockProduct;
                string m_strDictionaryValue = deviceToBeAdded.deviceTypeName + " - " + deviceToBeAdded.deviceFunctionName;
                if (_deviceTableCollection.ContainsKey(m_strDictionaryKey))
                {
                    // A duplicate product keeps the first device, and nothing from the later one
                    // is stored.
                    return;
                }
                else
                {
                    _deviceTableCollection.Add(m_strDictionaryKey, deviceToBeAdded);
                    if (_deviceTableTranslator.ContainsKey(m_strDictionaryValue))
                    {
                        // A second product with an existing description is still stored by
                        // product, but the translator and the list keep pointing to the first
                        // product only.
                        return;
                    }
                    else
                    {
                        _deviceTableTranslator.Add(m_strDictionaryValue, m_strDictionaryKey);
                        if (_deviceFileInfoCollection.Contains(m_strDictionaryValue))
                        {
                            return;
                        }
                        else
                        {
                            _deviceFileInfoCollection.AddLast(m_strDictionaryValue);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Fills the shared _iomFileInfo from an IOModule_Information section, where the loader tag
        /// is loader_file rather than the loader tag used inside IOModule. Several such sections
        /// write into the same object: a later loader replaces the earlier one, and application
        /// files accumulate up to eight.
        /// </summary>
        public void IOModuleDeviceHandler(ref XmlReader xmlDeviceReader)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strDeviceElement = xmlDeviceReader.Name.ToString();
                    switch (m_strDeviceElement)
                    {
                        case "loader_file":
                            {
                                string m_strLoaderFile = xmlDeviceReader.ReadString();
                                _iomFileInfo.LoaderFile = m_strLoaderFile;
                                break;
                            }
                        case "application_file":
                            {
                                string m_strApplicationFile = xmlDeviceReader.ReadString();
                                _iomFileInfo.AddApplicationFiles(m_strApplicationFile);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                else
                {
                    if (xmlDeviceReader.Name.ToString().Equals("IOModule_Information"))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one IOModuleConfigurationInformation per IOModule_Setup, stores it by name, and
        /// returns at the IOModule_SetupConfigs end tag.
        /// </summary>
        private void IOModuleSetupHandler(ref XmlReader xmlDeviceReader)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strDeviceElement = xmlDeviceReader.Name.ToString();
                    if (m_strDeviceElement == "IOModule_Setup")
                    {
                        IOModuleConfigurationInformation configToAdd = new IOModuleConfigurationInformation();
                        IOModuleSetupPopulator(ref xmlDeviceReader, ref configToAdd);
                        AddIOMConfigInfoToTable(ref configToAdd);
                    }
                }
                else
                {
                    if (xmlDeviceReader.Name.ToString().Equals("IOModule_SetupConfigs"))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the setup's name and its IOModule children in document order. The IOModule end
        /// tags are consumed by IOModuleHandler, and names are compared exactly, so only the
        /// IOModule_Setup end tag ends this loop.
        /// </summary>
        private void IOModuleSetupPopulator(ref XmlReader xmlDeviceReader, ref IOModuleConfigurationInformation configToAdd)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strDeviceElement = xmlDeviceReader.Name.ToString();
                    switch (m_strDeviceElement)
                    {
                        case "IOModule_Setup_Type":
                            {
                                string m_SetupName = xmlDeviceReader.ReadString();
                                configToAdd.configurationName = m_SetupName;
                                break;
                            }
                        case "IOModule":
                            {
                                IOModuleFirmwareInfo iomToAdd = new IOModuleFirmwareInfo();
                                IOModuleHandler(ref xmlDeviceReader, ref iomToAdd);
                                // Each IOModule is passed on even if neither its loader nor its
                                // application_file element was present.
                                configToAdd.AddIOModule(iomToAdd);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                else
                {
                    if (xmlDeviceReader.Name.ToString().Equals("IOModule_Setup"))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one IOModule with one loader and one application file; a repeated tag overwrites
        /// the earlier value. Returns at the IOModule end tag.
        /// </summary>
        private void IOModuleHandler(ref XmlReader xmlDeviceReader, ref IOModuleFirmwareInfo iomToAdd)
        {
            while (xmlDeviceReader.Read())
            {
                if (xmlDeviceReader.IsStartElement())
                {
                    string m_strDeviceElement = xmlDeviceReader.Name.ToString();
                    switch (m_strDeviceElement)
                    {
                        case "loader":
                            {
                                string m_strLoaderFile = xmlDeviceReader.ReadString();
                                iomToAdd.LoaderFile = m_strLoaderFile;
                                break;
                            }
                        case "application_file":
                            {
                                string m_strApplicationFile = xmlDeviceReader.ReadString();
                                iomToAdd.ApplicationFile = m_strApplicationFile;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                else
                {
                    if (xmlDeviceReader.Name.ToString().Equals("IOModule"))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Drops configurations with no IOModule_Setup_Type text and keeps the first of any
        /// duplicate name, so later setups with the same name are ignored.
        /// </summary>
        private void AddIOMConfigInfoToTable(ref IOModuleConfigurationInformation configToAdd)
        {
            if (configToAdd.configurationName == null || configToAdd.configurationName.Equals(""))
            {
                return;
            }
            else
            {
                string m_strDictionaryKey = configToAdd.configurationName;
                if (_iomConfigCollection.ContainsKey(m_strDictionaryKey))
                {
                    return;
                }
                else
                {
                    _iomConfigCollection.Add(m_strDictionaryKey, configToAdd);

                }
            }
        }
    }
}
