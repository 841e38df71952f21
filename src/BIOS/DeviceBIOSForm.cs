namespace FirmwareTool.BIOS
{
    /// <summary>
    /// Records the BIOS settings of one device: each flag says whether its setting is to be
    /// written, each value is the setting itself.
    /// </summary>
    public class DeviceBIOSForm
    {
        public bool LongCableSupport;
        public bool LongCableSupportValue;

        public bool VLANMode;
        public byte VlanPortValue;

        public bool EdgePort;
        public byte EdgePortValue;

        public bool ShowDebugOptions;
        public byte DebugModeValue;
        public byte DebugPortsValue;

        public bool ProtectCopyCheck;
        public byte ProtectCopyCheckValue;
    }
}
