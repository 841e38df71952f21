/*
 * Holds a device's BIOS settings; the config reader and writer carry every field except
 * ProtectCopyCheck.
 */
using System;

namespace FirmwareTool.Device
{
    //  PAT BIOS Options Class
    public class BIOSOptions
    {
        public Boolean NetworkSettings;
        public Boolean LCSSupport;
        public Byte VLANPort;
        public Byte EdgePort;
        public Byte DebugMode;
        public Byte DebugPorts;
        public Byte ProtectCopyCheck;
    }
}
