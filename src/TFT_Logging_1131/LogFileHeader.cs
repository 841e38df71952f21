using System.Text;
using System.IO;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// This is a fixed 80-byte header. The offsets are: file type 0, hardware type 16, date 32,
    /// HeaderSize 48, SetupSize 52, DataSize 56, FileSize 60 and CRC 64. Fourteen zero bytes then
    /// bring it from 66 to 80.
    /// </summary>
    internal class LogFileHeader
    {
        public const int ByteLength = 80;
        public const int AligningBytes = 14;
        public const int FileTypeLoc = 0;
        public const int HWTypeLoc = 16;
        public const int TimeDateLoc = 32;
        public const int HeaderSizeLoc = 48;
        public const uint HeaderSize = 5;
        public const int SetupSizeLoc = 52;
        public const int DataSizeLoc = 56;
        public const int FileSizeLoc = 60;
        public const int FileCRCLoc = 64;

        private LogHeaderText _fileType = new LogHeaderText("CPL-LOG");
        private LogHeaderText _hwType = new LogHeaderText("TFT");
        public LogHeaderTimeDate TimeDate;
        public uint SetupSize;
        public uint DataSize;
        public uint FileSize;
        public ushort FileCRC;

        /// <summary>
        /// Read only property used to protect changing the type of the log
        /// </summary>
        public string FileType => _fileType.Text;

        /// <summary>
        /// Read only property used to protect changing the type of the hardware
        /// </summary>
        public string HWType => _hwType.Text;

        /// <summary>
        /// Write the file header to the file path location.
        /// </summary>
        /// <param name="filePath">file path to save the header to</param>
        /// <param name="fileMode">save method</param>
        /// <param name="startingPosition">start location of where to save the header</param>
        /// <returns></returns>
        public bool Write(string filePath, FileMode fileMode, long startingPosition)
        {
            FileStream logFileStream;

            try
            {
                logFileStream = new FileStream(filePath, fileMode);
            }
            catch (System.Exception e)
            {
                // An open failure is reported on the console and as false, and nothing is written.
                System.Console.WriteLine(e.Message);
                return false;
            }

            return Write(logFileStream, startingPosition);
        }

        /// <summary>
        /// Write the file to the filestream.
        /// </summary>
        /// <param name="logFileStream">fstream to use as a write location</param>
        /// <param name="startingPosition">starting location within the file to write the header</param>
        /// <returns></returns>
        public bool Write(FileStream logFileStream, long startingPosition)
        {
            logFileStream.Position = startingPosition;
            BinaryWriter logFileWriter = new BinaryWriter(logFileStream, Encoding.ASCII);

            logFileWriter.Write(_fileType.TextArray);
            logFileWriter.Write(_hwType.TextArray);

            // Each date part is written as one ASCII byte per character. Together the parts must
            // take 14 bytes so that, after the two zero bytes, HeaderSize lands at offset 48.
            logFileWriter.Write(TimeDate.Year.ToCharArray());
            logFileWriter.Write(TimeDate.Month.ToCharArray());
            logFileWriter.Write(TimeDate.Day.ToCharArray());
            logFileWriter.Write(TimeDate.Hour.ToCharArray());
            logFileWriter.Write(TimeDate.Minute.ToCharArray());
            logFileWriter.Write(TimeDate.Second.ToCharArray());

            logFileWriter.Write((byte)0);
            logFileWriter.Write((byte)0);

            // BinaryWriter writes the sizes as 4-byte little-endian uints and the CRC as 2 bytes,
            // ending at offset 66.
            logFileWriter.Write(HeaderSize);
            logFileWriter.Write(SetupSize);
            logFileWriter.Write(DataSize);
            logFileWriter.Write(FileSize);
            logFileWriter.Write(FileCRC);

            for (var i = 0; i < AligningBytes; i++)
            {
                logFileWriter.Write((byte)0);
            }

            // Closing the writer also closes the stream passed in, so the caller cannot use that
            // stream after this call.
            logFileWriter.Close();

            return true;
        }
    }
}
