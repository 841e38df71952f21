namespace ZalleLor_Global_DotNet
{
    /// <summary>
    /// The length and type that precede the data of a PraxisMessage.
    /// </summary>
    public class PraxisMessage_Header
    {
        public ushort MessageLength;
        public PAT_MSG_TYPE MsgType;
    }
}
