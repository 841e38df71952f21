using System;
using System.IO;

namespace FirmwareTool.BIOS
{
    /// <summary>
    /// Reads and writes the options of a device's BIOS file. The options are one byte each at
    /// fixed places of the file; every other byte is left as the device wrote it:
    ///   0x10  long cable support (0 off, 1 on)
    ///   0x11  VLAN mode (BIOSPanelHandler.BIOSVlanMode)
    ///   0x12  edge ports, bit i for port i
    ///   0x13  debug mode (0 none, 1 serial com port, 2 CPU JTAG)
    ///   0x14  debug ports, bit i for port i
    ///   0x15  copy protection code (0 none)
    /// </summary>
    internal static class BIOSWriter
    {
        private const int LongCableSupportLoc = 0x10;
        private const int VlanModeLoc = 0x11;
        private const int EdgePortLoc = 0x12;
        private const int DebugModeLoc = 0x13;
        private const int DebugPortsLoc = 0x14;
        private const int ProtectCopyCheckLoc = 0x15;
        private const int OptionsEnd = 0x16;

        /// <summary>
        /// Fills the form's values, and the application's last read options, from the file.
        /// Returns false when the file cannot be read or is too short.
        /// </summary>
        public static bool ReadOptions(DeviceBIOSForm biosForm, string filePath)
        {
            byte[] biosData;
            try
            {
                biosData = File.ReadAllBytes(filePath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            if (biosData.Length < OptionsEnd)
            {
                Console.WriteLine("BIOS file " + filePath + " is too short.");
                return false;
            }

            biosForm.LongCableSupportValue = biosData[LongCableSupportLoc] != 0;
            biosForm.VlanPortValue = biosData[VlanModeLoc];
            biosForm.EdgePortValue = biosData[EdgePortLoc];
            biosForm.DebugModeValue = biosData[DebugModeLoc];
            biosForm.DebugPortsValue = biosData[DebugPortsLoc];
            biosForm.ProtectCopyCheckValue = biosData[ProtectCopyCheckLoc];

            Device.BIOSOptions biosFileRead = FormFirmwareTool.MyApp._biosFileRead;
            biosFileRead.LCSSupport = biosForm.LongCableSupportValue;
            biosFileRead.VLANPort = biosForm.VlanPortValue;
            biosFileRead.EdgePort = biosForm.EdgePortValue;
            biosFileRead.DebugMode = biosForm.DebugModeValue;
            biosFileRead.DebugPorts = biosForm.DebugPortsValue;
            biosFileRead.ProtectCopyCheck = biosForm.ProtectCopyCheckValue;
            return true;
        }

        /// <summary>
        /// Writes into the file the values whose setting the form marks to be written. Returns
        /// false when the file cannot be read, is too short or cannot be written.
        /// </summary>
        public static bool WriteOptions(DeviceBIOSForm biosForm, string filePath)
        {
            try
            {
                byte[] biosData = File.ReadAllBytes(filePath);
                if (biosData.Length < OptionsEnd)
                {
                    Console.WriteLine("BIOS file " + filePath + " is too short.");
                    return false;
                }
                if (biosForm.LongCableSupport)
                {
                    biosData[LongCableSupportLoc] = (byte)(biosForm.LongCableSupportValue ? 1 : 0);
                }
                if (biosForm.VLANMode)
                {
                    biosData[VlanModeLoc] = biosForm.VlanPortValue;
                }
                if (biosForm.EdgePort)
                {
                    biosData[EdgePortLoc] = biosForm.EdgePortValue;
                }
                if (biosForm.ShowDebugOptions)
                {
                    biosData[DebugModeLoc] = biosForm.DebugModeValue;
                    biosData[DebugPortsLoc] = biosForm.DebugPortsValue;
                }
                if (biosForm.ProtectCopyCheck)
                {
                    biosData[ProtectCopyCheckLoc] = biosForm.ProtectCopyCheckValue;
                }
                File.WriteAllBytes(filePath, biosData);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }
    }
}
