namespace ZalleLor_Global_DotNet
{
    /// <summary>
    /// Protocol identifiers of the MBAP header.
    /// </summary>
    public enum MBAP_Protocols : ushort
    {
        PAT_IOES = 0xFFFF
    }
}
