using System;
using System.Linq;

namespace XPUploading
{
    /// <summary>
    /// MBAP_HEADER for adding to User Datagram protocol (PRAXIS UDP Bootloader side )
    /// </summary>
    public class MBAP_HEADER
    {
        #region User Variables
        /// <summary>
        /// Counts the bytes after the length field, so it starts at 1 for the unit identifier
        /// alone; fnPackUDPFrame and fnTransmitData add the message length onto it.
        /// </summary>
        private UInt16 Length = 1;  //Length Field

        public UInt16 TransactionID;
        public UInt16 Protocol;
        public byte UnitID;
        #endregion
        #region User-defined Events	

        /**********************************************************************;
            **
            ** BOOL CheckMBAPHdrForProtocol( WORD i_wPrtotocol )
            ** Checks MBAP Header For Protocol and returns TRUE or FALSE
            ** 
            ;***********************************************************************/
        public bool CheckMBAPHdrForProtocol(UInt16 i_wPrtotocol)
        {
            return ((this.Protocol == i_wPrtotocol) ? (true) : (false));
        }
        /**********************************************************************;
            **
            ** void SetMBAPHdrForProtocol( WORD i_wPrtotocol)
            **
            ** Sets MBAP Header For Protocol PT_PRAXIS_IOES
            ** 
            ;***********************************************************************/
        public void SetMBAPHdrForProtocol(UInt16 i_wPrtotocol)
        {
            Protocol = i_wPrtotocol;
        }

        /**********************************************************************;
            ** 
            ** void SetMBAPHdrLength ( UINT i_wSize )
            ** 
            ** Sets length of MBAP Header 
            **
            ;***********************************************************************/
        public void SetMBAPHdrLength(UInt16 i_wSize)
        {
            Length = i_wSize;
        }
        /**********************************************************************;
            **
            ** UINT ReturnMBAPHdrLength ()
            **
            ** Returns UINT length of MBAP Header. 
            ;***********************************************************************/

        public UInt16 ReturnMBAPHdrLength()
        {
            return Length;
        }
        /*********************************************************************************/
        /* UINT fnGetMBAPHdrSize()                                                       */
        /* To return the MBAP Header size                                                */
        /* This function does not take any input parameters.                             */
        /* This function returns MBAP Header size                                        */
        /*********************************************************************************/
        public UInt16 fnGetMBAPHdrSize()
        {
            // The header is always 7 bytes on the wire: transaction, protocol and length words
            // plus one unit byte.
            return 7;
        }


        #endregion
    }

    /// <summary>
    /// User Datagram (PRAXIS UDP Bootloader side )
    /// </summary> 
    public class UDP_FRAME_PAYLOAD
    {
        #region User Variables
        private static UInt16 MAX_PRX_PAYLOAD = PRAXIS_MSG.MAX_PRX_PAYLOAD;	/* Maximum payload of a PRAXIS Packet */

        public MBAP_HEADER Header;
        public PRAXIS_MSG Message;

        /// <summary>
        /// Holds the message length word, message ID word and data; SetPraxisMsgToUDPFrame fills it
        /// from index 0.
        /// </summary>
        public byte[] Body = new byte[MAX_PRX_PAYLOAD];
        #endregion
        #region User-defined Events		
        /*********************************************************************************/
        /* BYTE GetMBAPFromUDPFrame ( MBAP * o_pHeader )                                  */
        /*                                                                               */
        /* To Get MBAP Header from the UDP Frame                                         */
        /* This function takes     *o_pHeader as input parameter                         */
        /* This function returns a BYTE value of 1( true ) or 0 ( not true )             */
        /*********************************************************************************/

        public byte GetMBAPFromUDPFrame(ref MBAP_HEADER o_pHeader)
        {
            // Copies the reference only, so the swapped values read below are those of the shared
            // header.
            MBAP_HEADER hHeader = Header;


            if ((o_pHeader == null) || (Header == null))
            {
                return (0);
            }
            // Each word is byte-swapped back, undoing SetMBAPToUDPFrame; calling it on a header
            // not yet swapped gives swapped values instead.
            o_pHeader.TransactionID = MBTOHs(hHeader.TransactionID);

            o_pHeader.Protocol = MBTOHs(hHeader.Protocol);

            o_pHeader.SetMBAPHdrLength((MBTOHs(hHeader.ReturnMBAPHdrLength())));

            // UnitID is a single byte and has no byte order, so it is copied unswapped.
            o_pHeader.UnitID = hHeader.UnitID;

            return (1);

        }
        /*********************************************************************************/
        /* int fnPackUDPFrame( )                                                         */
        /*                                                                               */
        /* To Pack UDP Frame for sending                                                 */
        /* This function returns 1(no error) if sucessful, 0 (not true ) if not          */
        /* PRAXIS_MSG contains MSG Header and Data as stored in buffer received          */ 
        /* Ethernet Header associated with Modbus Header                                 */ 
        /* Modbus Header contains MBAP Header and Function Codes                         */
        /*                                                                               */
        /* MBAP_HEADER in UDP Frame will contain the TransactionID, UINT16 length        */
        /* and the Protocol number                                                       */
        /* PRAXIS_MSG in UDP Frame will contain the MSG Header and 8-bit data            */
        /* UDPFrame is updated with this information in the order as shown below         */
        /*                                                                               */
        /*             TransactionID                                                     */
        /*             Length                                                            */
        /*             UnitID                                                            */
        /*             Function Code                                                     */
        /*             Message Length       >                                            */
        /*             Message ID           > Data (Can be upto MBAP_FRAME_MAX_LENGTH )  */
        /*             Data                 >                                            */
        /*                                                                               */
        /*********************************************************************************/

        public int fnPackUDPFrame()
        {
            UInt16 uMBAPLength = 0;
            if (Header == null || Message == null)
            {
                return (0); //failure
            }
            // Adds the message length to the current header length, so calling this twice on the
            // same header counts the message twice.
            uMBAPLength = (UInt16)(Header.ReturnMBAPHdrLength() + Message.Header.fnReturnLength());
            Header.SetMBAPHdrLength(uMBAPLength); //length of the Payload

            // Swaps the header words in place; after this the header fields hold wire order, not
            // host values.
            SetMBAPToUDPFrame();

            SetPraxisMsgToUDPFrame(ref Message);


            return (1);
        }

        /*********************************************************************************/
        /* BYTE SetMBAPToUDPFrame ( )                                                    */
        /*                                                                               */
        /* To Set MBAP Header to UDP Frame Header                                        */
        /* This function returns a BYTE value of 1 ( true )                              */
        /*********************************************************************************/
        public byte SetMBAPToUDPFrame()
        {
            // Works on the shared Header object, so every caller that holds it sees the swapped
            // words.
            MBAP_HEADER MBAPHeader = Header;


            MBAPHeader.TransactionID = HTOMBs(MBAPHeader.TransactionID);

            MBAPHeader.Protocol = HTOMBs(MBAPHeader.Protocol);

            // Example: a length of 0x0009 becomes 0x0900 after the swap.
            MBAPHeader.SetMBAPHdrLength(HTOMBs(MBAPHeader.ReturnMBAPHdrLength()));

            return (1);
        }

        /*********************************************************************************/
        /* BYTE SetPraxisMsgToUDPFrame ( PRAXIS_MSG * )                                  */
        /*                                                                               */
        /* To Set PRAXIS MSG Header to UDP Frame                                         */
        /* This function takes     PRAXIS_MSG *pmPXMsg as input parameter                */
        /* This function returns a BYTE value of 1 ( true )                              */
        /*********************************************************************************/

        public byte SetPraxisMsgToUDPFrame(ref PRAXIS_MSG pmPXMsg)
        {
            UInt16 i = 0;
            byte bData;

            /* Write for the Message Length */
            bData = ((byte)((pmPXMsg.Header.fnReturnLength()) & 0xFF));

            Body[0] = bData;

            bData = ((byte)((pmPXMsg.Header.fnReturnLength()) >> 8));
            Body[1] = bData;

            /* Write for the Message ID */
            bData = ((byte)((pmPXMsg.Header.MsgID) & 0xFF));

            Body[2] = bData;

            bData = ((byte)((pmPXMsg.Header.MsgID) >> 8));
            Body[3] = bData;

            /* Write for the data */
            for (i = 0; i < ((pmPXMsg.Header.fnReturnLength()) + 2); i++)
            {
                Body[i + 4] = pmPXMsg.Data[i];
            }
            return (1);
        }

        /*********************************************************************************/
        /* WORD HtoMBs ( WORD )                                                          */
        /*                                                                               */
        /* To convert Word on Host Order to Word in Network Order                        */
        /* This function takes     WORD i_wValue as input parameter                      */
        /* This function returns a WORD value convertedbased on the Enidness             */
        /*********************************************************************************/

        private UInt16 HTOMBs(UInt16 i_wValue)
        {
            // Swaps the two bytes unconditionally, whatever the host order; example: 0x1234
            // becomes 0x3412. Applying it twice restores the value.
            return ((UInt16)((i_wValue >> 8) | (i_wValue << 8)));
        }
        /*********************************************************************************/
        /* WORD MBTOHs ( WORD )                                                          */
        /*                                                                               */
        /* To convert Word on Network Order to Word in Host Order                        */
        /* This function takes     WORD i_wValue as input parameter                      */
        /* This function returns a WORD value convertedbased on the Enidness             */
        /*********************************************************************************/
        private UInt16 MBTOHs(UInt16 i_wValue)
        {
            // Same swap as HTOMBs; the two names only mark the direction of use.
            return ((UInt16)((i_wValue >> 8) | (i_wValue << 8)));
        }
        #endregion
    }
}
