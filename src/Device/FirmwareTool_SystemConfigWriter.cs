/*
 * Writes a list of device configurations to an xml file as one named system, in the element layout
 * the config reader parses. The file is created or truncated. One writer then emits
 * system_configurations and a single system element carrying the name. For each device it writes
 * the identity fields, an iom_collection with only the filled IOM slots, and bios_settings.
 * Booleans are written in lowercase so the reader's XmlConvert parsing accepts them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FirmwareTool.Device
{
    /// <summary>
    /// Writes system configurations for the firmware update program to an xml file
    /// </summary>
    class FirmwareTool_SystemConfigWriter
    {
        /// <summary>
        /// Writes the provided devices as a single named system configuration
        /// </summary>
        /// <param name="targetDestination">location of the xml configuration file to create</param>
        /// <param name="configName">name of the system configuration</param>
        /// <param name="deviceList">devices to write into the configuration</param>
        public static void WriteConfigFile(string targetDestination, string configName,
            LinkedList<SystemConfigDevice> deviceList)
        {
            // Open the file
            FileStream xmlFile;
            try
            {
                // FileMode.Create replaces any existing file, so a previous configuration at this
                // path is lost once this succeeds.
                xmlFile = new FileStream(targetDestination, FileMode.Create,
                FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception)
            {
                Console.WriteLine("Could not create file " + targetDestination
                    + ". Please ensure application has write access.");
                // Returns with nothing written; the console line is the only report of the
                // failure.
                return;
            }

            // Move into an xml interpretation of the file
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Closing the writer closes the file as well; a write that throws leaves it open.
            settings.CloseOutput = true;
            XmlWriter xmlConfigWriter = XmlWriter.Create(xmlFile, settings);
            xmlConfigWriter.WriteStartDocument();

            xmlConfigWriter.WriteStartElement("system_configurations");
            xmlConfigWriter.WriteStartElement("system");
            // The reader takes the system name from attribute index 0, so name must stay the first
            // attribute written on this element.
            xmlConfigWriter.WriteAttributeString("name", configName);

            // An empty list still yields a well-formed file with an empty system element.
            foreach (SystemConfigDevice device in deviceList)
            {
                // Construct the device elements
                xmlConfigWriter.WriteStartElement("device");
                // Written as a decimal string; the reader drops any device whose number parses to
                // 0 or that lacks an ip or product id.
                xmlConfigWriter.WriteElementString("device_number",
                    device.DeviceNumber.ToString());
                xmlConfigWriter.WriteElementString("device_ip",
                    device.DeviceIP.ToString());
                xmlConfigWriter.WriteElementString("device_productid", device.ProductID);
                xmlConfigWriter.WriteElementString("language_pack", device.LanguagePack);
                // bool.ToString gives "True", which XmlConvert.ToBoolean rejects, so it is
                // lowercased to "true" for the reader.
                xmlConfigWriter.WriteElementString("checked",
                    device.Checked.ToString().ToLower());

                xmlConfigWriter.WriteStartElement("iom_collection");
                foreach (SystemConfigIOM iomConfig in device.IOMConfigCollection)
                {
                    // Slots for unconfigured modules are null and are left out, so only configured
                    // modules appear under iom_collection.
                    if (iomConfig == null)
                        continue;

                    xmlConfigWriter.WriteStartElement("iomodule");
                    xmlConfigWriter.WriteElementString("iom_number",
                        iomConfig.IOMNumber.ToString());
                    xmlConfigWriter.WriteElementString("checked",
                        iomConfig.Checked.ToString().ToLower());
                    // Lowercased here; the reader uppercases application text, so "STD" is stored
                    // as "std" and read back as "STD".
                    xmlConfigWriter.WriteElementString("application",
                        iomConfig.Application.ToString().ToLower());
                    xmlConfigWriter.WriteElementString("check_ldr",
                        iomConfig.CheckLoader.ToString().ToLower());
                    xmlConfigWriter.WriteElementString("check_app",
                        iomConfig.CheckApp.ToString().ToLower());
                    xmlConfigWriter.WriteEndElement();
                }
                xmlConfigWriter.WriteEndElement();

                xmlConfigWriter.WriteStartElement("bios_settings");
                xmlConfigWriter.WriteElementString("networksettings",device.BIOSOptions.NetworkSettings.ToString().ToLower());
                xmlConfigWriter.WriteElementString("lcssupport", device.BIOSOptions.LCSSupport.ToString().ToLower());
                // VLANPort is a byte written in decimal under vlansupport; the reader parses it as
                // a byte first and falls back to a bool.
                xmlConfigWriter.WriteElementString("vlansupport", device.BIOSOptions.VLANPort.ToString().ToLower());
                xmlConfigWriter.WriteElementString("edgeport", device.BIOSOptions.EdgePort.ToString().ToLower());
                xmlConfigWriter.WriteElementString("debugmode", device.BIOSOptions.DebugMode.ToString().ToLower());
                xmlConfigWriter.WriteElementString("debugports", device.BIOSOptions.DebugPorts.ToString().ToLower());
                
                
                // Closes bios_settings; the next end closes device.
                xmlConfigWriter.WriteEndElement();

                
                
                xmlConfigWriter.WriteEndElement();
            }

            xmlConfigWriter.WriteEndElement(); // system
            xmlConfigWriter.WriteEndElement(); // system_configurations
            xmlConfigWriter.WriteEndDocument();
            // Close flushes pending output and, through CloseOutput, closes the file stream.
            xmlConfigWriter.Close();
        }
    }
}
