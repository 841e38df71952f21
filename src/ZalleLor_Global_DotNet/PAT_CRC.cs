using System;
using System.IO;

namespace ZalleLor_Global_DotNet
{
    class PAT_CRC
    {
        #region Constants

        /// <summary>
        /// Same value as the Crc16 polynomial; not used.
        /// </summary>
        private const ushort _seed = 0xA001;
        private const ushort _defaultStartValue = 0xFFFF;

        #endregion

        #region Static Methods


        /// <summary>
        /// Calculates the CRC-16 of a given byte array.
        /// </summary>
        /// <param name="data">Array of bytes to compute the CRC-16 on.</param>
        /// <param name="startingIndex">Index in the data array to start the calculation from.</param>
        /// <param name="lengthToCalc">Number of bytes, from the startingIndex, to compute the CRC-16 on. startingIndex + lengthToCalc must not be greater than the length of the byte array.</param>
        /// <returns>A 16-bit unsigned integer (CRC-16 value).</returns>
        public static UInt16 CalcCRCI(byte[] data, ulong startingIndex, ulong lengthToCalc)
        {
            return CalcCRCI(data, startingIndex, lengthToCalc, _defaultStartValue);
        }


        /// <summary>
        /// Calculates the CRC-16 of a given byte array.
        /// </summary>
        /// <param name="data">Array of bytes to compute the CRC-16 on.</param>
        /// <param name="startingIndex">Index in the data array to start the calculation from.</param>
        /// <param name="lengthToCalc">Number of bytes, from the startingIndex, to compute the CRC-16 on. startingIndex + lengthToCalc must not be greater than the length of the byte array.</param>
        /// <param name="startValue">A 16-bit unsigned integer value to use as the beginning of the seed value.</param>
        /// <returns>A 16-bit unsigned integer (CRC-16 value).</returns>
        public static UInt16 CalcCRCI(byte[] data, ulong startingIndex, ulong lengthToCalc, UInt16 startValue)
        {
            // Returns 0 for empty input, zero length, or a start index on the last byte; other
            // ranges past the end throw in Crc16.
            if (data == null || data.Length < 1 || startingIndex == ((ulong)data.Length - 1) || lengthToCalc == 0)
            {
                return 0;
            }

            return Crc16.ComputeChecksum(data, startingIndex, lengthToCalc, startValue);
        }


        /// <summary>
        /// Calculates the CRC-16 of a file on disk.
        /// </summary>
        /// <param name="patBinaryPath">Full path of the file on which to calculate the CRC-16.</param>
        /// <returns>A 16-bit unsigned integer (CRC-16 value).</returns>
        public static UInt16 GetPATBinaryCRC(string patBinaryPath)
        {
            FileStream fs;

            try
            {
                fs = new FileStream(patBinaryPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                throw e;
            }

            BinaryReader bReader = new BinaryReader(fs);

            // Reads the whole file into memory, so file size is limited by the int cast and
            // available memory.
            byte[] byteData = new byte[fs.Length];
            bReader.Read(byteData, 0, (int)fs.Length);
            bReader.Close();

            return GetPATBinaryCRC(byteData);
        }

        /// <summary>
        /// Calculates the CRC-16 of a byte array.
        /// </summary>
        /// <param name="binaryData">Array of bytes on which to calculate the CRC-16.</param>
        /// <returns>A 16-bit unsigned integer (CRC-16 value).</returns>
        public static UInt16 GetPATBinaryCRC(byte[] binaryData)
        {
            // Skips the first 256 bytes; a file of 256 bytes or less has nothing to check and gives
            // 0.
            return CalcCRCI(binaryData, 256, binaryData.Length > 256 ? (ulong)(binaryData.Length - 256) : 0); 
        }


        private static UInt32 GetBinFileHeaderLength(byte[] binaryData)
        {
            // Reads a 32-bit little-endian value from bytes 68 to 71.
            return ((UInt32)binaryData[71] << 24) | ((UInt32)binaryData[70] << 16) | ((UInt32)binaryData[69] << 8) | (UInt32)binaryData[68];
        }
    
        #endregion





        public static class Crc16
        {
            const UInt16 polynomial = 0xA001;

            /// <summary>
            /// Filled once by the static constructor before any checksum runs.
            /// </summary>
            static readonly UInt16[] table = new UInt16[256];



            /// <summary>
            /// Computes the checksum for the given data.
            /// </summary>
            /// <param name="bytes">Array of bytes.</param>
            /// <returns>Computed checksum.</returns>
            public static UInt16 ComputeChecksum(byte[] bytes)
            {
                // Starts at 0, unlike CalcCRCI, which starts at 0xFFFF.
                UInt16 crc = 0;

                for (int i = 0; i < bytes.Length; i++)
                {
                    byte index = (byte)(crc ^ bytes[i]);
                    // Table-driven reflected CRC: the low byte picks the table entry, the rest
                    // shifts down eight bits.
                    crc = (UInt16)((crc >> 8) ^ table[index]);
                }

                return crc;
            }


            public static UInt16 ComputeChecksum(byte[] bytes, ulong startIndex, ulong lengthToCalc, UInt16 startCRC)
            {
                UInt16 crc = startCRC;

                for (ulong i = startIndex; i < (lengthToCalc + startIndex); i++)
                {
                    byte index = (byte)(crc ^ bytes[i]);
                    crc = (UInt16)((crc >> 8) ^ table[index]);
                }

                return crc;
            }


            static Crc16()
            {
                UInt16 value;
                UInt16 word;

                for (UInt16 i = 0; i < table.Length; i++)
                {
                    value = 0;
                    word = i;

                    for (byte j = 0; j < 8; j++)
                    {
                        // Reflected bitwise step: when the low bits differ, shift and fold in the
                        // polynomial.
                        if (((value ^ word) & 0x0001) != 0)
                        {
                            value = (UInt16)((value >> 1) ^ polynomial);
                        }
                        else
                        {
                            value = (UInt16)(value >> 1);
                        }
                        word >>= 1;
                    }
                    table[i] = value;
                }
            }
        }
    }
}
