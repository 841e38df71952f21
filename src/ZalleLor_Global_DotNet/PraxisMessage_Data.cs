/*
 * Wraps a message's data bytes and keeps ByteLength equal to their count. The Data setter updates
 * both, and the parameterless constructor gives an empty array with ByteLength 0.
 */
using System;

namespace ZalleLor_Global_DotNet
{
    public class PraxisMessage_Data
    {
        #region Protected Field Members

        protected ushort _byteLength;

        /// <summary>
        /// The Data component of the generic PraxisMessage structure.
        /// </summary>
        private byte[] _data;
        #endregion


        #region Public Properties

        public UInt16 ByteLength
        {
            get { return _byteLength; }
            protected set 
            { 
                _byteLength = value; 
            }
        }
        
        public byte[] Data
        {
            get
            {
                return _data; 
            }
            protected set
            {
                _data = value;
                // Setting both here means the bytes never change without the length; PraxisMessage
                // reads ByteLength to work out its MessageLength.
                ByteLength = (UInt16)_data.Length; 
            }
        }
        #endregion


        #region Constructors
        public PraxisMessage_Data(byte[] dataArray)
        {
            Data = dataArray;
        }

        public PraxisMessage_Data()
        {
            Data = new byte[0]; 
        }
        #endregion
    }
}
