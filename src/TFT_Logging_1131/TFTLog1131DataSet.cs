/*
 * Loads a logger file from disk and decodes it into a channel setup and a list of data sectors
 * with their events. ReadLogFile drives the sequence: the file header supplies the setup size, and
 * the setup version fixes where the channel records begin. The records fill
 * CurrentLogSetup.Channels, a start header and its item headers are read from a fixed offset, and
 * the data area is then cut into sectors and decoded into CurrentLogData. Sector and event
 * decoding read the start header's date and the item header count, so both must be loaded before
 * PopulateTFTLog runs. Most multi-byte fields are little-endian.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;

namespace FirmwareTool.TFT_Logging_1131
{
    class TFTLog1131DataSet
    {
        string _currentFile;

        /// <summary>
        /// Each of these holds the result of the latest read and is replaced or refilled by the
        /// Populate methods.
        /// </summary>
        private LogFileHeader _currentFileHeader = new LogFileHeader();
        private TFTLog1131Setup _currentLogSetup = new TFTLog1131Setup();
        private TFTLog1131Data _currentLogData = new TFTLog1131Data();
        private LogFile1131StartHeader _currentFile1131StartHeader =
            new LogFile1131StartHeader();
        /// <summary>
        /// Fixed room for 120 item headers, matching the loop limit in PopulateTFT1131HeaderLog.
        /// Only the first NrOfLogFile1131ItemHeader slots hold headers from the current file.
        /// </summary>
        public LogFile1131ItemHeader[] _currentFile1131ItemHeader =
            new LogFile1131ItemHeader[120];

        /// <summary>
        /// Set only when the item headers' value spans add up to the start header's item count.
        /// FillSectorData multiplies it by 58 bytes to size the header block inside sector 1.
        /// </summary>
        public int NrOfLogFile1131ItemHeader = 0;

        public TFTLog1131Data CurrentLogData
        {
            get { return _currentLogData; }
        }

        /// <summary>
        /// Holds the current channel log setup.
        /// </summary>
        public TFTLog1131Setup CurrentLogSetup
        {
            get { return _currentLogSetup; }
        }

        public string CurrentFile
        {
            get { return _currentFile; }
            // Assigned only at the end of a successful ReadLogFile, so it keeps its earlier value
            // (null at first) when loading fails.
            private set { _currentFile = value; }
        }

        /// <summary>
        /// Initializes objects and loads specified log file.
        /// </summary>
        /// <param name="logFileLocation"></param>
        public TFTLog1131DataSet(string logFileLocation)
        {
            // The bool result is discarded; callers can check CurrentFile, which stays null if
            // this first read fails.
            ReadLogFile(logFileLocation);
        }

        /// <summary>
        /// Reads in log file from specified log file location.
        /// </summary>
        /// <param name="logFileLocation"></param>
        /// <returns></returns>
        public bool ReadLogFile(string logFileLocation)
        {
            FileStream logFileStream;
            try
            {
                // A failure to open, such as a missing file or denied access, is written to the
                // console and reported as false before any state changes.
                logFileStream = new FileStream(logFileLocation, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

            // Must run first, because SetupSize from this header drives both the version decision
            // and the data position.
            PopulateTFTLogFileHeader(ref logFileStream, 0);

            long iStart = LogFileHeader.ByteLength;
            // The setup begins right after the fixed-length file header.
            int iRet = GetLogSetupVersion(ref logFileStream, iStart);

            // Only versions 1 and 2 have a setup start point.
            if (iRet > 2 || iRet < 1)
            {
                logFileStream.Close();
                return false;
            }

            // A version 1 setup starts at iStart; a version 2 setup starts 2 bytes later, after
            // its version word.
            long logSetupDataStartPoint = GetLogSetupDataStartPoint(iRet, iStart);

            // The entry count read at this position decides how many channel records are parsed.
            PopulateTFTLogSetup(ref logFileStream, logSetupDataStartPoint, logSetupDataStartPoint);

            // Data starts after the file header plus SetupSize bytes of setup, counted from file
            // offset 0.
            long logDataPosition = GetLogDataPosition(0);


            // Must run before PopulateTFTLog. Event validation compares timestamps with this start
            // header's date, and the sector 1 layout depends on the item header count set here.
            PopulateTFT1131HeaderLog(ref logFileStream, 56792);
            PopulateTFTLog(ref logFileStream, logDataPosition);

            logFileStream.Close();
            CurrentFile = logFileLocation;
            return true;

        }

        /// <summary>
        /// Reads log file setup from specified log file location.
        /// </summary>
        /// <param name="logFileLocation"></param>
        public void ReadLogSetup(string logFileLocation)
        {
            FileStream logFileStream;
            try
            {
                logFileStream = new FileStream(logFileLocation, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return;
            }

            // Treats the file as beginning directly with the 2-byte entry count, with no file
            // header or version word in front.
            PopulateTFTLogSetup(ref logFileStream, 0, logFileStream.Length);

            logFileStream.Close();
        }

        /// <summary>
        /// Populates log header from specified data stream.
        /// </summary>
        /// <param name="logFileStream"></param>
        /// <param name="startingPoint"></param>
        private long PopulateTFT1131HeaderLog(ref FileStream logFileStream, long startingPoint)
        {
            // Returned as startingPoint unless the item header loop reaches the start header's
            // item count.
            long kStart = startingPoint;
            long position;

            logFileStream.Position = startingPoint;
            byte[] headerData = new byte[LogFile1131StartHeader.ByteLength];
            logFileStream.Read(headerData, 0, LogFile1131StartHeader.ByteLength);
            // A fresh object replaces the previous one, so date fields from an earlier file do not
            // carry over.
            _currentFile1131StartHeader = new LogFile1131StartHeader();

            //SeqNr (2 bytes)
            position = 0;
            // Bytes 0-1, low byte first: 0x05 0x00 gives 5.
            _currentFile1131StartHeader.SeqNr = (UInt16)(headerData[position + 1] << 8 |
                headerData[position]);

            //iNrOfItems (4 bytes)
            position = 2;
            // Bytes 2-5, little-endian. This total number of values is what the item header loop
            // counts towards.
            _currentFile1131StartHeader.NrOfItems = (UInt32)(headerData[position + 3] << 24 |
                headerData[position + 2] << 16 |
                headerData[position + 1] << 8 |
                headerData[position]);

            //cCurTimeDate (7 bytes)
            position = 6;
            // Date and time bytes 6-11 are stored as decimal text, so byte 0x18 becomes "24".
            // LookForDate and EventInfoValid turn them back into bytes with Convert.ToByte.
            _currentFile1131StartHeader.TimeDate.Year = Convert.ToString(headerData[position]);
            _currentFile1131StartHeader.TimeDate.Month = Convert.ToString(headerData[position + 1]);
            _currentFile1131StartHeader.TimeDate.Day = Convert.ToString(headerData[position + 2]);
            _currentFile1131StartHeader.TimeDate.Hour = Convert.ToString(headerData[position + 3]);
            _currentFile1131StartHeader.TimeDate.Minute = Convert.ToString(headerData[position + 4]);
            _currentFile1131StartHeader.TimeDate.Second = Convert.ToString(headerData[position + 5]);


            //after getting the headerData, seek when the start of the log item header
            position = startingPoint + position + 8;
            // position was 6 here, so the item headers start 14 bytes after startingPoint, past
            // the 8-byte time field that began at offset 6.
            int itemsCount = (int)_currentFile1131StartHeader.NrOfItems;
            int valueCount = 0;
            //go through the log item header until all items are read
            for (int headerItemCount = 0; headerItemCount < 120; headerItemCount++)
            {
                // Each pass reads a fixed-length header followed by a fixed-length name, so
                // position advances by ByteLength plus ByteLengthStr per item.
                logFileStream.Position = position;

                LogFile1131ItemHeader logHeader = new LogFile1131ItemHeader();
                byte[] header = new byte[LogFile1131ItemHeader.ByteLength];

                logFileStream.Read(header, 0, LogFile1131ItemHeader.ByteLength);
                int offset = 0;
                // Header layout: index at 0-1 little-endian; array start, array end, decimal count
                // and type at 2-5; deviation at 6-7 little-endian.
                logHeader.usIndexNr = (UInt16)(header[offset + 1] << 8 |
                    header[offset]);

                offset = 2;
                logHeader.nArrayStart = header[offset];
                logHeader.nArrayEnd = header[offset + 1];
                logHeader.nNrOfDec = header[offset + 2];
                logHeader.nType = header[offset + 3];
                offset = 6;
                logHeader.Deviation = (UInt16)(header[offset + 1] << 8 |
                    header[offset]);

                position += LogFile1131ItemHeader.ByteLength;

                logFileStream.Position = position;
                byte[] varname = new byte[LogFile1131ItemHeader.ByteLengthStr];
                logFileStream.Read(varname, 0, LogFile1131ItemHeader.ByteLengthStr);
                // The raw name bytes are stored without decoding.
                logHeader.VarName.TextArray = varname;

                _currentFile1131ItemHeader[headerItemCount] = logHeader;

                position += LogFile1131ItemHeader.ByteLengthStr;

                // Each header covers nArrayEnd - nArrayStart + 1 values, so a header spanning 0..2
                // adds 3.
                valueCount += (logHeader.nArrayEnd - logHeader.nArrayStart + 1);

                // With NrOfItems 5 and spans 0..2 and 0..1, the loop stops after the second header
                // and sets NrOfLogFile1131ItemHeader to 2. If 120 headers never reach the count,
                // the field keeps its earlier value.
                if (valueCount >= itemsCount)
                {
                    NrOfLogFile1131ItemHeader = headerItemCount + 1;
                    kStart = position;
                    break;
                }


            }
            // Position just after the last header's name, or startingPoint when the count was not
            // reached.
            return kStart;
        }

        /// <summary>
        /// Populates log file header from specified data stream.
        /// </summary>
        /// <param name="logFileStream"></param>
        /// <param name="startingPoint"></param>
        private void PopulateTFTLogFileHeader(ref FileStream logFileStream, int startingPoint)
        {
            // startingPoint is 0 from ReadLogFile. Only bytes 52-55 of the header are decoded.
            logFileStream.Position = startingPoint;
            byte[] headerData = new byte[LogFileHeader.ByteLength];
            logFileStream.Read(headerData, 0, LogFileHeader.ByteLength);
            _currentFileHeader = new LogFileHeader();
            // Little-endian: bytes 52-55 of 10 00 01 00 give 0x00010010, that is 65552.
            _currentFileHeader.SetupSize = (uint)headerData[55] << 24 |
                (uint)headerData[54] << 16 |
                (uint)headerData[53] << 8 |
                headerData[52];
        }

        /// <summary>
        /// Populates log setup object from specified data stream.
        /// </summary>
        /// <param name="logFileStream"></param>
        /// <param name="startingPoint"></param>
        /// <param name="logSetupSize"></param>
        private void PopulateTFTLogSetup(ref FileStream logFileStream, long startingPoint, long logSetupSize)
        {
            long kStart = startingPoint;
            // Clearing raises CountChanged, which resets the setup's ByteLength before new records
            // are added.
            _currentLogSetup.Channels.Clear();

            logFileStream.Position = kStart;
            // Two ReadByte calls assemble the entry count, low byte first.
            ushort usEntries = (ushort)logFileStream.ReadByte();
            usEntries = (ushort)(usEntries | (logFileStream.ReadByte() << 8));
            _currentLogSetup.ValidEntries = usEntries;
            kStart += SIZEOF.USHORT;


            byte[] channelInfoData =
                new byte[LoggingChannelInfo.ByteLength * usEntries];
            // Reads 32 bytes per entry in one block, so 3 entries take 96 bytes.
            logFileStream.Read(channelInfoData, 0, LoggingChannelInfo.ByteLength * usEntries);

            // Records are parsed from offset 0 of this in-memory block, not from a file offset.
            PopulateLoggingChannelInfoCollection(ref channelInfoData, 0, usEntries);
        }

        /// <summary>
        /// Retrieves valid entries from log setup data.
        /// </summary>
        /// <param name="rawSetupData"></param>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private UInt16 GetSetupValidEntries(ref byte[] rawSetupData, long startingPoint)
        {
            // Same little-endian decoding as the count read in PopulateTFTLogSetup, but from a
            // buffer.
            return ((ushort)(rawSetupData[startingPoint + 1] << 8 |
                rawSetupData[startingPoint]));
        }

        /// <summary>
        /// Retrieves each log setup data from raw setup data.
        /// </summary>
        /// <param name="rawSetupData"></param>
        /// <param name="startingPoint"></param>
        /// <param name="validEntries"></param>
        private void PopulateLoggingChannelInfoCollection(ref byte[] rawSetupData, long startingPoint, ushort validEntries)
        {
            // Records sit back to back in 32-byte slots. Channels.Add skips a record whose
            // ChannelIndex repeats or that arrives after 800 are stored, and its result is not
            // checked here.
            long kStart = startingPoint;
            for (ushort i = 0; i < validEntries; i++)
            {
                _currentLogSetup.Channels.Add(PopulateLoggingChannelInfo(ref rawSetupData, kStart));
                kStart += LoggingChannelInfo.ByteLength;
            }
        }

        /// <summary>
        /// Retrieves log setup data.
        /// </summary>
        /// <param name="rawSetupData"></param>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private LoggingChannelInfo PopulateLoggingChannelInfo(ref byte[] rawSetupData, long startingPoint)
        {
            LoggingChannelInfo logChanInfo = new LoggingChannelInfo();
            long kStart = startingPoint;

            // Fields are read in order: index, 3-byte channel type, trigger, trigger delta, stat
            // index, limit type, then the tag. The caller still advances a full 32 bytes per
            // record.
            logChanInfo.ChannelIndex = ((ushort)(rawSetupData[kStart + 1] << 8 |
                rawSetupData[kStart]));

            kStart += SIZEOF.USHORT;

            logChanInfo.Number = PopulateChannelType(ref rawSetupData, kStart);

            // The channel type takes exactly the three bytes read by PopulateChannelType.
            kStart += 3;

            logChanInfo.Trigger = rawSetupData[kStart]; //charTrigger

            kStart += SIZEOF.CHAR;

            // Little-endian, like ChannelIndex.
            logChanInfo.TriggerDelta = ((ushort)(rawSetupData[kStart + 1] << 8 |
                rawSetupData[kStart])); //uiTriggerDelta
            kStart += SIZEOF.USHORT;

            logChanInfo.StatIndex = rawSetupData[kStart]; //ucStat_Index
            kStart += SIZEOF.CHAR;

            logChanInfo.LimitType = rawSetupData[kStart];
            kStart += SIZEOF.CHAR;

            logChanInfo.Tag = PopulateChannelTag(ref rawSetupData, kStart);
            kStart += ChannelTag.ByteLength;

            return logChanInfo;
        }

        /// <summary>
        /// Retrieves log channel type.
        /// </summary>
        /// <param name="rawSetupData"></param>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private ChannelType PopulateChannelType(ref byte[] rawSetupData, long startingPoint)
        {
            // Processor, board and channel numbers come from three consecutive bytes.
            return new ChannelType
            {
                ProcessorNumber = rawSetupData[startingPoint],
                BoardNumber = rawSetupData[startingPoint + 1],
                ChannelNumber = rawSetupData[startingPoint + 2]
            };
        }

        /// <summary>
        /// Retrieves log channel tag.
        /// </summary>
        /// <param name="rawSetupData"></param>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private ChannelTag PopulateChannelTag(ref byte[] rawSetupData, long startingPoint)
        {
            // Copies ChannelTag.ByteLength bytes, then builds one ushort from each byte pair.
            ChannelTag tag = new ChannelTag();
            long kStart = startingPoint;

            byte[] tagArray = new byte[ChannelTag.ByteLength];
            ushort[] usTextArray = new ushort[ChannelTag.ByteLength / SIZEOF.USHORT];
            for (int i = 0; i < tagArray.Length; i++)
            {
                tagArray[i] = rawSetupData[kStart + i];
            }

            for (int i = 0; i < usTextArray.Length; i++)
            {
                // Each pair is combined with a bitwise OR of the two bytes, neither shifted, so
                // 0x41 and 0x00 give 0x41.
                usTextArray[i] = (ushort)(tagArray[i * 2 + 1] | tagArray[i * 2]);
            }

            tag.TextArray = usTextArray;

            return tag;
        }

        /// <summary>
        /// Populates log object from specified data stream.
        /// </summary>
        /// <param name="logFileStream"></param>
        /// <param name="logDataPosition"></param>
        private void PopulateTFTLog(ref FileStream logFileStream, long logDataPosition)
        {
            logFileStream.Position = logDataPosition;

            // Integer division drops a trailing partial sector, so two and a half sectors' worth
            // of bytes yields 2.
            int logSectors = (int)((logFileStream.Length - logDataPosition) / TFTLog1131Sector.SectorSize);
            LinkedList<byte[]> tempList = new LinkedList<byte[]>();
            for (int i = 0; i < logSectors; i++)
            {
                // A new buffer is allocated per sector because each array is kept in tempList.
                byte[] logSector = new byte[TFTLog1131Sector.SectorSize];
                logFileStream.Read(logSector, 0, TFTLog1131Sector.SectorSize);
                // Sectors whose first 14 bytes are all 0xFF are skipped, and the stream still
                // moves past them.
                if (SectorValid(ref logSector))
                {
                    tempList.AddLast(logSector);
                }
            }

            // Old sectors are cleared only after all reads finish. The kept sectors are then
            // decoded in file order.
            _currentLogData.LogSectors.Clear();
            FillSectorCollection(tempList);
        }

        /// <summary>
        /// Retrieves information from log sectors.
        /// </summary>
        /// <param name="sectorInformation"></param>
        /// <param name="sectorCount"></param>
        private void FillSectorCollection(ref byte[][] sectorInformation, int sectorCount)
        {
            // Decodes the first sectorCount arrays of the jagged array, in order.
            for (int i = 0; i < sectorCount; i++)
            {
                TFTLog1131Sector sectorToAdd = FillSectorData(sectorInformation[i]);
                _currentLogData.LogSectors.Add(sectorToAdd);
            }
        }

        /// <summary>
        /// Decodes each raw sector in list order and appends it to CurrentLogData.
        /// </summary>
        private void FillSectorCollection(System.Collections.Generic.LinkedList<byte[]> sectorInformation)
        {
            foreach (byte[] arr in sectorInformation)
            {
                TFTLog1131Sector sectorToAdd = FillSectorData(arr);
                _currentLogData.LogSectors.Add(sectorToAdd);
            }
        }

        /// <summary>
        /// Retrieves the sector's information.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private TFTLog1131Sector FillSectorData(byte[] rawSectorData)
        {
            TFTLog1131Sector sectorToAdd = new TFTLog1131Sector();

            // Sector header: sequence number at 0-1, item count at 2-5 and timestamp at 6-13, 14
            // bytes in all, which is why addedValues starts at 14.
            sectorToAdd.SequenceNumber = GetSectorSequenceNumber(ref rawSectorData);
            sectorToAdd.CurTimeDate = GetHeaderTimeDate(ref rawSectorData, 6);

            // A sector whose header Day, Year and Minute are all zero is treated as having no
            // header timestamp, and 34 more bytes are skipped before its records.
            bool isFollowingheader = true;
            if (sectorToAdd.CurTimeDate.Day == 0
                && sectorToAdd.CurTimeDate.Year == 0
                && sectorToAdd.CurTimeDate.Minute == 0)
            {
                isFollowingheader = false;
            }

            
            uint uiNrOfItems = GetNrOfItemsCount1131(ref rawSectorData);

            int AllItemsCount = 0; //track if this event will provide the log item header and the 1131 values
            long addedValues = 14;
            // Sector 1 with a header also holds the start header and the item headers. Their size
            // (58 bytes per item header plus the start header) is grown by (SectorSize - size) %
            // 14, so the space left after the block is a whole number of 14-byte records. With 2
            // item headers the block is 116 bytes plus the start header, plus that remainder.
            if ((sectorToAdd.SequenceNumber == 1) && isFollowingheader) //will now track the 1131 IL variables
            {
                
                int ilItemsLength = NrOfLogFile1131ItemHeader * 58;
                
                ilItemsLength = ilItemsLength + LogFile1131StartHeader.ByteLength;
                int last14ByteMemSize = (TFTLog1131Sector.SectorSize - ilItemsLength) % 14;
                ilItemsLength = ilItemsLength + last14ByteMemSize;
                addedValues += ilItemsLength;
                // Only in this case does FillEventCollection get a nonzero item count, which
                // triggers its realignment step.
                AllItemsCount = (int)uiNrOfItems;
            }

            if (isFollowingheader == false)
            {
                addedValues += 34;
            }

            FillEventCollection(sectorToAdd, ref rawSectorData, addedValues, AllItemsCount);

            return sectorToAdd;
        }

        /// <summary>
        /// Retrieves sequence number from log sector.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private ushort GetSectorSequenceNumber(ref byte[] rawSectorData)
        {
            // Sequence number: bytes 0-1, low byte first.
            return (ushort)((rawSectorData[1] << 8) | rawSectorData[0]);
        }

        /// <summary>
        /// Retrieves number of logged items from log sector.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private UInt32 GetNrOfItemsCount1131(ref byte[] rawSectorData)
        {
            // Bytes 2-5, little-endian. FillSectorData passes this as the record index at which
            // FillEventCollection realigns.
            return (uint)rawSectorData[5] << 24 |
                (uint)rawSectorData[4] << 16 |
                (uint)rawSectorData[3] <<8 |
                rawSectorData[2];
        }

        /// <summary>
        /// Retrieves log's date and time.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private TFTLogTimeDate GetHeaderTimeDate(ref byte[] rawSectorData, int startingPoint)
        {
            // Eight consecutive bytes in order: year, month, day, hour, minute, second,
            // centisecond and validity flag. FillSectorData passes offset 6.
            return new TFTLogTimeDate
            {
                Year = rawSectorData[startingPoint],
                Month = rawSectorData[startingPoint + 1],
                Day = rawSectorData[startingPoint + 2],
                Hour = rawSectorData[startingPoint + 3],
                Minute = rawSectorData[startingPoint + 4],
                Second = rawSectorData[startingPoint + 5],
                CentiSecond = rawSectorData[startingPoint + 6],
                TimeValid = rawSectorData[startingPoint + 7]
            };
        }

        /// <summary>
        /// Retrieves alarm log channel count from log sector.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private uint GetAlarmLogChannelCount(ref byte[] rawSectorData)
        {
            // Reads the same bytes 2-5 as GetNrOfItemsCount1131.
            return (uint)(rawSectorData[5] << 24 |
                rawSectorData[4] << 16 |
                rawSectorData[3] << 8 |
                rawSectorData[2]);
        }

        /// <summary>
        /// Retrieves alarm log CRC from log sector.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private ushort GetAlarmLogCRC(ref byte[] rawSectorData)
        {
            // Bytes 6-7, little-endian.
            return (ushort)(rawSectorData[7] << 8 |
                rawSectorData[6]);
        }

        /// <summary>
        /// Retrieves event log channel count from log sector.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private uint GetEventLogChannelCount(ref byte[] rawSectorData)
        {
            return (ushort)(rawSectorData[11] << 24 |
                rawSectorData[10] << 16 |
                rawSectorData[9] << 8 |
                rawSectorData[8]);
        }

        /// <summary>
        /// Retrieves event log CRC from log sector.
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <returns></returns>
        private ushort GetEventLogCRC(ref byte[] rawSectorData)
        {
            // Bytes 12-13 with byte 12 as the high byte, the reverse of the other fields here.
            return (ushort)(rawSectorData[12] << 8 |
                rawSectorData[13]);
        }

        private uint GetTotalLogChannels(ref byte[] rawSectorData)
        {
            // Bytes 14-17, little-endian.
            return (uint)rawSectorData[17] << 24 |
                (uint)rawSectorData[16] << 16 |
                (uint)rawSectorData[15] << 8 |
                rawSectorData[14];
        }

        /// <summary>
        /// Reads count consecutive 14-byte records from startingPoint. The caller must keep
        /// startingPoint + 14 * count within the buffer.
        /// </summary>
        private void FillLogMemoryCollection(TFTLog1131Sector sectorToAdd, ref byte[] rawSectorData, long startingPoint, int count)
        {
            for (int i = 0; i < count; i++)
            {
                TFTLog1131Memory logItem = ReadLogMemory(
                    ref rawSectorData, (i * 14) + startingPoint);

                sectorToAdd.LogMemoryCollection.Add(logItem);
            }
        }

        /// <summary>
        /// Reads log memory
        /// </summary>
        /// <param name="rawSectorData"></param>
        /// <param name="startingPoint"></param>
        /// <returns></returns>
        private TFTLog1131Memory ReadLogMemory(ref byte[] rawSectorData, long startingPoint)
        {
            // Record layout shared with FillEventInfo: an 8-byte timestamp, the index at 8-9
            // little-endian and the value at 10-13 little-endian.
            TFTLogTimeDate time = new TFTLogTimeDate
            {
                Year = rawSectorData[startingPoint],
                Month = rawSectorData[startingPoint + 1],
                Day = rawSectorData[startingPoint + 2],
                Hour = rawSectorData[startingPoint + 3],
                Minute = rawSectorData[startingPoint + 4],
                Second = rawSectorData[startingPoint + 5],
                CentiSecond = rawSectorData[startingPoint + 6],
                TimeValid = rawSectorData[startingPoint + 7]
            };
            UInt16 memIndex = (ushort)(rawSectorData[startingPoint + 9] << 8 |
                rawSectorData[startingPoint + 8]);
            // The plain value is replaced when two value bytes in certain positions are nonzero
            // and the others zero; those two bytes are then read as a 16-bit number.
            int memValue = (rawSectorData[startingPoint + 13] << 24 |
                rawSectorData[startingPoint + 12] << 16 |
                rawSectorData[startingPoint + 11] << 8 |
                rawSectorData[startingPoint + 10]);

            //a hack to get valid value from three 0's
            if (rawSectorData[startingPoint + 10] == 0) //10
            {
                if (rawSectorData[startingPoint + 11] == 0) //11
                {
                    if (rawSectorData[startingPoint + 12] != 0 // not 12
                        && rawSectorData[startingPoint + 13] != 0) //13
                    {
                        // Bytes 10-13 of 00 00 34 12 give 0x1234 (4660) here instead of
                        // 0x12340000.
                        memValue = (rawSectorData[startingPoint + 13] << 8 |
                            rawSectorData[startingPoint + 12]);
                    }
                }
            }
            else if (rawSectorData[startingPoint + 11] == 0)
            {
                if (rawSectorData[startingPoint + 12] == 0)
                {
                    if (rawSectorData[startingPoint + 10] != 0 // not 10
                        && rawSectorData[startingPoint + 13] != 0) // not 13
                    {
                        // Bytes 10-13 of 12 00 00 34 give 0x1234, with byte 10 as the high byte.
                        memValue = (rawSectorData[startingPoint + 10] << 8 |
                            rawSectorData[startingPoint + 13]);
                    }
                }
            }
            else if (rawSectorData[startingPoint + 11] == 0)
            {
                if (rawSectorData[startingPoint + 13] == 0)
                {
                    if (rawSectorData[startingPoint + 10] != 0 // not 10
                        && rawSectorData[startingPoint + 12] != 0) // not 12
                    {
                        memValue = (rawSectorData[startingPoint + 10] << 8 |
                            rawSectorData[startingPoint + 12]);
                    }
                }
            }
            else if (rawSectorData[startingPoint + 10] == 0
                && rawSectorData[startingPoint + 12] == 0
                && rawSectorData[startingPoint + 11] != 0 // not 11
                && rawSectorData[startingPoint + 13] != 0) // not 13
            {
                memValue = (rawSectorData[startingPoint + 11] << 8 |
                    rawSectorData[startingPoint + 13]);
            }
            
            return new TFTLog1131Memory(memIndex, memValue, time);
        }

        /// <summary>
        /// Retrieves event object from sector.
        /// </summary>
        /// <param name="sectorToAdd"></param>
        /// <param name="rawSectorData"></param>
        /// <param name="startingPoint"></param>
        private void FillEventCollection(
            TFTLog1131Sector sectorToAdd, 
            ref byte[] rawSectorData, 
            long startingPoint,
            int iAllItems)
        {
            // Walks the sector in 14-byte steps from startingPoint and shifts by skipValues
            // whenever a record is out of line. Events with a plausible date are appended to the
            // sector's EventCollection.
            long iLookThis = 0;
            long skipValues = 0;
            // Upper bound on records; the SectorSize checks below end the loop earlier once shifts
            // push reads past the end.
            long nrOfEvents = (rawSectorData.Length - startingPoint) / 14;
            long trackValuesHeldEvent = 0;
            for (long i = 0; i < nrOfEvents; i++)
            {
                // At record iAllItems, skipValues is replaced, not added to, by (SectorSize -
                // 14*(iAllItems+1)) % 14. While that difference is nonnegative, this equals
                // SectorSize % 14.
                if ((iAllItems > 0) && (iAllItems == i))
                {
                    iLookThis = 14;
                    iLookThis = iLookThis + (iAllItems * 14);
                    skipValues = (TFTLog1131Sector.SectorSize - (int)iLookThis) % 14; //remainder would be the 14byte memory
                }
                // Offset of record i after all shifts so far.
                iLookThis = (i * 14) + startingPoint + skipValues;

                if ((iLookThis + 14) > TFTLog1131Sector.SectorSize)
                {
                    break;
                }
                EventInfo1131 eventToAdd = FillEventInfo(ref rawSectorData, iLookThis);               
                // Validity 0 (all-0xFF timestamp) adds nothing and 1 (all zero) is counted. 2
                // (implausible date) forces a search, and 3 (plausible) is kept unless all-zero
                // records came just before it.
                int iValidity = EventInfoValid(eventToAdd);
                if (iValidity > 2)
                {
                    // After one or more all-zero records, the record is realigned at the next
                    // plausible date rather than taken as read.
                    if (trackValuesHeldEvent > 0)
                    {
                        // The shift is added to skipValues, so every later record is read from the
                        // realigned position; a match 3 bytes ahead moves all following offsets by
                        // 3.
                        long lastFoundPos = LookForDate(ref rawSectorData, iLookThis);
                        skipValues = skipValues + lastFoundPos;
                        trackValuesHeldEvent = 0;
                        // When no date is found, LookForDate returns a shift that runs past the
                        // sector, so this check ends decoding.
                        if ((iLookThis + lastFoundPos + 14) > TFTLog1131Sector.SectorSize)
                        {
                            break;
                        }
                        EventInfo1131 ILValue = FillEventInfo(ref rawSectorData, iLookThis + lastFoundPos);
                        sectorToAdd.EventCollection.Add(ILValue);
                    }
                    else
                    {
                        sectorToAdd.EventCollection.Add(eventToAdd);
                    }
                }
                else if (iValidity == 1)
                {
                    trackValuesHeldEvent++;
                }
                else if (iValidity == 2)
                {
                    // Same realignment as above, done for any record with an implausible date.
                    long lastFoundPos = LookForDate(ref rawSectorData,
                        iLookThis);
                    skipValues = skipValues + lastFoundPos;
                    trackValuesHeldEvent = 0;
                    if ((iLookThis + lastFoundPos + 14) > TFTLog1131Sector.SectorSize)
                    {
                        break;
                    }

                    EventInfo1131 ILValue = FillEventInfo(ref rawSectorData, iLookThis + lastFoundPos);
                    sectorToAdd.EventCollection.Add(ILValue);
                }
            }
        }

        /// <summary>
        /// Decodes one 14-byte record at startingPoint into an EventInfo1131. The index and value
        /// layout matches ReadLogMemory.
        /// </summary>
        private EventInfo1131 FillEventInfo(ref byte[] rawSectorData, long startingPoint)
        {
            TFTLogTimeDate time = new TFTLogTimeDate
            {
                Year = rawSectorData[startingPoint],
                Month = rawSectorData[startingPoint + 1],
                Day = rawSectorData[startingPoint + 2],
                Hour = rawSectorData[startingPoint + 3],
                Minute = rawSectorData[startingPoint + 4],
                Second = rawSectorData[startingPoint + 5],
                CentiSecond = rawSectorData[startingPoint + 6],
                TimeValid = rawSectorData[startingPoint + 7]
            };
            UInt16 Index = (ushort)(rawSectorData[startingPoint + 9] << 8 |
                rawSectorData[startingPoint + 8]);
            // Before any rewrite, the value is bytes 10-13, little-endian.
            int iValue = (rawSectorData[startingPoint + 13] << 24 |
                rawSectorData[startingPoint + 12] << 16 |
                rawSectorData[startingPoint + 11] << 8 |
                rawSectorData[startingPoint + 10]);

            //a hack to get a valid value from four byte spread
            if (rawSectorData[startingPoint + 10] == 0 //10
                && rawSectorData[startingPoint + 11] == 0) //11
            {
                if (rawSectorData[startingPoint + 12] != 0 // not 12
                    && rawSectorData[startingPoint + 13] != 0) //13
                {
                    // Bytes 10-11 zero and 12-13 nonzero: 00 00 34 12 gives 0x1234.
                    iValue = (rawSectorData[startingPoint + 13] << 8 |
                        rawSectorData[startingPoint + 12]);
                }
            }
            else if (rawSectorData[startingPoint + 11] == 0
                && rawSectorData[startingPoint + 12] == 0)
            {
                if (rawSectorData[startingPoint + 10] != 0 // not 10
                    && rawSectorData[startingPoint + 13] != 0) // not 13
                {
                    // Bytes 11-12 zero: 12 00 00 34 gives 0x1234, with byte 10 high.
                    iValue = (rawSectorData[startingPoint + 10] << 8 |
                        rawSectorData[startingPoint + 13]);
                }
            }
            else if (rawSectorData[startingPoint + 11] == 0
                && rawSectorData[startingPoint + 13] == 0)
            {
                if (rawSectorData[startingPoint + 10] != 0 // not 10
                    && rawSectorData[startingPoint + 12] != 0) // not 12
                {
                    // Bytes 11 and 13 zero: 12 00 34 00 gives 0x1234, with byte 10 high and byte
                    // 12 low.
                    iValue = (rawSectorData[startingPoint + 10] << 8 |
                        rawSectorData[startingPoint + 12]);
                }
            }
            else if (rawSectorData[startingPoint + 10] == 0
                && rawSectorData[startingPoint + 12] == 0
                && rawSectorData[startingPoint + 11] != 0 // not 11
                && rawSectorData[startingPoint + 13] != 0) // not 13
            {
                // Bytes 10 and 12 zero: 00 12 00 34 gives 0x1234.
                iValue = (rawSectorData[startingPoint + 11] << 8 |
                    rawSectorData[startingPoint + 13]);
            }

            return new EventInfo1131(time, Index, iValue);
        }

        /// <summary>
        /// Scans forward one byte at a time from startingPoint. It returns the offset of the first
        /// six bytes that look like a date in the start header's year and no earlier than its
        /// month, with month 1-12, day 1-31, hour below 24, and minute and second below 60. A match
        /// at startingPoint itself returns 0.
        /// </summary>
        private long LookForDate(ref byte[] rawSectorData, long startingPoint)
        {
            long returnValue = 0;
            long index = -1;
            bool lookValue = false;
            while (true != lookValue)
            {
                index = index + 1;
                // If no match fits a full 14-byte record, the offset returned is the first one
                // that would overrun the sector, so the caller's bounds check breaks. Starting 20
                // bytes before the end returns 7.
                if ((startingPoint + index + 14) > TFTLog1131Sector.SectorSize)
                {
                    returnValue = index;
                    break;
                }

                //cCurTimeDate
                if ((rawSectorData[startingPoint + index]
                    == Convert.ToByte(_currentFile1131StartHeader.TimeDate.Year))
                    && (rawSectorData[startingPoint + index + 1]
                    >= Convert.ToByte(_currentFile1131StartHeader.TimeDate.Month))
                    && (rawSectorData[startingPoint + index + 1] >= 1)
                    && (rawSectorData[startingPoint + index + 1] <= 12)
                    && (rawSectorData[startingPoint + index + 2] >= 1)
                    && (rawSectorData[startingPoint + index + 2] <= 31)
                    && (rawSectorData[startingPoint + index + 3] < 24)
                    && (rawSectorData[startingPoint + index + 4] < 60)
                    && (rawSectorData[startingPoint + index + 5] < 60)
                    )
                {
                    lookValue = true;
                    returnValue = index;
                }
                
            }
            return returnValue;
        }


        /// <summary>
        /// Retrieves starting position of log data.
        /// </summary>
        /// <param name="logFileStream"></param>
        /// <returns></returns>
        private int GetLogDataPosition(ref FileStream logFileStream)
        {
            // Reads a 4-byte little-endian offset stored at byte 164 of the file.
            logFileStream.Position = 164;
            byte[] logDataStartingPoint = new byte[4];
            logFileStream.Read(logDataStartingPoint, 0, 4);
            return (logDataStartingPoint[3] << 24 |
                    logDataStartingPoint[2] << 16 |
                    logDataStartingPoint[1] << 8 |
                    logDataStartingPoint[0]);
        }

        /// <summary>
        /// Retrieves starting position of log data.
        /// </summary>
        /// <param name="fileStartPosition"></param>
        /// <returns></returns>
        private long GetLogDataPosition(long fileStartPosition)
        {
            // With fileStartPosition 0 and SetupSize 1000, data begins at LogFileHeader.ByteLength
            // + 1000. PopulateTFTLogFileHeader must have run first.
            return (fileStartPosition + _currentFileHeader.SetupSize +
                LogFileHeader.ByteLength);
        }

        /// <summary>
        /// Retrieves log setup version from data stream.
        /// </summary>
        /// <param name="logStream"></param>
        /// <param name="setUpStartPosition"></param>
        /// <returns></returns>
        private int GetLogSetupVersion(ref FileStream logStream, long setUpStartPosition)
        {
            // The position is set even when the version 1 branch returns without reading.
            logStream.Position = setUpStartPosition;


            //If the size of the file is less than that of a version 2 log file
            //Then by default it should be a version 1 log file
            bool isVersion1 = _currentFileHeader.SetupSize < 56756u;
            // Smaller setups count as version 1 without reading the stream. Larger ones read a
            // 2-byte little-endian version at the setup start.
            if (isVersion1)
            {
                return 1;
            }

            return (logStream.ReadByte() | (logStream.ReadByte() << 8));
        }

        /// <summary>
        /// Gets the log setup data starting point from the specified setup version and setup starting position.
        /// </summary>
        /// <param name="setupVersion"></param>
        /// <param name="setupStartPosition"></param>
        /// <returns></returns>
        private long GetLogSetupDataStartPoint(int setupVersion, long setupStartPosition)
        {
            long sInfoStartPoint = setupStartPosition;

            switch (setupVersion)
            {
                case 1:
                    return sInfoStartPoint;
                case 2:
                    sInfoStartPoint += 2;
                    return sInfoStartPoint;
                default:
                    // ReadLogFile rejects versions outside 1 and 2 before calling this, so it
                    // never gets -1 there.
                    return -1;
            }
        }

        /// <summary>
        /// Classifies a decoded record by its timestamp: 0 for all-0xFF and 1 for all-zero. 2 is
        /// for a date outside the start header's year, before its month or out of range, and 3 is
        /// for a plausible date.
        /// </summary>
        private int EventInfoValid(EventInfo1131 eventToCheck)
        {
            //check if all timedate have 0xff
            if ((255  
                & 
                eventToCheck.EventTimeDate.Year
                & eventToCheck.EventTimeDate.Month
                & eventToCheck.EventTimeDate.Day
                & eventToCheck.EventTimeDate.Hour
                & eventToCheck.EventTimeDate.Minute
                & eventToCheck.EventTimeDate.Second
                & eventToCheck.EventTimeDate.CentiSecond
                & eventToCheck.EventTimeDate.TimeValid) == 255)
            {
                // The AND stays 255 only when every field has all eight low bits set.
                return 0;
            }
            //check if all timedate have no value
            if ((0
                |
                eventToCheck.EventTimeDate.Year
                | eventToCheck.EventTimeDate.Month
                | eventToCheck.EventTimeDate.Day
                | eventToCheck.EventTimeDate.Hour
                | eventToCheck.EventTimeDate.Minute
                | eventToCheck.EventTimeDate.Second
                | eventToCheck.EventTimeDate.CentiSecond
                | eventToCheck.EventTimeDate.TimeValid) == 0)
            {
                // The OR is zero only when every field is zero.
                return 1;
            }
            //now check that the year matches the header year and that the month isn't before the header month.
            if (
                (eventToCheck.EventTimeDate.Year != Convert.ToByte(_currentFile1131StartHeader.TimeDate.Year))
                || 
                (eventToCheck.EventTimeDate.Month < Convert.ToByte(_currentFile1131StartHeader.TimeDate.Month))
                )
            {
                // Year must equal the start header's year exactly, so a record dated in the
                // following year lands here.
                return 2;
            }
            else if ((eventToCheck.EventTimeDate.Month >= 1)
                && (eventToCheck.EventTimeDate.Month <= 12)
                && (eventToCheck.EventTimeDate.Day >= 1)
                && (eventToCheck.EventTimeDate.Day <= 31)
                && (eventToCheck.EventTimeDate.Hour < 24)
                && (eventToCheck.EventTimeDate.Minute < 60)
                && (eventToCheck.EventTimeDate.Second < 60)
                )
            {
                return 3;
            }
            return 2;
        }

        /// <summary>
        /// Checks if log sector has values.
        /// </summary>
        /// <param name="logSector"></param>
        /// <returns></returns>
        private bool SectorValid(ref byte[] logSector)
        {
            // Returns false only when all of the first 14 bytes, the sector header, are 0xFF; any
            // other value keeps the sector.
            int count = 0;
            for (int i = 0; i < 14; i++)
            {
                if (logSector[i] == 255)
                {
                    count++;
                }
            }

            if (count == 14)
            {
                return false;    
            }
            return true;
        }
    }
}
