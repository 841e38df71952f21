/*
 * Matches a device's UDP reply to a device table entry by hardware and software ID and assigns
 * that type to a tree node. AssignDevice gets the type bytes from GetTYPE_MSG_Data, which prefers
 * the plain type message and otherwise cuts them out of the type-and-CRC message. The length of
 * those bytes decides which two bytes hold the IDs. Each table entry with both IDs equal is
 * applied to the node, with an IO module configuration when the entry names one.
 */
using System;
using System.Collections.Generic;

using log4net;
using log4net.Config;
using ZalleLor_Global_DotNet;

namespace FirmwareTool.Device
{
    class DeviceNetwork_Assigner
    {
        /// <summary>
        /// Returns with the node untouched on a null message, short or unknown-length type data, or
        /// no matching entry; if several entries share the ID pair, SetDeviceType is called once
        /// for each in turn.
        /// </summary>
        public static void AssignDevice(Dictionary<string, DeviceFileInformation> deviceCollection,
                                        Dictionary<string, IOModuleConfigurationInformation> iomConfigCollection,
                                        PraxisDeviceNode nodeToAssign, PraxisUDPMessage patMSG)
        {
            if (patMSG == null)
            {
                return;
            }

            // Get type data
            byte[] TYPE_MSG_Data = GetTYPE_MSG_Data(patMSG);
            // At least 4 bytes are needed because index 3 is the highest byte read below.
            if ((TYPE_MSG_Data == null) || (TYPE_MSG_Data.Length < 4))
            {
                return;
            }

            IOModuleConfigurationInformation ioConfigurationInformation = null;

            // Get number settings
            UInt32 ui32_HW_ID = 0;
            UInt32 ui32_SW_ID = 0;

            int iSize = TYPE_MSG_Data.Length;
            // The length picks the layout: 110 bytes reads the IDs from bytes 2 and 3, while 126
            // bytes reads them from bytes 0 and 1.
            switch (iSize)
            {
                // PAT_MSG_TYPE (TYPE and CRC)
                case 14:      // Old structure
                case 26:      // Old structure
                case 38:      // Old structure
                case 110:     // New structure
                    ui32_HW_ID = TYPE_MSG_Data[2];
                    ui32_SW_ID = TYPE_MSG_Data[3];
                    break;

                // PAT_MSG_TYPE (TYPE only)
                case 28:      // Old structure
                case 42:      // Old structure
                case 126:     // New structure
                    ui32_HW_ID = TYPE_MSG_Data[0];
                    ui32_SW_ID = TYPE_MSG_Data[1];
                    break;

                default:
                    // Logged only when Settings.log_patmsg is set; either way the node keeps its
                    // current type.
                    if (Settings.log_patmsg)
                    {
                       LogManager.GetLogger(typeof(PraxisMessage)).Debug("PAT_MSG_TYPE (1): invalid size " + TYPE_MSG_Data.Length + "bytes");
                    }
                    return;
            }

            foreach (KeyValuePair<String, DeviceFileInformation> pair in deviceCollection)
            {
                DeviceFileInformation device = pair.Value;

                // HW_ID and SW_ID structure
                if ((device.EthID_HW == ui32_HW_ID) && (device.EthID_SW == ui32_SW_ID))
                {
                    // Assign IO module device type
                    if ((device.iomoduleConfiguration != null) && (device.iomoduleConfiguration.Length > 0))
                    {
                        string config = device.iomoduleConfiguration;
                        // The entry's own configuration name is replaced here: device numbers 61
                        // through 66 use "PMS" and all others "Standard", so device 64 gets "PMS"
                        // and device 70 "Standard".
                        if ((nodeToAssign.DeviceNumber >= 61) && (nodeToAssign.DeviceNumber <= 66))
                        {
                            config = "PMS";
                        }
                        else
                        {
                            config = "Standard";
                        }

                        if (iomConfigCollection.ContainsKey(config))
                        {
                            ioConfigurationInformation = iomConfigCollection[config];
                        }
                        else
                        {
                            // The entry's own name is used only when the chosen name is not a key;
                            // if it is not a key either, the Dictionary indexer throws
                            // KeyNotFoundException.
                            ioConfigurationInformation = iomConfigCollection[device.iomoduleConfiguration];
                        }
                        nodeToAssign.SetDeviceType(device, ioConfigurationInformation);
                    }
                    else
                    {
                        nodeToAssign.SetDeviceType(device);
                    }
                }
            }
        }

        /// <summary>
        /// Gets TYPE_MSG_Data from the received PAT_MSG_TYPE message
        /// </summary>
        private static byte[] GetTYPE_MSG_Data(PraxisUDPMessage patMSG)
        {
            PraxisMessage PMsg;

            // Single TYPE or TYPE and CRC structure
            try
            {
                // An exception from the lookup is taken to mean the message is absent, so control
                // falls through to the type-and-CRC message.
                PMsg = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch
            {
                PMsg = null;
            }

            byte[] TYPE_MSG_Data = null;
            if (PMsg != null)
            {
                // The plain type message's data is used whole, with no offset.
                TYPE_MSG_Data = PMsg.Data.Data;
            }
            else
            {
                // Type and CRC structure
                try
                {
                    PMsg = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                }
                catch
                {
                    // With neither message present the result is null, which AssignDevice treats
                    // as nothing to assign.
                    return null;
                }

                // Extract TYPE_MSG_Data
                byte[] MSG_Data = PMsg.Data.Data;
                // In a type-and-CRC message the type data starts at byte 21; a 131-byte message
                // yields 110 bytes. A message shorter than 21 bytes holds no type data.
                if (MSG_Data.Length < 21)
                {
                    return null;
                }
                // Data of exactly 21 bytes gives an empty array, which AssignDevice then rejects
                // for being shorter than 4.
                TYPE_MSG_Data = new byte[MSG_Data.Length - 21];
                for (int i = 0; i < TYPE_MSG_Data.Length; i++)
                {
                    TYPE_MSG_Data[i] = MSG_Data[21 + i];
                }
            }

            return TYPE_MSG_Data;
        }
    }
}
