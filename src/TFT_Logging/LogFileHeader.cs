/*
 * Serializes a fixed 80-byte log file header into a file stream, and keeps fixed-width 16-byte
 * text fields in step between string and byte form. LogFileHeader emits its fields in the order
 * given by the *Loc offsets: two 16-byte text blocks, the date and time as text, four 4-byte
 * sizes, a 2-byte CRC and zero padding. LogHeaderText stores each text both as a string and as a
 * NUL-padded byte array, and each setter rebuilds the other form.
 */
namespace FirmwareTool.TFT_Logging
{
    class LogFileHeader
    {
        /// <summary>
        /// The fields end at FileCRCLoc + 2 = 66, and the 14 AligningBytes bring the total to 80.
        /// </summary>
        public const int ByteLength = 80;
        public const int AligningBytes = 14;
        private LogHeaderText _fileType = new LogHeaderText("CPL-LOG");
        private LogHeaderText _hwType = new LogHeaderText("TFT");

        /// <summary>
        /// Write reads Year through Second via ToCharArray; with ASCII encoding each char becomes
        /// one byte, and with the two zero bytes they must fill the 16 bytes from TimeDateLoc to
        /// HeaderSizeLoc so that the later fields land on their offsets.
        /// </summary>
        public LogHeaderTimeDate TimeDate;
        /// <summary>
        /// Written as a 4-byte unsigned value at HeaderSizeLoc; being const, it cannot differ per
        /// instance.
        /// </summary>
        public const uint HeaderSize = 5;
        public uint SetupSize;
        public uint DataSize;
        public uint FileSize;
        public ushort FileCRC;

        public string FileType { get { return _fileType.Text; } }
        public string HWType { get { return _hwType.Text; } }

        public const int FileTypeLoc = 0;
        public const int HWTypeLoc = 16;
        public const int TimeDateLoc = 32;
        public const int HeaderSizeLoc = 48;
        public const int SetupSizeLoc = HeaderSizeLoc + 4;
        public const int DataSizeLoc = SetupSizeLoc + 4;
        public const int FileSizeLoc = DataSizeLoc + 4;
        public const int FileCRCLoc = FileSizeLoc + 4;

        /// <summary>
        /// Opens the file and passes the stream to the stream overload; a failure to open is
        /// printed to the console and returns false instead of throwing.
        /// </summary>
        public bool Write(string filePath, System.IO.FileMode fileMode, long startingPosition)
        {
            System.IO.FileStream logFile;
            try
            {
                logFile = new System.IO.FileStream(filePath, fileMode);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }
            return Write(logFile, startingPosition);
        }

        /// <summary>
        /// Writing starts at startingPosition, so the header can overwrite the start of an existing
        /// file. Closing the BinaryWriter also closes logFileStream; write errors propagate as
        /// exceptions, and otherwise the result is true.
        /// </summary>
        public bool Write(System.IO.FileStream logFileStream, long startingPosition)
        {
            logFileStream.Position = startingPosition;
            System.IO.BinaryWriter br = new System.IO.BinaryWriter(logFileStream, System.Text.Encoding.ASCII);
            // Each text block is written as its full 16-byte array, so shorter text reaches the
            // disk NUL-padded.
            br.Write(_fileType.TextArray);
            br.Write(_hwType.TextArray);
            br.Write(TimeDate.Year.ToCharArray());
            br.Write(TimeDate.Month.ToCharArray());
            br.Write(TimeDate.Day.ToCharArray());
            br.Write(TimeDate.Hour.ToCharArray());
            br.Write(TimeDate.Minute.ToCharArray());
            br.Write(TimeDate.Second.ToCharArray());
            br.Write((byte)0x00);
            br.Write((byte)0x00);
            br.Write(HeaderSize);
            br.Write(SetupSize);
            br.Write(DataSize);
            br.Write(FileSize);
            br.Write(FileCRC);
            // Pads from offset 66 up to ByteLength 80.
            for (int i = 0; i < AligningBytes; i++)
                br.Write((byte)0x00);
            br.Close();
            return true;
        }
    }

    class LogHeaderText
    {
        public const int MaxTextLength = 16;
        public const int ByteLength = 16;

        private byte[] _textArray = new byte[MaxTextLength];
        private string _text;

        /// <summary>
        /// The getter returns the stored array itself, so changing its bytes changes what Write
        /// emits without updating Text.
        /// </summary>
        public byte[] TextArray
        {
            get
            {
                return _textArray;
            }
            set
            {
                byte[] recievedArray = value;
                // If the string is longer than 16 characters, it is trimmed.
                if (recievedArray.Length > MaxTextLength)
                {
                    _textArray = new byte[MaxTextLength];
                    System.Array.Copy(recievedArray, _textArray, MaxTextLength);
                }
                else
                {
                    SetArray(recievedArray);
                }
                // Text is rebuilt from the stored bytes up to the first 0x00.
                SetText(_textArray);
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                string newText = value;
                // If the string is longer than 16 characters, it is trimmed.
                if (newText.Length > MaxTextLength)
                {
                    // This keeps the first 16 characters, the same rule as the 11-character label.
                    _text = newText.Substring(0, MaxTextLength);
                }
                else
                {
                    _text = newText;
                }
                // Each char is cast to byte, so only its low 8 bits reach the array.
                SetArray(_text);
            }
        }

        public LogHeaderText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Reads bytes until the first 0x00, e.g. 'T','F','T',0x00,... gives "TFT"; with no zero
        /// byte, all 16 bytes are used.
        /// </summary>
        void SetText(byte[] textArray)
        {
            string text = "";
            for (int i = 0; i < textArray.Length; i++)
            {
                if (textArray[i] == 0x00) break;
                text += ((char)textArray[i]).ToString();
            }
            _text = text;
        }
        void SetArray(string text)
        {
            // Shorter text is zero-filled afterwards so no bytes of earlier, longer text remain;
            // text of exactly 16 chars leaves no terminator.
            if (text.Length < MaxTextLength)
            {
                int i = 0;
                for (; i < text.Length; i++)
                {
                    _textArray[i] = (byte)text[i];
                }
                for (; i < _textArray.Length; i++) // Clear any left over characters.
                {
                    _textArray[i] = 0x00; // NULL
                }
            }
            else
            {
                for (int i = 0; i < MaxTextLength; i++)
                {
                    _textArray[i] = (byte)text[i];
                }
            }
        }

        void SetArray(byte[] textArray)
        {
            // The TextArray setter truncates longer arrays before calling here, so this branch
            // leaves the contents unchanged.
            if (textArray.Length > MaxTextLength) // Illegal parameter
                return;
            int i = 0;
            for (; i < textArray.Length; i++)
            {
                _textArray[i] = textArray[i];
            }
            for (; i < MaxTextLength; i++)
            {
                _textArray[i] = 0x00; // null
            }
        }
    }
}
