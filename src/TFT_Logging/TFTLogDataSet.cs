using System;
using System.Collections.Generic;
using System.IO;

namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// Loads one display log file: an 80-byte file header, a setup block of status texts and
    /// channel records, then 131072-byte sectors of alarm/event memories and event records.
    /// </summary>
    class TFTLogDataSet
    {
        /// <summary>
        /// Holds log data read from file
        /// </summary>
        public TFTLogData CurrentLogData
        {
            get {return _currentLogData; }
        }

        /// <summary>
        /// Holds log setup data read from file
        /// </summary>
        public TFTLogSetup CurrentLogSetup
        {
            get { return _currentLogSetup; }
        }
        
        /// <summary>
        /// Hold filepath for most recently read log/setup file
        /// </summary>
        public string CurrentFile 
        {
            get { return _currentFile; }
            private set { _currentFile = value; }
        }
        private string _currentFile;              // filepath for most recently read log/setup file

        /// <summary>
        /// Set by PopulateTFTLogFileHeader and read afterwards for the setup size, so the header
        /// must be read before the setup version or the data position is worked out.
        /// </summary>
        private LogFileHeader _currentFileHeader = new LogFileHeader(); // holds most recently read file header


        private TFTLogSetup _currentLogSetup = new TFTLogSetup();       // holds things like units, table names, column names, etc.
        private TFTLogData _currentLogData = new TFTLogData();          // holds the recorded alarms and events

        /// <summary>
        /// Creates a new TFTLogDataSet based off of the .log file at the specified path
        /// </summary>
        /// <param name="logFileLocation"></param>
        public TFTLogDataSet(string logFileLocation)
        {
            // A failed read is not reported from the constructor; the Current* sets keep their
            // empty defaults and CurrentFile stays null.
            ReadLogFile(logFileLocation);
        }

        /// <summary>
        /// Reads log data from the specified filepath. Populates the Current* sets. Returns true if successful
        /// </summary>
        /// <param name="logFileLocation"></param>
        /// <returns></returns>
        public bool ReadLogFile(string logFileLocation)
        {
            // Returns false when the file cannot be opened or the setup version is above 2;
            // CurrentFile is only updated on full success.
            FileStream logFileStream;

            try
            {
                logFileStream = new FileStream(logFileLocation, FileMode.Open, FileAccess.Read);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

            // The header must be read first: SetupSize feeds both GetLogSetupVersion and
            // GetLogDataPosition.
            PopulateTFTLogFileHeader(ref logFileStream, 0);

            // Get setup version and data start point, then populate setup data
            int logFileHeaderSize = LogFileHeader.ByteLength;
            // The setup block directly follows the 80-byte file header.
            int setupVersion = GetLogSetupVersion(ref logFileStream, logFileHeaderSize);
            if (setupVersion > 2)                                                                       // only deal with up to TFT v13
            {
                logFileStream.Close();
                return false;
            }
            // Version 2 setups start with a 2-byte version word that must be skipped; version 1
            // has none.
            long setupStartingPoint = GetLogSetupDataStartPoint(setupVersion, logFileHeaderSize);
            PopulateTFTLogSetup(ref logFileStream, setupStartingPoint, setupStartingPoint);             

            
            // Sector data starts right after header and setup: 80 + SetupSize bytes from the file
            // start.
            long originalPosition = GetLogDataPosition(0);
            PopulateTFTLog(ref logFileStream, originalPosition);

            logFileStream.Close();

            CurrentFile = logFileLocation;
            return true;
        }

        /// <summary>
        /// Reads log setup details from specified file path. Populates CurrentLogSetup Set.
        /// </summary>
        /// <param name="logFileLocation"></param>
        public void ReadLogSetup(string logFileLocation)
        {
            FileStream logFileStream;

            try
            {
                logFileStream = new FileStream(logFileLocation, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            // Reads a setup-only file, so the setup is taken to start at offset 0 with no file
            // header.
            PopulateTFTLogSetup(ref logFileStream, 0, (int)logFileStream.Length);

            logFileStream.Close();
        }
        
        /// <summary>
        /// Reads in the TFTLog header and populates the related data structure.
        /// </summary>
        /// <param name="logFileStream"></param> FileStream that points to .log/.bin/.csv? file
        /// <param name="startingPoint"></param> Position in FileStream where TFTLog header starts, not NOT necessarily 0
        /// NOTE: logFileStream & startingPoint are references for the FileStream we're reading and where in the stream we should start looking for data.
        ///       they are NOT - NOT - NOT - where we put data, those are out parameters defined in the PopulateTFT* functions
        private void PopulateTFTLogFileHeader(ref FileStream logFileStream, int startingPoint)
        {
            // The header is 80 bytes; only the setup size at bytes 52..55 is kept.
            logFileStream.Position = startingPoint;
            
            byte[] rawTFTLogFileHeader  = new byte[LogFileHeader.ByteLength];

            logFileStream.Read(rawTFTLogFileHeader, 0, LogFileHeader.ByteLength);

            _currentFileHeader = new LogFileHeader();
            // Little-endian 32-bit value, e.g. bytes 52..55 = B4 DD 00 00 gives 0x0000DDB4 =
            // 56756.
            _currentFileHeader.SetupSize = (uint)((rawTFTLogFileHeader[55] << 24) | (rawTFTLogFileHeader[54] << 16) | (rawTFTLogFileHeader[53] << 8) | rawTFTLogFileHeader[52]);
        }

        /// <summary>
        /// Reads in the TFTLog setup and populates the related data structure. 
        /// </summary>
        /// <param name="logFileStream"></param> FileStream that points to .log/.bin/.csv? file
        /// <param name="startingPoint"></param> Position in FileStream where TFTLog setup starts, not NOT necessarily 0
        /// NOTE: logFileStream & startingPoint are references for the FileStream we're reading and where in the stream we should start looking for data.
        ///       they are NOT - NOT - NOT - where we put data, those are out parameters defined in the PopulateTFT* functions
        private void PopulateTFTLogSetup(ref FileStream logFileStream, long startingPoint, long logSetupSize)
        {
            // Setup layout: two status text stores of 5976 bytes each, a 2-byte channel count,
            // then 56 bytes per channel.
            long logPosition = startingPoint;

            // Cleared so that re-reading a file does not append channels to the previous ones.
            _currentLogSetup.Channels.Clear();

            // status text store: 4 * 16 status texts of 92 bytes + 4 texts of 22 bytes
            byte[] rawTFTLogSetup0 = new byte[StatusTextStore.ByteLength];
            // 5976 = 4 * 16 * 92 (5888) for the system texts plus 4 * 22 (88) for Average,
            // Inhibit, RateOfChange and Skip.
            byte[] rawTFTLogSetup1 = new byte[StatusTextStore.ByteLength];
            
            // Read in setups for each screen
            logFileStream.Position = logPosition;
            logFileStream.Read(rawTFTLogSetup0, 0, StatusTextStore.ByteLength);
            StatusTextStore statusTexts0 = PopulateStatusTextStore(ref rawTFTLogSetup0, 0);
            _currentLogSetup.StatusTexts[0] = statusTexts0;

            logPosition += StatusTextStore.ByteLength;

            logFileStream.Read(rawTFTLogSetup1, 0, StatusTextStore.ByteLength);
            StatusTextStore statusTexts1 = PopulateStatusTextStore(ref rawTFTLogSetup1, 0);
            _currentLogSetup.StatusTexts[1] = statusTexts1;

            logPosition += StatusTextStore.ByteLength;
            

            // Find out how many channels we have to read
            ushort validEntries = (ushort)logFileStream.ReadByte();
            // Little-endian 16-bit count, low byte first; the two ReadByte calls must stay in this
            // order.
            validEntries = (ushort)(validEntries | (logFileStream.ReadByte() << 8));
            _currentLogSetup.ValidEntries = validEntries;
            logPosition += 2;

            // Read and process the channel setups    
            byte[] rawTFTLogSetup2 = new byte[LoggingChannelInfo.ByteLength * validEntries];
            // Each channel record is 56 bytes: 2 + 3 + 1 + 2 + 1 + 1 + 22 + 24, matching the
            // stride in PopulateLoggingChannelInfoCollection.
            logFileStream.Read(rawTFTLogSetup2, 0, LoggingChannelInfo.ByteLength * validEntries);
            PopulateLoggingChannelInfoCollection(ref rawTFTLogSetup2, 0, validEntries); // startingPoint 0 because we've already seeked ahead a few dozen bytes
        }

        /// <summary>
        /// Reads in the TFTLog status text and populates the related data structure.
        /// </summary>
        /// <param name="rawSetupData">Holds raw binary data</param>
        /// <param name="startingPoint">Null context, position in rawSetupData where this function starts populating related objects - always 0 in TFT<=1131</param>
        /// <returns>StatusTextStore holding various status text</returns>
        private StatusTextStore PopulateStatusTextStore(ref byte[] rawSetupData, long startingPoint)
        {
            // Offsets within one store: system texts at 0..5887, then four 22-byte texts at 5888,
            // 5910, 5932 and 5954, ending at 5976.
            StatusTextStore retVal = new StatusTextStore();

            long seekPosition = startingPoint;

            retVal.SystemTexts = PopulateSystemStatusText(ref rawSetupData, seekPosition);
            seekPosition += 4 * 16 * 92;

            retVal.Average = PopulateStatusText_Text(ref rawSetupData, seekPosition);
            seekPosition += 11 * sizeof(ushort);

            retVal.Inhibit = PopulateStatusText_Text(ref rawSetupData, seekPosition);
            seekPosition += 11 * sizeof(ushort);

            retVal.RateOfChange = PopulateStatusText_Text(ref rawSetupData, seekPosition);
            seekPosition += 11 * sizeof(ushort);

            retVal.Skip = PopulateStatusText_Text(ref rawSetupData, seekPosition);
            seekPosition += 11 * sizeof(ushort);

            return retVal;
        }

        /// <summary>
        /// Four groups of 16 status texts; each status text is 92 bytes, so the group stride is 16
        /// * 92 = 1472.
        /// </summary>
        private SystemStatusText PopulateSystemStatusText(ref byte[] rawSetupData, long startingPoint)
        {
            long seekPosition = startingPoint;
            SystemStatusText retVal = new SystemStatusText();
            for (int i = 0; i < 4; i++)
            {
                StatusText[] oneStat = new StatusText[16];
                for (int j = 0; j < oneStat.Length; j++)
                {
                    oneStat[j] = PopulateStatusText(ref rawSetupData, seekPosition);
                    // 92 = 4 * (22 + 1): four colour records of a 22-byte text plus a 1-byte
                    // colour.
                    seekPosition += 4 * (11 * sizeof(ushort) + 1);
                }
                retVal[i] = oneStat;
            }
            return retVal;
        }

        private StatusText PopulateStatusText(ref byte[] rawSetupData, long startingPoint)
        {
            StatusText retVal = new StatusText();
            long seekPosition = startingPoint;
            for (int i = 0; i < 4; i++)
            {
                retVal[i] = PopulateStatusTextColRec(ref rawSetupData, seekPosition);
                seekPosition += 11 * sizeof(ushort) + 1; // status_text + color
            }

            return retVal;
        }

        /// <summary>
        /// The colour byte immediately follows the 22 text bytes, at offset 22.
        /// </summary>
        private StatusTextColRec PopulateStatusTextColRec(ref byte[] rawSetupData, long startingPoint)
        {
            return new StatusTextColRec
            {
                Name = PopulateStatusText_Text(ref rawSetupData, startingPoint),
                Color = rawSetupData[startingPoint + 11 * sizeof(ushort)]
            };
        }

        /// <summary>
        /// A text is 11 little-endian 16-bit units (22 bytes), i.e. 10 characters plus one extra
        /// slot.
        /// </summary>
        private StatusText_Text PopulateStatusText_Text(ref byte[] rawSetupData, long startingPoint)
        {
            StatusText_Text retVal = new StatusText_Text();
            long seekPosition = startingPoint;
            byte[] rawRows = new byte[10 * 2 + 2];
            ushort[] textArray = new ushort[10 + 1];
            for (int i = 0; i < rawRows.Length; i++)
            {
                rawRows[i] = rawSetupData[seekPosition + i];
            }
            for (int i = 0; i < textArray.Length; i++)
            {
                textArray[i] = (ushort)((rawRows[i * 2 + 1] << 8) | rawRows[i * 2]);
            }

            retVal.TextArray = textArray;

            return retVal;
        }

        private ushort GetSetupValidEntries(ref byte[] rawSetupData, long startingPoint)
        {
            return (ushort)((rawSetupData[startingPoint + 1] << 8) | rawSetupData[startingPoint]);
        }


        private void PopulateLoggingChannelInfoCollection(ref byte[] rawSetupData, long startingPoint, ushort validEntries)
        {
            long currentIndex = startingPoint;
            for (ushort i = 0; i < validEntries; i++)
            {
                this._currentLogSetup.Channels.Add(PopulateLoggingChannelInfo(ref rawSetupData, currentIndex));
                // Stride of 56 bytes per channel; it must equal the sum of field sizes read in
                // PopulateLoggingChannelInfo.
                currentIndex += 2 + 3 + 1 + 2 + 1 + 1 + 11 * sizeof(ushort) + 2 * (2 * 3 * sizeof(ushort));
            }
        }

        private LoggingChannelInfo PopulateLoggingChannelInfo(ref byte[] rawSetupData, long startingPoint)
        {
            LoggingChannelInfo retVal = new LoggingChannelInfo();
            long seekPosition = startingPoint;

            // Field offsets in a 56-byte channel record: index 0, type 2, trigger 5, trigger delta
            // 6, stat index 8, limit type 9, tag 10, units 32 and 44.
            retVal.ChannelIndex = (ushort)((rawSetupData[seekPosition + 1] << 8) | rawSetupData[seekPosition]);
            seekPosition += 2;

            retVal.Number = PopulateChannelType(ref rawSetupData, seekPosition);
            seekPosition += 3;

            retVal.Trigger = rawSetupData[seekPosition];
            seekPosition += 1;

            retVal.TriggerDelta = (ushort)((rawSetupData[seekPosition + 1] << 8) | rawSetupData[seekPosition]);
            seekPosition += 2;

            retVal.StatIndex = rawSetupData[seekPosition];
            seekPosition += 1;

            retVal.LimitType = rawSetupData[seekPosition];
            seekPosition += 1;

            retVal.Tag = PopulateChannelTag(ref rawSetupData, seekPosition);
            seekPosition += 11 * sizeof(ushort);


            // Two engineering units of 12 bytes each (6 16-bit units), filling bytes 32..55 of the
            // record.
            for (int i = 0; i < 2; i++)
            {
                retVal.EngineeringUnits[i] = PopulateEngineeringUnit(ref rawSetupData, seekPosition);
                seekPosition += 2 * 3 * sizeof(ushort);
            }

            return retVal;
        }

        private ChannelType PopulateChannelType(ref byte[] rawSetupData, long startingPoint)
        {
            return new ChannelType
            {
                ProcessorNumber = rawSetupData[startingPoint],
                BoardNumber = rawSetupData[startingPoint + 1],
                ChannelNumber = rawSetupData[startingPoint + 2]
            };
        }

        private ChannelTag PopulateChannelTag(ref byte[] rawSetupData, long startingPoint)
        {
            ChannelTag retVal = new ChannelTag();
            long seekPosition = startingPoint;
            byte[] rawRows = new byte[10 * 2 + 2];
            ushort[] textArray = new ushort[10 + 1];
            for (int i = 0; i < rawRows.Length; i++)
            {
                rawRows[i] = rawSetupData[seekPosition + i];
            }
            for (int i = 0; i < textArray.Length; i++)
            {
                textArray[i] = (ushort)((rawRows[i * 2 + 1] << 8) | rawRows[i * 2]);
            }

            retVal.TextArray = textArray;

            return retVal;
        }

        private EngineeringUnit PopulateEngineeringUnit(ref byte[] rawSetupData, long startingPoint)
        {
            EngineeringUnit retVal = new EngineeringUnit();

            byte[] rawRows = new byte[2 * 3 * sizeof(ushort)]; // 16 bit each
            ushort[] textArray = new ushort[6];
            for (int i = 0; i < rawRows.Length; i++)
            {
                rawRows[i] = rawSetupData[startingPoint + i];
            }
            for (int i = 0; i < textArray.Length; i++)
            {
                textArray[i] = (ushort)((rawRows[i * 2 + 1] << 8) | rawRows[i * 2]);
            }

            retVal.TextArray = textArray;

            return retVal;
        }

        /// <summary>
        /// Reads in the TFTLog data and populates the related data structure. The entry point to logFileStream should be AT the beginning of the Sector data (after the log header and log setup).
        /// </summary>
        /// <param name="logFileStream"></param> FileStream that points to .log/.bin/.csv? file
        /// <param name="logDataPosition"></param> Position in FileStream where TFTLog data starts
        /// NOTE: logFileStream is REF passed. We seek through the data in this function.
        private void PopulateTFTLog(ref FileStream logFileStream, long logDataPosition)
        {
            logFileStream.Position = logDataPosition;                               // go to start of log data
            // Integer division drops any trailing bytes shorter than a full sector; e.g. 300000
            // bytes of data give 2 sectors and 37856 ignored bytes.
            int nrOfSectors = (int)((logFileStream.Length - logDataPosition) / TFTLogSector.SectorSize);

            LinkedList<byte[]> validSectors = new LinkedList<byte[]>();

            // Store the raw data for each of the nrOfSectors in an array of byte arrays
            for (int i = 0; i < nrOfSectors; i++)
            {
                // Create a buffer to hold the next sector's worth of bytes (131072 = 128bytes * 64sectors * 16pages)
                byte[] tempSectorStorage = new byte[TFTLogSector.SectorSize];
                logFileStream.Read(tempSectorStorage, 0, TFTLogSector.SectorSize);       // reads one sector's worth of bytes from file stream at a time (fs.Position incremented i/r)

                // Sectors whose 18-byte header is entirely 0xFF are skipped and never reach
                // LogSectors.
                if (SectorValid(ref tempSectorStorage))
                {
                    validSectors.AddLast(tempSectorStorage);
                }
            }

            // Cleared only after all sectors are read, so the previous data stays until the new
            // set is built.
            _currentLogData.LogSectors.Clear();
            FillSectorCollection(validSectors);
        }


        /// <summary>
        /// Given an array of byte arrays (containing raw sectors data), convert all raw data into the relevant data structures and populate the collection member of this set.
        /// </summary>
        /// <param name="sectorInformation"></param> Array of byte arrays containing raw data of the log information (This is logDataStream.LogSectors)
        /// <param name="sectorCount"></param> The amount of sectors of data to read from the sectorInformation byte arrays.
        private void FillSectorCollection(ref byte[][] sectorInformation, int sectorCount)
        {
            for (int i = 0; i < sectorCount; i++)
            {
                TFTLogSector temporaryTFTLog = FillSectorData(sectorInformation[i]);
                _currentLogData.LogSectors.Add(temporaryTFTLog);
            }
        }


        /// <summary>
        /// Alternate version of FillSectorCollection. Uses linked lists as parameter instead of array.
        /// </summary>
        /// <param name="sectorInformation"></param>
        private void FillSectorCollection(LinkedList<byte[]> sectorInformation)
        {
            foreach (byte[] rawSectorData in sectorInformation)
            {
                TFTLogSector temporaryTFTLog = FillSectorData(rawSectorData);
                _currentLogData.LogSectors.Add(temporaryTFTLog);
            }
        }


        /// <summary>
        /// Given an array of bytes (131072 bytes - remember sectors are contiguously stored in the memory), read the sector's header and log memories data. Returns the TFTLogSector object created.
        /// </summary>
        /// <param name="rawSectorData"></param> Array of bytes with 131072 bytes in it - raw storage data of TFTLogSector
        private TFTLogSector FillSectorData(byte [] rawSectorData)
        {
            // Sector layout: 18-byte header, 18 bytes per log memory, padding, then 16-byte event
            // records to the end of the sector.
            TFTLogSector tempSector = new TFTLogSector();                                                         // create new sector for the log data
            tempSector.SequenceNumber = GetSectorSequenceNumber(ref rawSectorData);                               // logCtr - sector sequence number

            uint tempAlarmLogChannelCount = GetAlarmLogChannelCount(ref rawSectorData);                           // tempAlarmLogChannelCount - number of alarm logs
            ushort tempAlarmLogCRC = GetAlarmLogCRC(ref rawSectorData);                                           // tempAlarmLogCRC - alarm log calculated crc

            uint tempEventLogChannelCount = GetEventLogChannelCount(ref rawSectorData);                           // tempEventLogChannelCount - number of event logs
            ushort tempEventLogCRC = GetEventLogCRC(ref rawSectorData);                                           // tempEventLogCRC - event log calculated crc

            uint tempTotalLogChannels = GetTotalLogChannels(ref rawSectorData);                                   // tempTotalLogChannels - number of total logs

            // Padding so the event area is a whole number of 16-byte records, e.g. 100 channels:
            // 131072 - 1818 = 129254, 129254 % 16 = 6.
            int reservedBytesCount = (int)(131072u - (18u + 18u * tempTotalLogChannels)) % 16;

            FillLogMemoryCollection(tempSector, ref rawSectorData, 18, (int)tempTotalLogChannels);

            // With 100 channels events start at 18 + 1800 + 6 = 1824, leaving (131072 - 1824) / 16
            // = 8078 event slots.
            long eventInformationStartPoint = 18 + (tempTotalLogChannels * 18) + reservedBytesCount;

            FillEventCollection(tempSector, ref rawSectorData, eventInformationStartPoint);

            // The header counts and checksums are copied to the sector only when the memory
            // collection holds exactly the header's total.
            if (tempTotalLogChannels == tempSector.TotalLogChannelCount)                                          // counts and checksums only stored if the # of channels found is equal to the # of channels the file says it should have
            {
                tempSector.AlarmLogChannelCount = tempAlarmLogChannelCount;
                tempSector.AlarmLogCRC          = tempAlarmLogCRC;
                tempSector.EventLogChannelCount = tempEventLogChannelCount;
                tempSector.EventLogCRC          = tempEventLogCRC;
            }

            return tempSector;
        }
        
        // log harvest utils
        /// <summary>
        /// Pass reference to an array of bytes. It will be converted to a ushort and returned.
        /// </summary>
        /// <param name="rawSectorData"></param> Array of bytes from which the sequence number will be found. Should have 2 bytes.
        private ushort GetSectorSequenceNumber(ref byte[] rawSectorData)
        {
            // Header bytes 0..1: sequence number, little-endian.
            return (ushort)((rawSectorData[1] << 8) | rawSectorData[0]);
        }

        /// <summary>
        /// Given an array of bytes, read the "alarm log channel count" from it and return it as a usable uint.
        /// </summary>
        /// <param name="rawSectorData"></param> Raw bytes array (pre-conversion)
        private uint GetAlarmLogChannelCount(ref byte[] rawSectorData)
        {
            // Header bytes 2..5: alarm memory count, little-endian 32-bit.
            return (uint)(rawSectorData[5] << 24) | (uint)(rawSectorData[4] << 16) | (uint)(rawSectorData[3] << 8) | rawSectorData[2];
        }


        /// <summary>
        /// Given an array of bytes, read the "alarm log CRC" from it and return it as a usable ushort.
        /// </summary>
        /// <param name="rawSectorData"></param> Raw bytes array (pre-conversion)
        private ushort GetAlarmLogCRC(ref byte[] rawSectorData)
        {
            return (ushort)((rawSectorData[7] << 8) | rawSectorData[6]);
        }

        /// <summary>
        /// Given an array of bytes, read the "event log channel count" from it and return it as a usable ushort.
        /// </summary>
        /// <param name="rawSectorData"></param> Raw bytes array (pre-conversion)
        private uint GetEventLogChannelCount(ref byte[] rawSectorData)
        {
            return (ushort)((rawSectorData[11] << 24) | (rawSectorData[10] << 16) | (rawSectorData[9] << 8) | rawSectorData[8]);
        }


        /// <summary>
        /// Given an array of bytes, read the "event log CRC" from it and return it as a usable ushort.
        /// </summary>
        /// <param name="rawSectorData"></param> Raw bytes array (pre-conversion)
        private ushort GetEventLogCRC(ref byte[] rawSectorData)
        {
            return (ushort)((rawSectorData[12] << 8) | rawSectorData[13]);
        }

        /// <summary>
        /// Given an array of bytes, read the "total log channels" from it and return it as a usable uint.
        /// </summary>
        /// <param name="rawSectorData"></param> Raw bytes array (pre-conversion)
        private uint GetTotalLogChannels(ref byte[] rawSectorData)
        {
            // Header bytes 14..17: total memory count, little-endian; it decides both how many
            // memories are read and where events start.
            return (uint)(rawSectorData[17] << 24) + (uint)(rawSectorData[16] << 16) + (uint)(rawSectorData[15] << 8) + rawSectorData[14];
        }

        /// <summary>
        /// Given an array of bytes, count worth of data and a starting point, convert the numerous TFTLogMemory objects and store them in sectorToAdd .NET collection.
        /// </summary>
        /// <param name="sectorToAdd"></param> rfc FillSectorData local variable.
        /// <param name="rawSectorData"></param> Array of bytes with log memories
        /// <param name="startingPoint"></param> Location in array of bytes to start reading information from.
        /// <param name="count"></param> The amount of LogMemories stored in the byte array
        private void FillLogMemoryCollection(TFTLogSector sectorToAdd, ref byte[] rawSectorData, long startingPoint, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Memories are packed back to back at 18-byte stride from startingPoint.
                TFTLogMemory tempMemory = ReadLogMemory(ref rawSectorData, i * TFTLogMemory.ByteLength + startingPoint);
                sectorToAdd.LogMemoryCollection.Add(tempMemory);
            }
        }

        /// <summary>
        /// Given an array of bytes and a starting point within that array, convert the 18 following bytes into a TFTLogMemory object
        /// </summary>
        /// <param name="rawSectorData"></param> Sector byte array, factually a sector of memory split into LogMemory TFTLogTimeDate etc
        /// <param name="startingPoint"></param> Index into the rawSectorData array
        private TFTLogMemory ReadLogMemory(ref byte[] rawSectorData, long startingPoint)
        {
            // Memory layout: channel 0..1, count 2..3, value 4..7 little-endian, status 8, byte 9
            // not read, time and date 10..17.
            ushort channelID  = (ushort)((rawSectorData[startingPoint + 1] << 8) | rawSectorData[startingPoint]);
            ushort channelCount = (ushort)((rawSectorData[startingPoint + 3] << 8) | rawSectorData[startingPoint + 2]);
            uint   value      = (uint)((rawSectorData[startingPoint + 7] << 24) | (rawSectorData[startingPoint + 6]) << 16) | (uint)(rawSectorData[startingPoint + 5] << 8) | rawSectorData[startingPoint + 4];
            byte   status     = rawSectorData[startingPoint + 8];
            TFTLogTimeDate timeDate = new TFTLogTimeDate
            {
                Year        = rawSectorData[startingPoint + 10],
                Month       = rawSectorData[startingPoint + 11],
                Day         = rawSectorData[startingPoint + 12],
                Hour        = rawSectorData[startingPoint + 13],
                Minute      = rawSectorData[startingPoint + 14],
                Second      = rawSectorData[startingPoint + 15],
                CentiSecond = rawSectorData[startingPoint + 16],
                TimeValid   = rawSectorData[startingPoint + 17]
            };

            return new TFTLogMemory(channelID, channelCount, value, status, timeDate);
        }


        /// <summary>
        /// Given an array of bytes and a starting point within the array, consume the data following the starting point into many EventInfo object
        /// </summary>
        private void FillEventCollection(TFTLogSector sectorToAdd, ref byte[] rawSectorData, long startingPoint)
        {
            // Every 16-byte slot to the end of the sector is decoded; empty slots are dropped by
            // EventInfoValid.
            long eventInfoCount = (rawSectorData.Length - startingPoint) / EventInfo.ByteLength;
            for (long i = 0; i < eventInfoCount; i++)
            {
                EventInfo tempEvent = FillEventInfo(ref rawSectorData, i * EventInfo.ByteLength + startingPoint);
                if (EventInfoValid(tempEvent))
                {
                    sectorToAdd.EventCollection.Add(tempEvent);
                }
            }
        }

        /// <summary>
        /// Given an array of bytes and a starting point within that array, convert the 16 following bytes into an EventInfo object
        /// </summary>
        /// <param name="rawSectorData"></param> Sector byte array, factually a sector of memory split into LogMemory TFTLogTimeDate etc
        /// <param name="startingPoint"></param> Index into the rawSectorData array
        private EventInfo FillEventInfo(ref byte[] rawSectorData, long startingPoint)
        {
            // Event layout: time and date 0..7, state 8..9, process value 10..13 little-endian,
            // trigger counter 14, index 15.
            TFTLogTimeDate timeDate = new TFTLogTimeDate
            {
                Year        = rawSectorData[startingPoint],
                Month       = rawSectorData[startingPoint + 1],
                Day         = rawSectorData[startingPoint + 2],
                Hour        = rawSectorData[startingPoint + 3],
                Minute      = rawSectorData[startingPoint + 4],
                Second      = rawSectorData[startingPoint + 5],
                CentiSecond = rawSectorData[startingPoint + 6],
                TimeValid   = rawSectorData[startingPoint + 7]
            };

            ushort stateValue     = (ushort)((rawSectorData[startingPoint + 9] << 8) | rawSectorData[startingPoint + 8]);
            uint   processValue   = (uint)((rawSectorData[startingPoint + 13] << 24) | (rawSectorData[startingPoint + 12] << 16) | (rawSectorData[startingPoint + 11] << 8) | rawSectorData[startingPoint + 10]);
            byte   triggerCounter = rawSectorData[startingPoint + 14];
            byte   index          = rawSectorData[startingPoint + 15];

            return new EventInfo(timeDate, stateValue, processValue, triggerCounter, index);
        }

        /// <summary>
        /// Given a log stream described by logFileStream, return the original position of log data after setup information
        /// </summary>
        /// <param name="logFileStream"></param> Stream containing log information
        private int GetLogDataPosition(ref FileStream logFileStream)
        {
            logFileStream.Position = 0xA4;
            byte[] tempValues = new byte[4];
            logFileStream.Read(tempValues, 0, 4);
            return (tempValues[3] << 24) | (tempValues[2] << 16) | (tempValues[1] << 8) | tempValues[0];
        }

        private long GetLogDataPosition(long fileStartPosition)
        {
            // Sector data follows the 80-byte file header and SetupSize bytes of setup.
            return fileStartPosition + _currentFileHeader.SetupSize + LogFileHeader.ByteLength;
        }


        /// <summary>
        /// Given a log stream described by logStream, return the setup version number
        /// </summary>
        /// <param name="logStream"></param> Filestream that contains log header 
        /// <param name="setUpStartPosition"></param> position within the filestream of the start of the setup structure
        private int GetLogSetupVersion(ref FileStream logStream, long setUpStartPosition)
        {

            logStream.Position = setUpStartPosition;
            // Setups smaller than 56756 bytes carry no version word and are treated as version 1
            // without reading the stream.
            if (_currentFileHeader.SetupSize < 56756)
            {
                return 1;
            }
            // Otherwise the first two setup bytes are the version, little-endian.
            return logStream.ReadByte() | (logStream.ReadByte() << 8);
        }

        private long GetLogSetupDataStartPoint(int setupVersion, long setupStartPosition)
        {
            long logSetupStartPosition = setupStartPosition;
            switch (setupVersion)
            {
                case 1:
                    return logSetupStartPosition;
                case 2:
                    logSetupStartPosition += 2;
                    return logSetupStartPosition;
                // -1 for unknown versions; ReadLogFile rejects versions above 2 before this is
                // reached.
                default:
                    return -1;
            }
        }

        private bool EventInfoValid(EventInfo eventToCheck)
        {
            // The AND of all eight bytes equals 0xFF only when every byte is 0xFF, i.e. an erased
            // slot, which is skipped.
            if ((0xFF & eventToCheck.EventTimeDate.Year & eventToCheck.EventTimeDate.Month & eventToCheck.EventTimeDate.Day & eventToCheck.EventTimeDate.Hour & eventToCheck.EventTimeDate.Minute & eventToCheck.EventTimeDate.Second & eventToCheck.EventTimeDate.CentiSecond & eventToCheck.EventTimeDate.TimeValid) == 0xFF)
            {
                return false;
            }
            return true;
        }


        private bool SectorValid(ref byte[] logSector)
        {
            int FFCount = 0;
            // Only the 18 header bytes are checked; a header of all 0xFF marks an erased sector.
            for (int i = 0; i < 18; i++)
            {
                if (logSector[i] == 0xFF)
                {
                    FFCount++;
                }
            }

            if (FFCount == 18)
            {
                return false;
            }
            return true;
        }
    }
}
