namespace ZalleLor_Global_DotNet
{
    /// <summary>
    /// Message types carried in a PraxisMessage, sent low byte first. A device answers each
    /// request with a message of the same type.
    /// </summary>
    public enum PAT_MSG_TYPE : ushort
    {
        MG_ES_MT_TYPE = 0xC0,
        MG_ES_MT_TYPE_AND_CRC = 0xC1,
        MG_ES_MT_APP_CRC = 0xC4,
        MG_ES_MT_FILE_CRC = 0xC5,
        MG_ES_MT_BSP_DETECTED_TYPE = 0xC6,
        MG_ES_MT_LIFECHECK = 0xCE
    }
}
