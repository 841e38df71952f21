/*
 * Represents one message as a 2-byte length, a 2-byte type and a data block, and converts between
 * that form and bytes. Both constructors and the Data setter keep MessageLength tied to the data:
 * setting Data stores 4 plus the data length, replacing any length read from the input.
 */
using System;

namespace ZalleLor_Global_DotNet
{
    public class PraxisMessage
    {
        #region Protected Field Members
        protected ushort _messageLength = 6;
        
        protected PAT_MSG_TYPE _msgType;


        protected PraxisMessage_Data _data;
        #endregion


        #region Public Properties

        public UInt16 MessageLength
        {
            get { return _messageLength; }
            protected set
            {
                _messageLength = value; 
            }
        }


        public PAT_MSG_TYPE MessageType
        {
            get { return _msgType; }
            protected set 
            { 
                _msgType = value;
            }
        }


        /// <summary>
        /// Builds a new header object on each read, so changes to the returned header leave this
        /// message unchanged.
        /// </summary>
        public PraxisMessage_Header Header
        {
            get
            { 
                return new PraxisMessage_Header
                { 
                    MessageLength = this.MessageLength, 
                    MsgType = this.MessageType 
                };
            }
        }


        public PraxisMessage_Data Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // For example, 3 data bytes give a MessageLength of 7.
                MessageLength =(ushort) (4 + _data.ByteLength); 
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Reads length and type little-endian from bytes 0 to 3: 08 00 05 00 AA BB CC DD gives
        /// type 5 and 4 data bytes, and the length from bytes 0 and 1 is then replaced by Data's 4
        /// + 4 = 8. Input shorter than 4 bytes leaves the length at 6, the type at its default and
        /// no data object.
        /// </summary>
        public PraxisMessage(byte[] dataArray)
        {
            if(dataArray.Length < 4)
            { 
                return; 
            }
            UInt16 tmpMsgLength = (UInt16)(((UInt16)dataArray[1] << 8) | ((UInt16)dataArray[0]));
            PAT_MSG_TYPE tmpMsgType = (PAT_MSG_TYPE)(((UInt16)dataArray[3] << 8) | (UInt16)dataArray[2]);
            byte[] tmpMsgData = new byte[dataArray.Length - 4];

            for (int j = 0; j < tmpMsgData.Length; j++)
            {
                tmpMsgData[j] = dataArray[4 + j];
            }

            MessageLength = tmpMsgLength;
            MessageType = tmpMsgType;
            Data = new PraxisMessage_Data(tmpMsgData);

        }

        /// <summary>
        /// With empty data the length becomes 4, replacing the field's initial 6.
        /// </summary>
        public PraxisMessage(PAT_MSG_TYPE msgType)
        {
            MessageType = msgType;
            Data = new PraxisMessage_Data();
        }
        #endregion


        #region Methods And Functions

        public byte[] ToArray()
        {
            byte[] data;

            byte[] tmpData = _data.Data;

            if (tmpData == null)
            {
                data = new byte[4];
            }
            else
            {
                data = new byte[tmpData.Length + 4];
            }

            // BitConverter uses the machine's byte order, which matches the little-endian reading
            // in the constructor on little-endian hosts.
            byte[] tmpMsgLengthData = BitConverter.GetBytes(_messageLength);
            byte[] tmpMsgTypeData = BitConverter.GetBytes((UInt16)_msgType);

            tmpMsgLengthData.CopyTo(data, 0);
            tmpMsgTypeData.CopyTo(data, 2);
            tmpData.CopyTo(data, 4);

            return data;
        }

        #endregion
    }
}
