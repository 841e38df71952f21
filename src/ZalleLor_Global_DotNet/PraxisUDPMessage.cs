/*
 * Parses and builds a Modbus-TCP-style datagram made of an MBAP header followed by a collection of
 * messages. The constructor ties Length and the header's length field to the collection through
 * its ByteLengthChanged event, and ToArray writes the header bytes, then the message bytes.
 */
using System;
using System.Collections.Generic;
namespace ZalleLor_Global_DotNet
{
    public class PraxisUDPMessage
    {
        public const int MaxLength = 1437;
        public MBAP Header { get { return _header; } }
        public PraxisMessageCollection Messages { get { return _messages; } }
        public int Length { get { return _length; } private set { _length = value; } }
        private int _length = MBAP.Length;
        private MBAP _header = new MBAP();
        private PraxisMessageCollection _messages = new PraxisMessageCollection();
        public PraxisUDPMessage()
        {
            _messages.ByteLengthChanged += new EventHandler(Messages_LengthChanged);
        }
        /// <summary>
        /// Chains to this() so the length handler is attached before Populate fills the collection.
        /// </summary>
        public PraxisUDPMessage(byte[] dataArray) : this()
        {
            Populate(dataArray);
        }
        public void Populate(byte[] dataArray)
        {
            // Check that buffer is big enough
            if(dataArray == null || dataArray.Length < MBAP.Length)
                return;
            // Populate the Header
            Header.TransactionID = (ushort)((dataArray[0] << 8) | (dataArray[1]));
            // Header fields are read big-endian, as for the transaction ID above: bytes 0x12, 0x34
            // become 0x1234.
            Header.ProtocolID = (MBAP_Protocols)((dataArray[2] << 8) | (dataArray[3]));
            Header.MessageLength = (ushort)((dataArray[4] << 8) | (dataArray[5]));
            Header.UnitID = dataArray[6];
            // Populate the message list
            byte[] remainingPayload = new byte[dataArray.Length - MBAP.Length]; // Extract remainder of the data buffer
            for(int i = 0; i < remainingPayload.Length; i++)
            {
                remainingPayload[i] = dataArray[i + MBAP.Length];
            }
            // The bytes after the header are copied out and left to the collection to split into
            // messages.
            _messages.Populate(remainingPayload);
        }
        private void Messages_LengthChanged(object sender, EventArgs e)
        {
            Length = _messages.ByteLength + MBAP.Length;
            // The length field counts the unit-ID byte plus the payload, so a 10-byte payload
            // gives 11, while Length counts the whole frame including the header.
            Header.MessageLength = (ushort)(_messages.ByteLength + 1);
        }
        public byte[] ToArray()
        {
            byte[] buffer = new byte[MBAP.Length + Messages.ByteLength];
            Header.ToArray().CopyTo(buffer, 0); // Copy the Header
            Messages.ToArray().CopyTo(buffer, MBAP.Length); // Copy the messages
            return buffer;
        }
    }
}
