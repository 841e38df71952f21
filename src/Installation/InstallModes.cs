namespace FirmwareTool.Installation
{
    /// <summary>
    /// How an installation run treats the files a device already took: Full sends them all again.
    /// </summary>
    public enum InstallModes
    {
        New_Attempt,
        Retry,
        codebaking,
        Full
    }
}
