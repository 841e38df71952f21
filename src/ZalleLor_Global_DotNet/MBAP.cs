/*
 * Holds the four fields of a seven-byte Modbus application header and packs them into bytes, each
 * 16-bit field high byte first.
 */
namespace ZalleLor_Global_DotNet
{
    public class MBAP
    {
        #region Constants

        public const int Length = 7;

        #endregion


        #region Private Members

        private ushort _transactionID;
        private MBAP_Protocols _protocolID;
        /// <summary>
        /// Starts at 1 because the length counts the unit ID byte plus any bytes that follow the
        /// header.
        /// </summary>
        private ushort _messageLength = 1;
        private byte _unitID;

        #endregion


        #region Public Properties

        public ushort TransactionID
        {
            get { return _transactionID; }
            set
            {
                _transactionID = value;
            }
        }

        public MBAP_Protocols ProtocolID
        {
            get { return _protocolID; }
            set
            {
                _protocolID = value;
            }
        }


        public ushort MessageLength
        {
            get { return _messageLength; }
            set
            {
                _messageLength = value;
            }
        }


        public byte UnitID
        {
            get { return _unitID; }
            set
            {
                _unitID = value;
            }
        }

        #endregion


        #region Methods And Functions

        public byte[] ToArray()
        {
            // Example: transaction ID 0x1234, protocol 0, length 6 and unit 1 give 12 34 00 00 00
            // 06 01.
            byte[] dataArray = new byte[Length] 
            {
                (byte)(TransactionID >> 8),
                (byte)(TransactionID & 0xFF),
                (byte)(((ushort)ProtocolID) >> 8),
                (byte)((ushort)ProtocolID),
                (byte)(MessageLength >> 8),
                (byte)(MessageLength),
                UnitID
            };

            return dataArray;
        }

        #endregion
    }
}
