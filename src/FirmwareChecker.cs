/*
 * Validates firmware binaries by reading fixed-offset header fields: a binary-type signature at
 * byte 88, a product name at 104 and a 32-bit hardware word at 156. It can also compare the CRC
 * stored at bytes 200–201 with PAT_CRC.GetPATBinaryCRC over the whole file. The full FileCheck
 * caches each result by file name in two parallel static lists, and RemoveCheckedFile drops an
 * entry so the next check reads the file again. InternalFileCheck returns the first failure in a
 * fixed order: existence, open, type, product, hardware, CRC. The other helpers read the product
 * name, version and stored CRC from the first 256 bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FirmwareTool.Device;

namespace FirmwareTool
{
    class FirmwareChecker
    {
        /// <summary>
        /// Parallel to checkedFirmwarNamesHashSet: entry i is the result cached for name i, so both
        /// lists are added to and removed from at the same index. They are Lists, so Contains and
        /// IndexOf scan linearly.
        /// </summary>
        public static IList< FirmwareCheckResults > checkedFirmwareResultsHashSet = new List< FirmwareCheckResults >();
        public static IList< string > checkedFirmwarNamesHashSet = new List< string >();

        /// <summary>
        /// Indexed by (int)BinaryTypeSignatures, so the order must match the enum; for example
        /// CPL_RETAIN (3) selects "CPL-RETAIN". The longest name has 15 characters, which leaves
        /// room in the 16-byte field for the terminating zero.
        /// </summary>
        static String [] binaryTypeSignatureNames = { "CPL-BL-ETH" , "CPL-FW" , "CPL-SETUP" , "CPL-RETAIN" , "CPL-FACTORY" , "CPL-RT-1131" , "CPL-GPH-1131" , "CPL-LP" , "CPL-CFG-AFAS-IO" , "IOB-BL-CAN" , "IOB-FW" , "CPL-BL-USB" };

        /// <summary>
        /// Offsets and lengths are in bytes from the start of the file.
        /// </summary>
        private const int idBlockBinTypeLoc = 0x58; // 88
        private const int idBlockBinTypeLen = 0x10; // 16

        private const int idBlockProductNameLoc = 0x68; // 104
        private const int idBlockProductNameLen = 0x10; // 16

        private const int idBlockHWSupLoc = 0x9c; // 156
        private const int idBlockHWSupLen = 4;

        /// <summary>
        /// Each value is used as an index into binaryTypeSignatureNames, so adding or reordering
        /// members needs the same change in that array.
        /// </summary>
        public enum BinaryTypeSignatures
        {
            CPL_BL_ETH,
            CPL_FW,
            CPL_SETUP,
            CPL_RETAIN,
            CPL_FACTORY,
            CPL_RT_1131,
            CPL_GPH_1131,
            CPL_LP,
            CPL_CFG_AFAS_IO,
            IOB_BL_CAN,
            IOB_FW,
            CPL_BL_USB
        }

        public enum FirmwareCheckResults
        {
            Passed,
            FileNotFound,
            FAILED_Inaccessible,
            FAILED_Signature,
            FAILED_BinaryType,
            FAILED_IDProduct,
            FAILED_IDHWType,
            FAILED_CRC
        }

        /// <summary>
        /// Uncached, lighter check: it covers existence, whether the file opens, and the
        /// binary-type signature only, with no product, hardware or CRC test.
        /// </summary>
        public static FirmwareCheckResults FileCheck(string nameOfFileToCheck, BinaryTypeSignatures idBinType)
        {
            string binFilePath = nameOfFileToCheck;

            if (!File.Exists(binFilePath))
            {
                    return FirmwareCheckResults.FileNotFound;
            }

            FileStream binaryStreamIn;

            try{
                binaryStreamIn  = new FileStream(binFilePath, FileMode.Open, FileAccess.Read);
            }catch{
                return FirmwareCheckResults.FAILED_Inaccessible;
            }

            byte[] idStringBuff            = new byte[  idBlockBinTypeLen ];

            binaryStreamIn.Position = idBlockBinTypeLoc;
            // The byte count returned by Read is not checked; for a file too short to reach the
            // field, the buffer keeps zeros, and the first signature character cannot match a
            // zero.
            binaryStreamIn.Read( idStringBuff, 0, idBlockBinTypeLen );

            if ( !CheckIDStringType( binaryTypeSignatureNames[ (int)(idBinType) ], idStringBuff ) )
            {
                binaryStreamIn.Close();
                return FirmwareCheckResults.FAILED_BinaryType;
            }

            binaryStreamIn.Close();
            return FirmwareCheckResults.Passed;
        }

        /// <summary>
        /// The cache is keyed by name only, so call this after a file changes on disk, or FileCheck
        /// keeps returning the old result.
        /// </summary>
        public static void RemoveCheckedFile( string nameOfFileToCheck )
        {
            if ( checkedFirmwarNamesHashSet.Contains( nameOfFileToCheck ) )
            {
                int index = checkedFirmwarNamesHashSet.IndexOf( nameOfFileToCheck );
                checkedFirmwarNamesHashSet.RemoveAt( index );
                checkedFirmwareResultsHashSet.RemoveAt( index );
            }
        }

        /// <summary>
        /// The cache key is the name alone: a later call with the same name returns the stored
        /// result whatever the other arguments are, until RemoveCheckedFile removes it.
        /// </summary>
        public static FirmwareCheckResults FileCheck(string nameOfFileToCheck, int idBlockHW, int ethIDHW, BinaryTypeSignatures idBinType, string idProduct, bool crcCheck)
        {
            if ( checkedFirmwarNamesHashSet.Contains( nameOfFileToCheck ) )
            {
                int index = checkedFirmwarNamesHashSet.IndexOf( nameOfFileToCheck );
                return checkedFirmwareResultsHashSet[ index ];
            }
            else
            {
                // Failures, FileNotFound included, are cached just like Passed.
                FirmwareCheckResults results = InternalFileCheck( nameOfFileToCheck, idBlockHW, ethIDHW, idBinType, idProduct, crcCheck );
                checkedFirmwarNamesHashSet.Add( nameOfFileToCheck );
                checkedFirmwareResultsHashSet.Add( results );
                return results;
            }    
        }

        public static FirmwareCheckResults InternalFileCheck(string nameOfFileToCheck, int idBlockHW, int ethIDHW, BinaryTypeSignatures idBinType, string idProduct, bool crcCheck)
        {
            bool debug = Settings.debug;

            string binFilePath = nameOfFileToCheck;

            if (!File.Exists(binFilePath)) {
                if ( debug ) {
                    Console.WriteLine( binFilePath + " NOT FOUND" );
                }
                return FirmwareCheckResults.FileNotFound;
            }

            FileStream binaryStreamIn;

            try{
                // FileShare.Read lets other readers keep the file open, and CheckCRC later opens
                // it again with the same sharing.
                binaryStreamIn  = new FileStream(binFilePath, FileMode.Open, FileAccess.Read, FileShare.Read );
            }catch{
                if ( debug ) {
                    Console.WriteLine( binFilePath + " ACCESS DENIED" );
                }
                return FirmwareCheckResults.FAILED_Inaccessible;
            }

            byte[] idStringBuff            = new byte[  idBlockBinTypeLen ];
            byte[] productIDBuff           = new byte[  idBlockProductNameLen ];
            byte[] idHWBuff                = new byte[  idBlockHWSupLen ];

            binaryStreamIn.Position = idBlockBinTypeLoc;
            binaryStreamIn.Read( idStringBuff, 0, idBlockBinTypeLen );

            // The signature must match as a prefix followed by a zero byte, or fill all 16 bytes;
            // see CheckIDStringType.
            if ( !CheckIDStringType( binaryTypeSignatureNames[ (int)(idBinType) ], idStringBuff ) )
            {
                binaryStreamIn.Close();
                if ( debug ) {
                    Console.WriteLine( binFilePath + " FAILED_BinaryType " + binaryTypeSignatureNames[ (int)(idBinType) ] );
                }
                return FirmwareCheckResults.FAILED_BinaryType;
            }

            // Both bootloader types skip the product-name check; every other type compares the
            // name at byte 104 with idProduct.
            switch ( idBinType )
            {
                case BinaryTypeSignatures.CPL_BL_ETH:
                case BinaryTypeSignatures.CPL_BL_USB:
                    // no Product ID verification needed
                    break;
                default:
                    binaryStreamIn.Position = idBlockProductNameLoc;
                    binaryStreamIn.Read( productIDBuff, 0, idBlockProductNameLen );
                    if ( !CheckProductName( idProduct, productIDBuff ) )
                    {
                        binaryStreamIn.Close();
                        if ( debug ) {
                            Console.WriteLine( binFilePath + " FAILED_IDProduct " + idProduct );
                        }
                        return FirmwareCheckResults.FAILED_IDProduct;
                    }
                    break;
            }

            // Only CPL_BL_USB skips the hardware check; CPL_BL_ETH still goes through it.
            if ( idBinType != BinaryTypeSignatures.CPL_BL_USB )
            {
                binaryStreamIn.Position = idBlockHWSupLoc;
                binaryStreamIn.Read( idHWBuff, 0, idBlockHWSupLen );
                // The file passes if either test succeeds: the bit for ethIDHW is set in the
                // header word, or the word equals idBlockHW exactly. For example, ethIDHW 130
                // tests mask 0x4, so a header word of 0x5 passes even when idBlockHW is 7.
                if ( !CheckIDHWType( idBlockHW, ethIDHW, idHWBuff ) &&
                     !CheckIDHWType( idBlockHW, idHWBuff ) )
                {
                    binaryStreamIn.Close();
                    if ( debug ) {
                        Console.WriteLine( binFilePath + " FAILED_IDHWType" );
                    }
                    return FirmwareCheckResults.FAILED_IDHWType;
                }
            }

            // The stream is closed before CheckCRC, which reopens the file and reads all of it.
            binaryStreamIn.Close();

            if ( crcCheck )
            {
                if ( !CheckCRC( binFilePath ) )
                {
                    if ( debug ) {
                        Console.WriteLine( binFilePath + " FAILED_CRC" );
                    }
                    return FirmwareCheckResults.FAILED_CRC;
                }
            }

            return FirmwareCheckResults.Passed;
        }

        /// <summary>
        /// Returns the product name at byte 104 up to the first zero byte, or all 16 bytes if there
        /// is none. Returns "" for a null or empty path or when the file cannot be opened.
        /// </summary>
        public static string GetIDProduct( string filePath )
        {
            if ( filePath == null || filePath.Length < 1 )
            {
                return "";
            }

            string rVal = "";

            FileStream strFilToCheck;
            try
            {
                strFilToCheck = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(filePath + " could not be opened.");
                return rVal;
            }

            byte[] idProductBuff = new byte[idBlockProductNameLen];
            strFilToCheck.Position = idBlockProductNameLoc;
            strFilToCheck.Read(idProductBuff, 0, idBlockProductNameLen);
            strFilToCheck.Close();

            foreach ( byte bite in idProductBuff )
            {
                if ( bite == 0x00)
                {
                    break;
                }

                // Each byte becomes one char with the same code (0–255), with no text decoding.
                rVal += ((char) bite).ToString();
            }

            return rVal;
        }

        /// <summary>
        /// Returns 0 for a null path or an open failure; otherwise VersionInfo decodes from offset
        /// 152 of the first 256 bytes.
        /// </summary>
        public static uint GetFileVersion(string filePath)
        {
            VersionInfo deviceFileVersion = new VersionInfo();
            uint retVal = 0;

            if (filePath == null)
            {
                return retVal;
            }

            FileStream strFilToCheck;
            try
            {
                strFilToCheck = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(filePath + " could not be opened.");
                return retVal;
            }

            byte[] idBuffer = new byte[256];
            // A file shorter than 256 bytes leaves the rest of the buffer zero.
            strFilToCheck.Read(idBuffer, 0, 256);
            strFilToCheck.Close();
            deviceFileVersion.SetFromFileToInstall(idBuffer, 152);
            return deviceFileVersion.Get();
        }

        /// <summary>
        /// The readable version is the text in bytes 136–151, ending at the first zero byte; it is
        /// "" for a null path or an open failure.
        /// </summary>
        public static string GetFileReadableVersion(string filePath)
        {
            String rVal = "";

            if (filePath == null)
            {
                return rVal;
            }

            FileStream strFilToCheck;
            try
            {
                strFilToCheck = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(filePath + " could not be opened.");
                return rVal;
            }
            byte[] idBuffer = new byte[256];
            strFilToCheck.Read(idBuffer, 0, 256);
            strFilToCheck.Close();

            for (int i = 136; i < 152; i++)
            {
                byte bite = idBuffer[i];
                if (bite == 0x00)
                {
                    break;
                }
                rVal += ((char)bite).ToString();
            }

            return rVal;
        }

        /// <summary>
        /// Reads the stored CRC little-endian: byte 200 is the low half and byte 201 the high half,
        /// so 0x34, 0x12 gives 0x1234. Returns 0xFFFF if the file cannot be opened.
        /// </summary>
        public static ushort GetFileCRC(string filePath)
        {
            ushort rVal = 0xFFFF;

            FileStream strFilToCheck;
            try
            {
                strFilToCheck = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(filePath + " could not be opened.");
                return rVal;
            }


            byte[] idById   = new byte [ 256 ];
            strFilToCheck.Read( idById, 0, 256 );
            strFilToCheck.Close();

            rVal = (ushort)(idById[200] | (idById[201] << 8));

            return rVal;
        }

        /// <summary>
        /// Same decoding from memory. Arrays of 201 bytes or fewer give 0xFFFF, because byte 201
        /// would be out of range.
        /// </summary>
        public static ushort GetFileCRC( byte[] fileData )
        {
            ushort crc = 0xffff;

            if( fileData.Length > 201 )
            {
                crc = (ushort)( fileData[200] | ( fileData[201] << 8 ) );
            }

            return crc;
        }

        /// <summary>
        /// Returns false if the file cannot be opened; otherwise it compares the stored CRC from
        /// bytes 200–201 with the one computed over the full byte array.
        /// </summary>
        public static bool CheckCRC( string filePath )
        {
            FileStream strFilToCheck;
            try
            {
                strFilToCheck = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception)
            {
                return false;
            }
            
            byte[] baFile = new byte[strFilToCheck.Length];
            // The length is cast to int for Read, so the whole file is loaded into a single array.
            strFilToCheck.Read(baFile, 0, (int)strFilToCheck.Length);
            strFilToCheck.Close();

            ushort crcToCheck = FirmwareChecker.GetFileCRC(baFile);
             
            return CheckCRC(baFile, crcToCheck);
        }

        public static bool CheckCRC(byte[] fileData)
        {
            return true;
        }

        public static bool CheckCRC( byte[] fileData, ushort crcToCheck )
        {
            // Computes the checksum with the shared PAT_CRC routine and compares it with the
            // expected value for exact equality.
            ushort crcTestFunction = ZalleLor_Global_DotNet.PAT_CRC.GetPATBinaryCRC(fileData);

            if ( crcTestFunction != crcToCheck )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares a prefix byte by byte, then requires the zero that ends the name right after
        /// it, unless the name fills the buffer.
        /// </summary>
        private static bool CheckIDStringType( String idStringTypeToCheck, byte[] bufferToCheckAgainst )
        {
            int i;
            // Each string char is compared with a buffer byte by numeric value. For example,
            // "CPL-FW" passes against "CPL-FW" followed by a zero byte, but fails against
            // "CPL-FWX…" because byte 6 is not zero. A name longer than the buffer would index
            // past its end.
            for (i = 0; i < idStringTypeToCheck.Length; i++)
            {
                if ( idStringTypeToCheck[i] != bufferToCheckAgainst[i] )
                {
                    return false;
                }
            }
            // A name exactly as long as the buffer has no room for a terminator, so it passes on
            // the prefix alone.
            if ( i >= bufferToCheckAgainst.Length )
            {
                return true;
            }
            if ( bufferToCheckAgainst[i] != (byte)0x00 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule as CheckIDStringType: prefix match plus the zero byte that ends the name.
        /// </summary>
        private static bool CheckProductName( String productNameToCheck, byte[] bufferToCheckAgainst )
        {
            int i;
            // idProduct comes straight from the caller, and an empty string passes only when byte
            // 0 of the field is zero.
            for ( i = 0; i < productNameToCheck.Length; i++ )
            {
                if ( productNameToCheck[i] != bufferToCheckAgainst[ i ] )
                {
                    return false;
                }
            }
            if ( i >= bufferToCheckAgainst.Length )
            {
                return true;
            }
            if ( bufferToCheckAgainst[ i ] != ( byte ) 0x00 )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exact match: the 4 bytes are read in machine byte order by BitConverter and compared
        /// with idBlockNumber after a cast to int.
        /// </summary>
        private static bool CheckIDHWType( int idBlockNumber, byte[] bufferToCheckAgainst )
        {
            uint bfferIDBlockNumber;
            bfferIDBlockNumber = BitConverter.ToUInt32( bufferToCheckAgainst, 0 );

            if ( idBlockNumber != (int) bfferIDBlockNumber )
            {
                return false;
            }
                
            return true;
        }

        private static bool CheckIDHWType( int idBlockNumber , int ethIDHW , byte[] bufferToCheckAgainst )
        {
            // The bit index is ethIDHW − 128, so 131 gives mask 0x8. C# uses only the low 5 bits
            // of a uint shift count, so 160 also gives bit 0 and 127 gives bit 31.
            uint ethloadBit = 1U << ( ethIDHW - 128 );
            uint bufferTestIDBlockNumber;

            bufferTestIDBlockNumber = BitConverter.ToUInt32( bufferToCheckAgainst , 0 );

            if ( ( bufferTestIDBlockNumber & ethloadBit ) == 0 )
            {
                return false;
            }

            return true;
        }
    }
}
