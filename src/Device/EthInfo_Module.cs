namespace FirmwareTool.Device
{
    /// <summary>
    /// Type, state and versions of one IO module, as reported in a device's TYPE reply.
    /// </summary>
    public struct EthInfo_Module
    {
        public byte nHwType;
        public byte nSwType;
        public byte nBootloaderMode;
        public byte nPresent;
        public byte nRevision;
        public ushort wCPU;
        public uint dwBootloaderVersionNumber;
        public uint dwFirmareVersionNumber;
    }
}
