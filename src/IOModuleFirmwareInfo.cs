namespace FirmwareTool
{
    /// <summary>
    /// The loader and application file names of one IO module of a set-up.
    /// </summary>
    public struct IOModuleFirmwareInfo
    {
        public string LoaderFile;
        public string ApplicationFile;
    }
}
