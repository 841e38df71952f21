using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using FirmwareTool;

namespace XPUploading
{
    /// <summary>
    /// TFTP Session to Up/Download files
    /// </summary>
    public class TFTPClient
    {
        #region Constructor
        /// <summary>
        /// Create new TFTP Session
        /// </summary>
        /// <param name="server">Name or ip of tftp server</param>
        public TFTPClient(string server)
            : this(server, 69)
        {
        }

        /// <summary>
        /// Create new TFTP Session
        /// </summary>
        /// <param name="server">Name or ip of tftp server</param>
        /// <param name="port">tftp port (default 69)</param>
        public TFTPClient(string server, int port)
        {
            Server = server;
            Port = port;
        }
        #endregion
        #region Public Properties

        private int tftpPort;

        /// <summary>
        /// Get TFTP Port used for communication
        /// </summary>
        public int Port
        {
            get { return tftpPort; }
            private set { tftpPort = value; }
        }

		private String tftpServer = "";
        /// <summary>
        /// Get TFTP Server ip or name
        /// </summary>
        public String Server
        {
            get { return tftpServer; }
            private set { tftpServer = value; }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Get (download) a File from a TFTP Server
        /// </summary>
        /// <param name="remoteFile">File to download</param>
        /// <param name="localFile">Filename to save server response (download)</param>
        public void Get(string remoteFile, string localFile, int blockSize)
        {
            // Octet mode is the default for these overloads.
            Get(remoteFile, localFile, Modes.Octet, blockSize);
        }

        /// <summary>
        /// Get file from tftp server
        /// </summary>
        /// <param name="remoteFile">File to download</param>
        /// <param name="localFile">Filename to save server response (download)</param>
        /// <param name="tftpMode">Transfer mode</param>
        public void Get(string remoteFile, string localFile, Modes tftpMode, int blockSize)
        {
            // Uses a 1000 ms receive timeout.
            Get(remoteFile, localFile, tftpMode, blockSize, 1000);
        }


        /// <summary>
        /// Get file from tftp server with specified timeout.
        /// Supports non standard TFTP mode MAIL
        /// For standard TFTP mode NETASCII or OCTET using the Get(string remoteFile, string localFile) method may be preferred.
        /// </summary>
        /// <param name="remoteFile">File to download</param>
        /// <param name="localFile">Filename to save server response (download)</param>
        /// <param name="tftpMode">Transfer mode</param>
        /// <param name="timeOut">Initial timeout in milliseconds for send and receive operations</param> 
        public void Get(string remoteFile, string localFile, Modes tftpMode, int blockSize, int timeOut)
        {
            int bytesSent = 0;
            int bytesRecevied = 0;

            int ackPacketNr = 1;

            // Room for the 4-byte opcode and block number plus one full data block.
            byte[] rcvBuffer = new byte[blockSize + 4];

            // A read request always carries only the blksize option, since the file size passed is
            // 0.
            byte[] sndBuffer = CreateRequestPacket(Opcodes.Read, remoteFile, tftpMode, 0, blockSize);

            BinaryWriter bwFile;
            try
            {
                bwFile = new BinaryWriter(new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.Read));
            }
            catch (Exception e)
            {

                Console.WriteLine("Error creating file.");
                Console.WriteLine(e.Message);
                throw e;
            }
            
            var ep = new IPEndPoint(IPAddress.Parse(tftpServer), Port);

            EndPoint FromEndPoint = ep;

            Socket tftpSocket = new Socket(ep.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            bytesSent = tftpSocket.SendTo(sndBuffer, sndBuffer.Length, SocketFlags.None, ep);
           
            tftpSocket.ReceiveTimeout = timeOut;

            try
            {
                bytesRecevied = tftpSocket.ReceiveFrom(rcvBuffer, ref FromEndPoint);
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                tftpSocket.Close();
                bwFile.Close();
                throw e;
            }
            // The server answers from a new port; every later packet goes to that port rather than
            // the request port.
            ep.Port = ((IPEndPoint)FromEndPoint).Port;

            while (true)
            {
                // Byte 1 is the low byte of the big-endian opcode; byte 0 is assumed 0.
                if (rcvBuffer[1] == (int)Opcodes.Error)
                {
                    bwFile.Close();
                    tftpSocket.Close();
                    int errorCode = (rcvBuffer[2] << 8 & 0xFF00) | rcvBuffer[3];
                    // The message starts after the 4-byte header; reading to the buffer end minus
                    // one and trimming NULs drops the terminator and any leftover bytes.
                    string msgStr = System.Text.Encoding.ASCII.GetString(rcvBuffer, 4, rcvBuffer.Length - 5).Trim('\0');
                    FormFirmwareTool.MyApp.strExpError = msgStr;
                    FormFirmwareTool.MyApp.iExpErrorNr = errorCode;
                    throw new TFTPException(errorCode, msgStr);
                }

                // Block number is big-endian in bytes 2 and 3. An option acknowledgement, the
                // server's answer when it takes the blksize option, counts as block 0, so it is
                // acknowledged with ACK 0 below and the transfer goes on with block 1.
                int rcvAckPkgNr = rcvBuffer[1] == (int)Opcodes.OAck ? 0 : (rcvBuffer[2] << 8 & 0xFF00) | rcvBuffer[3];

                if (rcvAckPkgNr == ackPacketNr)
                {
                    bwFile.Write(rcvBuffer, 4, bytesRecevied - 4);
                    sndBuffer = CreateAckPacket(ackPacketNr++);
                    bytesSent = tftpSocket.SendTo(sndBuffer, sndBuffer.Length, SocketFlags.None, ep);
                }
                else
                {
                    // An older block is a repeat from the server, so it is acknowledged again
                    // without writing; newer blocks are ignored.
                    if (rcvAckPkgNr < ackPacketNr)
                    {
                        sndBuffer = CreateAckPacket(rcvAckPkgNr);
                        bytesSent = tftpSocket.SendTo(sndBuffer, sndBuffer.Length, SocketFlags.None, ep);
                    }
                }
                // A packet shorter than a full block marks the end of the transfer, including a
                // repeat of the last block; an option acknowledgement is no block.
                if (bytesRecevied < blockSize + 4 && rcvBuffer[1] != (int)Opcodes.OAck)
                {
                    break;
                }

                try
                {
                    bytesRecevied = tftpSocket.ReceiveFrom(rcvBuffer, ref FromEndPoint);
                }
                catch (Exception e)
                {
                    tftpSocket.Close();
                    bwFile.Close();
                    throw e;
                }
            }

            tftpSocket.Close();
            bwFile.Close();
        }
        /// <summary>
        /// Upload a file to a TFTP Server
        /// </summary>
        /// <param name="remoteFile">Filename to use on server</param>
        /// <param name="localFile">File to upload</param>
        public void Put(string remoteFile, string localFile, int blockSize)
        {
            Put(remoteFile, localFile, Modes.Octet, blockSize);
        }

        /// <summary>
        /// Upload a file to a TFTP Server
        /// </summary>
        /// <param name="remoteFile">Filename to use on server</param>
        /// <param name="localFile">File to upload</param>
        /// <param name="tftpMode">Transfer mode</param>

        public void Put(string remoteFile, string localFile, Modes tftpMode,int blockSize)
        {
            int ackPacketNr = 0;
            byte[] sndBuffer;
            // Fixed 516 bytes receives acknowledgements and error packets; bytes past this size
            // are not read.
            byte[] rcvBuffer = new byte[516];

            BinaryReader brFilePut;
            
            try
            {
                brFilePut = new BinaryReader(new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            catch (Exception e)
            {
                throw e;
            }
           
            // Passing the file length adds the tsize option; an empty file sends only blksize.
            sndBuffer = CreateRequestPacket(Opcodes.Write, remoteFile, tftpMode, brFilePut.BaseStream.Length, blockSize);

            var ep = new IPEndPoint(IPAddress.Parse(tftpServer), Port);

            EndPoint FromEndPoint = ep;

            Socket tftpSocket = new Socket(ep.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            // Uploads wait 10 s for each reply, longer than the download default.
            tftpSocket.ReceiveTimeout = 10000;

            tftpSocket.SendTo(sndBuffer, sndBuffer.Length, SocketFlags.None, ep);

            try
            {
                tftpSocket.ReceiveFrom(rcvBuffer, ref FromEndPoint);
            }
            catch (Exception e)
            {
                tftpSocket.Close();
                brFilePut.Close();
                throw e;
            }
            ep.Port = ((IPEndPoint)FromEndPoint).Port;

            while (true)
            {
                if (rcvBuffer[1] == (int)Opcodes.Error) //ERROR
                {
                    brFilePut.Close();
                    tftpSocket.Close();
                    int errorCode = (rcvBuffer[2] << 8 & 0xFF00) | rcvBuffer[3];
                    string msgStr = System.Text.Encoding.ASCII.GetString(rcvBuffer, 4, rcvBuffer.Length - 5).Trim('\0');
                    FormFirmwareTool.MyApp.strExpError = msgStr;
                    FormFirmwareTool.MyApp.iExpErrorNr = errorCode;
                    throw new TFTPException(errorCode, msgStr);
                }
                else if (rcvBuffer[1] == (int)Opcodes.Ack || rcvBuffer[1] == (int)Opcodes.OAck) //ACK or OACK
                {
                    int rcvPackageNr = (rcvBuffer[2] << 8 | rcvBuffer[3]);

                    // The first reply, ACK 0 or OACK, always starts block 1 whatever its number;
                    // later ones advance only on a matching ACK.
                    if (ackPacketNr == 0 || rcvPackageNr == ackPacketNr)
                    {
                        ackPacketNr++;
                        // ReadBytes returns fewer bytes at end of file, giving the short final
                        // block that ends the loop.
                        sndBuffer = CreateDataPacket(ackPacketNr, brFilePut.ReadBytes(blockSize));
                    }

                    // Without a new block this resends the previous packet.
                    tftpSocket.SendTo(sndBuffer, sndBuffer.Length, SocketFlags.None, ep);
                }

                try
                {
                    //Read ack frame
                    tftpSocket.ReceiveFrom(rcvBuffer, ref FromEndPoint);
                }
                catch(Exception e)
                {
                    tftpSocket.Close();
                    brFilePut.Close();
                    throw e;
                }
                
                // Only after the short last block is sent does the loop check for its final
                // acknowledgement.
                if (sndBuffer.Length < blockSize + 4)
                {
                    if (rcvBuffer[1] == (int)Opcodes.Ack) 
                    {
                        int rcvPackageNr = (rcvBuffer[2] << 8 | rcvBuffer[3]);

                        if (ackPacketNr == rcvPackageNr)
                            break;


                        // ACK of the previous block means the last block must go out again, done
                        // by the next loop pass.
                        if (rcvPackageNr == ackPacketNr - 1) //resend the last package
                        {
                            continue;
                        }
                    }

                    tftpSocket.Close();
                    brFilePut.Close();

                    throw new TFTPException(0, "Did not receive ACK at last package !.");
                }
            }

            tftpSocket.Close();
            brFilePut.Close();
        }
        #endregion

        #region Private Methods
        private byte[] CreateRequestPacket(Opcodes opCode, string remoteFile, Modes tftpMode, long iFileSize, int blockSize)
        {
            int iPos = 0;


            string strType = tftpMode.ToString().ToLowerInvariant();

            // With a file size the request carries both blksize and tsize options; otherwise only
            // blksize.
            if (iFileSize > 0)
            {
                const string workStr1 = "blksize";
                const string workStr2 = "tsize";
                string blockSizeStr = blockSize.ToString();
                string fSize = iFileSize.ToString();

                // 4 covers the 2 opcode bytes and the NULs after the file name and mode; each +1
                // is another option NUL.
                var tmpByteArray =
                    new byte[
                        strType.Length + remoteFile.Length + 4 + workStr1.Length + 1 + workStr2.Length + 1 +
                        blockSizeStr.Length + 1 + fSize.Length + 1];

                tmpByteArray[iPos++] = 0;
                tmpByteArray[iPos++] = (byte)opCode;

                // ASCII encoding gives one byte per character, which the size sum above relies on.
                iPos += Encoding.ASCII.GetBytes(remoteFile, 0, remoteFile.Length, tmpByteArray, iPos);

                tmpByteArray[iPos++] = 0;

                iPos += Encoding.ASCII.GetBytes(strType, 0, strType.Length, tmpByteArray, iPos);

                tmpByteArray[iPos++] = 0;
          
		        iPos += Encoding.ASCII.GetBytes(workStr1, 0, workStr1.Length, tmpByteArray, iPos);
		
		        tmpByteArray[iPos++] = 0;
		
                iPos += Encoding.ASCII.GetBytes(blockSizeStr, 0, blockSizeStr.Length, tmpByteArray, iPos);

                tmpByteArray[iPos++] = 0;
          
		        iPos += Encoding.ASCII.GetBytes(workStr2, 0, workStr2.Length, tmpByteArray, iPos);
		
		        tmpByteArray[iPos++] = 0;
				
                iPos += Encoding.ASCII.GetBytes(fSize, 0, fSize.Length, tmpByteArray, iPos);

                tmpByteArray[iPos] = 0;

                return tmpByteArray;
            }

            const string workStrX1 = "blksize";
            string iblockSize = blockSize.ToString();

            var tmpByteArrayX =
                    new byte[
                        strType.Length + remoteFile.Length + 4 + workStrX1.Length + 1 +
                        iblockSize.Length + 1];

            tmpByteArrayX[iPos++] = 0;
            tmpByteArrayX[iPos++] = (byte)opCode;

            iPos += Encoding.ASCII.GetBytes(remoteFile, 0, remoteFile.Length, tmpByteArrayX, iPos);

            tmpByteArrayX[iPos++] = 0;

            iPos += Encoding.ASCII.GetBytes(strType, 0, strType.Length, tmpByteArrayX, iPos);

            tmpByteArrayX[iPos++] = 0;

            iPos += Encoding.ASCII.GetBytes(workStrX1, 0, workStrX1.Length, tmpByteArrayX, iPos);

            tmpByteArrayX[iPos++] = 0;

            iPos += Encoding.ASCII.GetBytes(iblockSize, 0, iblockSize.Length, tmpByteArrayX, iPos);

            tmpByteArrayX[iPos] = 0;

            return tmpByteArrayX;
        }
        


        private byte[] CreateDataPacket(int blockNr, byte[] data)
        {
            // 4 header bytes then the data; an empty data array gives a 4-byte final packet.
            byte[] tmpByteArray = new byte[4 + data.Length];
            tmpByteArray[0] = 0;
            tmpByteArray[1] = (int)Opcodes.Data;
            // Only the low 16 bits of the block number are sent.
            tmpByteArray[2] = (byte)((blockNr >> 8) & 0xFF);
            tmpByteArray[3] = (byte)((blockNr) & 0xFF);
            Array.Copy(data, 0, tmpByteArray, 4, data.Length);
            return tmpByteArray;
        }

        private byte[] CreateAckPacket(int blockNr)
        {
            byte[] tmpByteArray = new byte[4];
            tmpByteArray[0] = 0;
            tmpByteArray[1] = (int)Opcodes.Ack;
            tmpByteArray[2] = (byte)((blockNr >> 8) & 0xFF);
            tmpByteArray[3] = (byte)((blockNr) & 0xFF);
            return tmpByteArray;
        }
        #endregion


        public enum Opcodes
        {
            Unknown = 0,
            Read = 1,
            Write = 2,
            Data = 3,
            Ack = 4,
            Error = 5,
            OAck = 6
        };

        public enum Modes
        {
            Unknown = 0,
            NetAscii = 1,
            Octet = 2,
            Mail = 3
        };
        #region Exceptions

        /// <summary>
        /// TFTP Exception
        /// </summary>
        public class TFTPException : Exception
        {

            public string ErrorMessage = "";
            public int ErrorCode = -1;

            /// <summary>
            /// Initializes a new instance of the TFTPException class.
            /// </summary>
            /// <param name="errCode">The (TFTP) ErrorCode enclosed with this exception</param>
            /// <param name="errMsg">The (TFTP) ErrorMessage enclosed with this exception</param>
            public TFTPException(int errCode, string errMsg)
            {
                ErrorCode = errCode;
                ErrorMessage = errMsg;
            }

            /// <summary>
            /// Creates and returns a String representation of the current exception.
            /// </summary>
            public override string ToString()
            {
                return String.Format("TFTPException: ErrorCode: {0} Message: {1}", this.ErrorCode, this.ErrorMessage);
            }

        }
        #endregion
    }
}
