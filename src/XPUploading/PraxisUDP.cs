/*
 * Builds and sends one reset request to a device over UDP, wrapped in a Modbus-style application
 * header. fResetXProcessor fills the shared fields mhMHeader, pmhMsgHeader and pmMsg.
 * fnTransmitData then computes the header length, has ufpPayLoad byte-swap the header and copy the
 * message into its body, and sends the bytes built by fnConvertPayloadToByteArray. That conversion
 * ends by replacing all four frame fields with fresh objects, so each request starts from default
 * lengths and unswapped values.
 */
using System;
using System.Net.Sockets;

namespace XPUploading
{
    class PraxisUDP
    {
        public MBAP_HEADER mhMHeader = new MBAP_HEADER();
        public UDP_FRAME_PAYLOAD ufpPayLoad = new UDP_FRAME_PAYLOAD();
        public PRAXIS_MSG_HEADER pmhMsgHeader = new PRAXIS_MSG_HEADER();
        public PRAXIS_MSG pmMsg = new PRAXIS_MSG();
        private String sIPAddress;
        /// <summary>
        /// Destination UDP port; 502 is the registered Modbus port.
        /// </summary>
        private int iPortNumber = 502;
        public void fnSetIPAddress(String sIPAddress)
        {
            this.sIPAddress = sIPAddress;
        }
        internal string fnReturnIPAddress()
        {
            return sIPAddress;
        }

        #region IO METHODS

        /// <summary>
        /// Only an i_iValue of 1 or 2 adds data: the message length grows from its default 2 to 2 +
        /// 4 + 2 = 8, and Data[2] gets the reset kind. Any other value sends the request with
        /// length 2 and all data bytes left zero. The result is 1 in every case, since transmission
        /// errors are only written to the console.
        /// </summary>
        public Int32 fResetXProcessor(string strIPAddress, Int32 i_iValue)
        {
            sIPAddress = strIPAddress;
            /* Configure a Message Header */

            pmhMsgHeader.MsgID = 195;     // Reset X-Processor request
            // Replaces the message's own default header, so the length read below starts from
            // PRAXIS_MSG_HEADER's default of 2.
            pmMsg.Header = pmhMsgHeader;
            mhMHeader.SetMBAPHdrForProtocol(pmMsg.fnReturnPROT_PRAXIS_IOES());
            mhMHeader.UnitID = 0x00;
            ufpPayLoad.Header = mhMHeader;
            if ((i_iValue > 0) && (i_iValue <= 0x02))
            {
                UInt16 uLenght;
                uLenght = (UInt16)(pmMsg.Header.fnReturnLength() + 0x04 + 0x02);
                pmMsg.Header.fnSetLength(uLenght);
                if (i_iValue == 0x01)
                {
                    pmMsg.Data[2] = 0x02;     // Idle Reset
                }
                else
                {
                    pmMsg.Data[2] = 0x01;     // Full Reset
                }
            }
            ufpPayLoad.Message = pmMsg;
            
            fnTransmitData();


            return (1);

        }





        #endregion
        #region Internal Methods

        private void fnTransmitData()
        {
            String sIPAddress = fnReturnIPAddress();
            // Building UdpClient with a host and port already sets the default remote host; the
            // Connect call repeats that, and a failure there is only reported to the console.
            UdpClient sock1 = new UdpClient(sIPAddress, iPortNumber);
            try
            {
                sock1.Connect(sIPAddress, iPortNumber);
            }
            catch
            {
                Console.WriteLine("Socket couldn't be established");
            }

            UInt16 uLenght;
            // The MBAP length counts the unit ID (the header's default 1) plus the body. For a
            // reset request that is 1 + 8 + 2 = 11: 2 length bytes, 2 ID bytes and 6 data bytes
            // follow the unit ID.
            uLenght = (UInt16)(mhMHeader.ReturnMBAPHdrLength() + pmMsg.Header.fnReturnLength() + 0x02);
            mhMHeader.SetMBAPHdrLength(uLenght);
            ufpPayLoad.Header = mhMHeader;
            // Must run after SetMBAPHdrLength and only once per frame: it swaps the bytes of the
            // transaction ID, protocol and length in place, and fnConvertPayloadToByteArray relies
            // on that swap to write them high byte first.
            ufpPayLoad.SetMBAPToUDPFrame();
            ufpPayLoad.SetPraxisMsgToUDPFrame(ref pmMsg);

            Byte[] psMBAPPayLoad = fnConvertPayloadToByteArray();


            try
            {
                sock1.Send(psMBAPPayLoad, psMBAPPayLoad.Length);
                sock1.Close();
            }
            catch
            {
                Console.WriteLine("Send to Socket Error");
            }
        }

        private Byte[] fnConvertPayloadToByteArray()
        {
            MBAP_HEADER mhTestMHeader = new MBAP_HEADER();
            // Takes an unswapped copy of the header so the packet size comes from the real length;
            // the stored header stays swapped.
            ufpPayLoad.GetMBAPFromUDPFrame(ref mhTestMHeader);

            // The 6 bytes before the unit ID plus the length, which covers the unit ID and body: 6
            // + 11 = 17 bytes for a reset request.
            int length = 6 + mhTestMHeader.ReturnMBAPHdrLength();

            byte[] TempPacketArray = new byte[length];

            byte bByteData;

            /* Write TransactionID */

            bByteData = (byte)(ufpPayLoad.Header.TransactionID & (UInt16)(0xff));

            // The stored values are byte-swapped, so writing the low byte first puts the original
            // high byte first: a transaction ID of 0x0102 is stored as 0x0201 and goes out as 01
            // 02.
            TempPacketArray[0] = bByteData;

            bByteData = (byte)(ufpPayLoad.Header.TransactionID >> 8);

            TempPacketArray[1] = bByteData;


            /* Write Protocol ID */

            bByteData = (byte)(ufpPayLoad.Header.Protocol & (UInt16)(0xff));

            TempPacketArray[2] = bByteData;

            bByteData = (byte)(ufpPayLoad.Header.Protocol >> 8);

            TempPacketArray[3] = bByteData;


            /* Write Length */

            bByteData = (byte)(ufpPayLoad.Header.ReturnMBAPHdrLength() & (UInt16)(0xff));

            TempPacketArray[4] = bByteData;

            bByteData = (byte)(ufpPayLoad.Header.ReturnMBAPHdrLength() >> 8);

            TempPacketArray[5] = bByteData;

            /* Write Unit Identifier */

            bByteData = (byte)(ufpPayLoad.Header.UnitID & (UInt16)(0xff));
            TempPacketArray[6] = bByteData;

            // From index 7 come the body bytes: message length and ID, both little-endian, then
            // the data, so Data[2] of a reset request lands at packet index 13.
            for (int i = 7; i < length; i++)
            {
                TempPacketArray[i] = ufpPayLoad.Body[i - 7];
            }

            // Without this, a second request would start from the previous lengths and already
            // swapped header values.
            fnClearFrameLoads();

            return (TempPacketArray);
        }
        private void fnClearFrameLoads()
        {
            ufpPayLoad = new UDP_FRAME_PAYLOAD();
            mhMHeader = new MBAP_HEADER();
            pmhMsgHeader = new PRAXIS_MSG_HEADER();
            pmMsg = new PRAXIS_MSG();
        }

        #endregion
    }
}
