using System;
namespace XPUploading
{
    /// <summary>
    /// PRAXIS Message header class
    /// </summary>
    public class PRAXIS_MSG_HEADER
    {
        #region User Variables
        /// <summary>
        /// Read back low byte first by SetPraxisMsgToUDPFrame.
        /// </summary>
        public UInt16 MsgID;                        /* Message ID for PRAXIS request carried over Modbus.*/

        /* Message ID Allocation :
            *	0	--->	28	:	PRAXIS to External IO Socket
            *	28	--->	32	:	Generic IO
            *	32	--->	49	:	PRAXIS Ethernet Bootloader
            *	49	--->	0xFFFF(65535)	:	UDP to ETH over Modbus and spill over to Generic IO
            */
        private UInt16 Length = 2;
        #endregion
        #region User-defined Events
        /*Length Field of the message including header */

        /*********************************************************************************/
        /* UINT16 fnReturnLength (void)                                                  */
        /* To return the Praxis Ethenet Messae Length                                    */
        /* This function does not take any input parameters.                             */
        /* This function returns Praxis UDP Msg length                                   */
        /*********************************************************************************/
        public UInt16 fnReturnLength()
        {
            return Length;
        }
        /*********************************************************************************/
        /* BYTE fnSetLength (UINT16 )                                                    */
        /* To set the Praxis Ethenet Messae Length                                       */
        /* This function takes  iLength as input parameter                               */
        /* This function does not return any value                                       */
        /*********************************************************************************/
        public void fnSetLength(UInt16 iLength)
        {
            Length = iLength;
        }

        #endregion
    }
    /// <summary>
    /// PRAXIS Generic Message.
    /// </summary>
    /// 
    public class PRAXIS_MSG
    {
        #region User Variables
        public const UInt16 MAX_PRX_PAYLOAD = 1471; //Maximum payload of a PRAXIS Packet;
        public byte[] Data
        {
            get { return _data; }
        }
        public PRAXIS_MSG_HEADER Header = new PRAXIS_MSG_HEADER();
        /*Header of the UDP PRAXIS Message */
        UInt16 MBAP_PROT_PRAXIS_IOES = 0xFFFF;           /* UDP Protocol primarily used for Generic IO */

        /// <summary>
        /// Sized as the packet payload less the 4 bytes of message length and ID that precede the
        /// data in the body.
        /// </summary>
        private byte[] _data = new byte[MAX_PRX_PAYLOAD - 4];
        #endregion
        #region User-defined Events

        /*********************************************************************************/
        /* UINT16 fnReturnPROT_PRAXIS_IOES ( )                                            */
        /* To fetch the Modbus Protocol primarily used for Generic IO requests           */
        /* This function returns the UDP Protocol primarily used for Generic IO requests */
        /* This function does not take any input parameters.                             */
        /*********************************************************************************/

        public UInt16 fnReturnPROT_PRAXIS_IOES()
        {
            return MBAP_PROT_PRAXIS_IOES;
        }

        /*********************************************************************************/
        /* Void fnSetPROT_PRAXIS_IOES ( UINT16 iProtocol )                               */
        /* To set the Modbus Protocol primarily used for Generic IO requests             */
        /* This function returns nothing.                                                */
        /* This function takes the protocol as the input parameter.                      */
        /*********************************************************************************/

        public void fnSetPROT_PRAXIS_IOES(UInt16 iProtocol)
        {
            MBAP_PROT_PRAXIS_IOES = iProtocol;
        }
        #endregion
    }
}
