namespace FirmwareTool.Device
{
    /// <summary>
    /// Status images of a device node in the tree's image list.
    /// </summary>
    public enum ImgIndex
    {
        OFFLINE = 0,
        ONLINE = 1,
        OFFLINE_WARN = 2,
        ONLINE_WARN = 3
    }

    /// <summary>
    /// Results of GlobalApp.DoPingFunction.
    /// </summary>
    public enum ERROR_CODE
    {
        NO_ERROR = 1
    }
}
