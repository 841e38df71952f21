/*
 * Models a TFT log in memory and puts its sectors into chronological order for reading. TFTLogData
 * owns a collection of 128 kB sectors that keeps them unique by sequence number and sorts them
 * ascending after each Add; each sector holds a collection of 18-byte log memories and one of
 * 16-byte events. Each collection raises CountChanged whenever its count is set, and owners
 * recompute byte sizes in their handlers, which is also how a sector drops its oldest entry once
 * it would exceed 128 kB. TFTLogChronCSV rotates the sorted sectors when the sequence has wrapped,
 * takes the newest sector's memories and header, and copies events from the newest run of sectors
 * sharing one alarm-log CRC.
 */
namespace FirmwareTool.TFT_Logging
{
    class TFTLogData
    {
        private TFTLogSectorCollection _logSectors = new TFTLogSectorCollection();
        private int _byteLength;

        public int ByteLength
        {
            get
            {
                return _byteLength;
            }
            protected internal set
            {
                _byteLength = value;
            }
        }

        public TFTLogSectorCollection LogSectors
        {
            get
            {
                return _logSectors;
            }
        }

        public TFTLogData()
        {
            // ByteLength is only refreshed through this event, so it stays 0 until the
            // collection's count is first set.
            _logSectors.CountChanged += new System.EventHandler(LogSectors_CountChanged);
        }

        void LogSectors_CountChanged(object sender, System.EventArgs e)
        {
            ByteLength = _logSectors.ByteLength;
        }
    }

    class TFTLogSectorCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// Kept in ascending SequenceNumber order with at most one sector per number; Add maintains
        /// both.
        /// </summary>
        private System.Collections.Generic.LinkedList<TFTLogSector> _logSectorList = new System.Collections.Generic.LinkedList<TFTLogSector>();
        private int _count;
        private int _byteLength;

        /// <summary>
        /// Walks from First one node per step, so the cost grows with the index, e.g. index 2
        /// advances twice; indexes outside 0..Count-1 throw before the walk.
        /// </summary>
        private TFTLogSector GetLogSector(int index)
        {
            if (index < 0 || index > _logSectorList.Count - 1)
            {
                throw new System.ArgumentOutOfRangeException(index.ToString(), "Index is out of bounds.");
            }
            System.Collections.Generic.LinkedListNode<TFTLogSector> logListNode = _logSectorList.First;
            for (int i = 0; i <= index; i++)
            {
                if (i == index) break;
                logListNode = logListNode.Next;
            }
            if (logListNode == null)
                return null;
            return logListNode.Value;
        }

        public TFTLogSector this[int index]
        {
            get
            {
                return GetLogSector(index);
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
            // ByteLength is set before CountChanged fires, so handlers such as TFTLogData's read
            // the new size; e.g. 3 sectors give 3 * 131072 = 393216 bytes.
            private set
            {
                _count = value;
                ByteLength = (_count * TFTLogSector.SectorSize);
                OnCountChanged(System.EventArgs.Empty);
            }
        }

        public int ByteLength
        {
            get
            {
                return _byteLength;
            }
            private set
            {
                _byteLength = value;
            }
        }

        /// <summary>
        /// A sector whose SequenceNumber is already present replaces the old one; Count is then
        /// unchanged, so no CountChanged is raised. Otherwise the sector is appended. Either way
        /// the list is re-sorted, which GetOldestSectorIndex relies on.
        /// </summary>
        public void Add(TFTLogSector sectorToAdd)
        {
            int sequenceIndex = ContainsSequence(sectorToAdd.SequenceNumber);
            if (sequenceIndex < 0)
            {
                _logSectorList.AddLast(sectorToAdd);
                Count = _logSectorList.Count;
            }
            else
            {
                System.Collections.Generic.LinkedListNode<TFTLogSector> logListNode = _logSectorList.First;
                for (int i = 0; i <= sequenceIndex; i++)
                {
                    if (i == sequenceIndex) break;
                    logListNode = logListNode.Next;
                }
                // Inserting before the old node and then removing it keeps the replacement at the
                // same index.
                _logSectorList.AddBefore(logListNode, sectorToAdd);
                _logSectorList.Remove(logListNode);
            }
            LinkedListMergeSort(ref _logSectorList);
        }

        public void Clear()
        {
            _logSectorList.Clear();
            // Setting Count to 0 raises CountChanged, so listeners reset their byte length too.
            Count = 0;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (TFTLogSector sector in _logSectorList)
            {
                yield return sector;
            }
        }

        public event System.EventHandler CountChanged;
        protected virtual void OnCountChanged(System.EventArgs e)
        {
            System.EventHandler handler = CountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        /// <summary>
        /// Returns the position of the first sector with that number, or -1 when none matches,
        /// including on an empty list.
        /// </summary>
        private int ContainsSequence(int sequenceNumber)
        {
            int i = 0;
            foreach (TFTLogSector sector in _logSectorList)
            {
                if (sector.SequenceNumber == sequenceNumber)
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Recursive merge sort by ascending SequenceNumber. The halves are copied into new lists
        /// and sorted, then merged back into the same list object after it is cleared, so the
        /// caller's list is reordered in place; the return value is always 1.
        /// </summary>
        private int LinkedListMergeSort(ref System.Collections.Generic.LinkedList<TFTLogSector> llListToSort)
        {
            System.Collections.Generic.LinkedList<TFTLogSector> AList = new System.Collections.Generic.LinkedList<TFTLogSector>();
            System.Collections.Generic.LinkedList<TFTLogSector> BList = new System.Collections.Generic.LinkedList<TFTLogSector>();
            if (llListToSort.Count <= 1)
                return 1;
            System.Collections.Generic.LinkedListNode<TFTLogSector> currNode;
            int i = 0;
            // The first Count / 2 nodes go to AList and the rest to BList, e.g. 5 sectors split
            // into 2 and 3.
            for (currNode = llListToSort.First; i < (llListToSort.Count / 2); i++)
            {
                AList.AddLast(currNode.Value);
                currNode = currNode.Next;
            }
            for (; i < llListToSort.Count; i++)
            {
                BList.AddLast(currNode.Value);
                // Stops at the last node so currNode is never set to null inside the loop.
                if (!currNode.Equals(llListToSort.Last))
                    currNode = currNode.Next;
            }
            LinkedListMergeSort(ref AList);
            LinkedListMergeSort(ref BList);
            System.Collections.Generic.LinkedListNode<TFTLogSector> currNodeA = AList.First;
            System.Collections.Generic.LinkedListNode<TFTLogSector> currNodeB = BList.First;
            llListToSort.Clear();
            // The total is taken before merging because AList and BList shrink as their heads are
            // moved out.
            int listCount = AList.Count + BList.Count;
            for (int j = 0; j < listCount; j++)
            {
                // If one list is empty, take the rest from the other.
                if (BList.Count == 0)
                {
                    llListToSort.AddLast(currNodeA.Value);
                    AList.Remove(AList.First);
                    currNodeA = AList.First;
                    continue;
                }
                else if (AList.Count == 0)
                {
                    llListToSort.AddLast(currNodeB.Value);
                    BList.Remove(BList.First);
                    currNodeB = BList.First;
                    continue;
                }

                // Equal numbers would take B first, but Add never lets two sectors share a number.
                if (currNodeA.Value.SequenceNumber < currNodeB.Value.SequenceNumber)
                {
                    llListToSort.AddLast(currNodeA.Value);
                    AList.Remove(AList.First);
                    currNodeA = AList.First;
                }
                else
                {
                    llListToSort.AddLast(currNodeB.Value);
                    BList.Remove(BList.First);
                    currNodeB = BList.First;
                }
            }
            return 1;
        }
    }

    /// <summary>
    /// One 128 kB sector: log memories and events share its space, and its header values are
    /// exposed as a snapshot.
    /// </summary>
    class TFTLogSector
    {
        public event System.EventHandler SequenceNumberChanged;
        public event System.EventHandler AlarmLogChannelCountChanged;
        public event System.EventHandler EventLogChannelCountChanged;
        public event System.EventHandler SectorUsageLimitReached;

        private TFTLogMemoryCollection _logMemoryCollection = new TFTLogMemoryCollection();
        private EventInfoCollection _eventCollection = new EventInfoCollection();

        /// <summary>
        /// Starts at the full sector size and is recomputed whenever SectorUsed is set.
        /// </summary>
        private int _sectorRemaining = SectorSize;
        private int _sectorUsed;
        private ushort _sequenceNumber;
        private uint _alarmLogChannelCount;
        private ushort _alarmLogCRC;
        private uint _eventLogChannelCount;
        private ushort _eventLogCRC;
        private uint _totalLogChannelCount;

        /// <summary>
        /// 131072 bytes; both collection handlers compare the combined usage against this.
        /// </summary>
        public const int SectorSize = 128 * 1024; // 128 kB
        public ushort SequenceNumber
        {
            get
            {
                return _sequenceNumber;
            }
            protected internal set
            {
                _sequenceNumber = value;
                OnSequenceNumberChanged(System.EventArgs.Empty);
            }
        }

        public uint AlarmLogChannelCount
        {
            get
            {
                return _alarmLogChannelCount;
            }
            set
            {
                _alarmLogChannelCount = value;
            }
        }

        public ushort AlarmLogCRC
        {
            get
            {
                return _alarmLogCRC;
            }
            set
            {
                _alarmLogCRC = value;
            }
        }

        public uint EventLogChannelCount
        {
            get
            {
                return _eventLogChannelCount;
            }
            set
            {
                _eventLogChannelCount = value;
            }
        }

        public ushort EventLogCRC
        {
            get
            {
                return _eventLogCRC;
            }
            set
            {
                _eventLogCRC = value;
            }
        }

        public uint TotalLogChannelCount
        {
            get
            {
                return _totalLogChannelCount;
            }
            private set
            {
                _totalLogChannelCount = value;
            }
        }

        public int SectorUsed
        {
            get
            {
                return _sectorUsed;
            }
            private set
            {
                _sectorUsed = value;
                // Deriving SectorRemaining here means every SectorUsed update also runs the limit
                // check.
                SectorRemaining = SectorSize - SectorUsed;
            }
        }

        public int SectorRemaining
        {
            get
            {
                return _sectorRemaining;
            }
            private set
            {
                _sectorRemaining = value;
                // Fires when the space left cannot hold one more 18-byte memory or 16-byte event,
                // which amounts to fewer than 18 bytes left; it fires on every set while below
                // that, not only the first time.
                if (_sectorRemaining < EventInfo.ByteLength || _sectorRemaining < TFTLogMemory.ByteLength)
                {
                    OnSectorUsageLimitReached(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Builds a new header object on each read, so changes to the returned header do not reach
        /// this sector.
        /// </summary>
        public TFTLogSectorHeader SectorHeader
        {
            get
            {
                TFTLogSectorHeader header = new TFTLogSectorHeader();
                header.SequenceNumber = _sequenceNumber;
                header.AlarmLogChannelCount = _alarmLogChannelCount;
                header.AlarmLogCRC = _alarmLogCRC;
                header.EventLogChannelCount = _eventLogChannelCount;
                header.EventLogCRC = _eventLogCRC;
                header.TotalLogChannelCount = _totalLogChannelCount;
                return header;
            }
        }

        public TFTLogMemoryCollection LogMemoryCollection
        {
            get
            {
                return _logMemoryCollection;
            }
        }

        public EventInfoCollection EventCollection
        {
            get
            {
                return _eventCollection;
            }
        }

        /// <summary>
        /// These subscriptions enforce the size limit; entries added to either collection are
        /// checked through them.
        /// </summary>
        public TFTLogSector()
        {
            _logMemoryCollection.CountChanged += new System.EventHandler(LogMemoryCollection_CountChanged);
            _eventCollection.CountChanged += new System.EventHandler(EventCollection_CountChanged);
        }

        protected virtual void OnSequenceNumberChanged(System.EventArgs e)
        {
            System.EventHandler handler = SequenceNumberChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnAlarmLogChannelCountChanged(System.EventArgs e)
        {
            System.EventHandler handler = AlarmLogChannelCountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnEventLogChannelCountChanged(System.EventArgs e)
        {
            System.EventHandler handler = EventLogChannelCountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSectorUsageLimitReached(System.EventArgs e)
        {
            System.EventHandler handler = SectorUsageLimitReached;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// If memories plus events exceed SectorSize, the oldest memory is removed; RemoveFirst
        /// sets Count again, so this handler re-enters with the smaller usage and records it.
        /// Example with no events: 7282 memories use 131076 bytes, one is removed, and the
        /// re-entered call stores 7281 * 18 = 131058, leaving 14 bytes, which raises
        /// SectorUsageLimitReached.
        /// </summary>
        void LogMemoryCollection_CountChanged(object sender, System.EventArgs e)
        {
            int usage = _logMemoryCollection.ByteLength + _eventCollection.ByteLength;
            if (usage > SectorSize)
            {
                _logMemoryCollection.RemoveFirst();
                SectorUsed = SectorUsed; // Redundant, but because ByteCount has changed we need to update this property.
                return;
            }
            // TotalLogChannelCount follows the memory count only on calls that stay within the
            // sector.
            TotalLogChannelCount = (uint)_logMemoryCollection.Count;
            SectorUsed = usage;
        }
        /// <summary>
        /// Same rule as for memories, but an overflow drops the oldest event, so whichever
        /// collection grew loses its first entry.
        /// </summary>
        void EventCollection_CountChanged(object sender, System.EventArgs e)
        {
            int usage = _logMemoryCollection.ByteLength + _eventCollection.ByteLength;
            if (usage > SectorSize)
            {
                _eventCollection.RemoveFirst();
                SectorUsed = SectorUsed; // Redundant, but because ByteCount has changed we need to update this property.
                return;
            }
            SectorUsed = usage;
        }
    }

    class TFTLogMemoryCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// Entries are appended in arrival order, so the first one is the oldest and the one
        /// removed on overflow; channel numbers are not deduplicated.
        /// </summary>
        System.Collections.Generic.LinkedList<TFTLogMemory> _logMemoryList = new System.Collections.Generic.LinkedList<TFTLogMemory>();
        private int _count;
        private int _byteLength;

        /// <summary>
        /// Same node walk and bounds check as the sector collection's indexer.
        /// </summary>
        private TFTLogMemory GetLogMemory(int index)
        {
            if (index < 0 || index > _logMemoryList.Count - 1)
            {
                throw new System.ArgumentOutOfRangeException(index.ToString(), "Index out of bounds.");
            }
            System.Collections.Generic.LinkedListNode<TFTLogMemory> logListNode = _logMemoryList.First;
            for (int i = 0; i <= index; i++)
            {
                if (i == index) break;
                logListNode = logListNode.Next;
            }
            if (logListNode == null)
                return null;
            return logListNode.Value;
        }

        public TFTLogMemory this[int index]
        {
            get
            {
                return GetLogMemory(index);
            }
        }

        // This count is the number of Logging Memories in a single sector.
        public int Count
        {
            get
            {
                return _count;
            }
            // Byte length is 18 per entry, e.g. 10 memories give 180 bytes, and is set before
            // CountChanged fires so the owning sector sees it.
            private set
            {
                _count = value;
                ByteLength = _logMemoryList.Count * TFTLogMemory.ByteLength;
                OnCountChanged(System.EventArgs.Empty);
            }
        }

        public int ByteLength
        {
            get
            {
                return _byteLength;
            }
            private set
            {
                _byteLength = value;
            }
        }

        public void Add(TFTLogMemory logMemoryToAdd)
        {
            _logMemoryList.AddLast(logMemoryToAdd);
            Count = _logMemoryList.Count;
        }

        /// <summary>
        /// LinkedList.RemoveFirst throws on an empty list; otherwise the count is reset and
        /// CountChanged raised.
        /// </summary>
        public void RemoveFirst()
        {
            _logMemoryList.RemoveFirst();
            Count = _logMemoryList.Count;
        }

        public void RemoveLast()
        {
            _logMemoryList.RemoveLast();
            Count = _logMemoryList.Count;
        }

        /// <summary>
        /// Matches on ChannelNumber only and returns the first position found, or -1 when the list
        /// is empty or no channel matches.
        /// </summary>
        public int GetMemoryIndex(TFTLogMemory memoryToLocate)
        {
            int index = -1;
            if (_logMemoryList.Count == 0)
            {
                return index;
            }

            int i = 0;
            foreach (TFTLogMemory memory in _logMemoryList)
            {
                if (memory.ChannelNumber == memoryToLocate.ChannelNumber)
                {
                    index = i;
                    break;
                }
                i++;
            }
            return index;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (TFTLogMemory memory in _logMemoryList)
            {
                yield return memory;
            }
        }

        public event System.EventHandler CountChanged;
        protected virtual void OnCountChanged(System.EventArgs e)
        {
            System.EventHandler handler = CountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    class TFTLogMemory
    {
        private ushort _channelNumber;
        private ushort _channelCount;
        private uint _value;
        private byte _status;
        private TFTLogTimeDate _timeDate;

        /// <summary>
        /// Per-entry size that the collection multiplies by its count and the sector compares with
        /// its remaining space.
        /// </summary>
        public const int ByteLength = 18;

        public ushort ChannelNumber
        {
            get
            {
                return _channelNumber;
            }
            set
            {
                _channelNumber = value;
            }
        }

        public ushort ChannelCount
        {
            get
            {
                return _channelCount;
            }
            set
            {
                _channelCount = value;
            }
        }

        public uint Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public byte Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        /// <summary>
        /// Returns a fresh TFTLogTimeDate filled field by field from the stored one.
        /// </summary>
        public TFTLogTimeDate TimeDate
        {
            get
            {
                TFTLogTimeDate newTimeDate = new TFTLogTimeDate();
                newTimeDate.Year = _timeDate.Year;
                newTimeDate.Month = _timeDate.Month;
                newTimeDate.Day = _timeDate.Day;
                newTimeDate.Hour = _timeDate.Hour;
                newTimeDate.Minute = _timeDate.Minute;
                newTimeDate.Second = _timeDate.Second;
                newTimeDate.CentiSecond = _timeDate.CentiSecond;
                newTimeDate.TimeValid = _timeDate.TimeValid;
                return newTimeDate;
            }
            set
            {
                _timeDate = value;
            }
        }

        public TFTLogMemory(ushort channelNumber, ushort channelCount, uint value, byte status, TFTLogTimeDate timeDate)
        {
            _channelNumber = channelNumber;
            _channelCount = channelCount;
            _value = value;
            _status = status;
            _timeDate = timeDate;

        }
    }

    /// <summary>
    /// Same count-driven byte accounting as the memory collection, at 16 bytes per event.
    /// </summary>
    class EventInfoCollection : System.Collections.IEnumerable
    {
        System.Collections.Generic.LinkedList<EventInfo> _eventInfoList = new System.Collections.Generic.LinkedList<EventInfo>();
        private int _count;
        private int _byteLength;

        private EventInfo GetEvent(int index)
        {
            if (index < 0 || index > _eventInfoList.Count - 1)
            {
                throw new System.ArgumentOutOfRangeException(index.ToString(), "Index out of bounds.");
            }
            System.Collections.Generic.LinkedListNode<EventInfo> logListNode = _eventInfoList.First;
            for (int i = 0; i <= index; i++)
            {
                if (i == index) break;
                logListNode = logListNode.Next;
            }
            if (logListNode == null)
                return null;
            return logListNode.Value;
        }

        public EventInfo this[int index]
        {
            get
            {
                return GetEvent(index);
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
            private set
            {
                _count = value;
                ByteLength = _count * EventInfo.ByteLength;
                OnCountChanged(System.EventArgs.Empty);
            }
        }

        public int ByteLength
        {
            get
            {
                return _byteLength;
            }
            private set
            {
                _byteLength = value;
            }
        }

        /// <summary>
        /// Add and AddLast both append; AddFirst puts an event at the front, where RemoveFirst
        /// takes it first.
        /// </summary>
        public void Add(EventInfo eventToAdd)
        {
            _eventInfoList.AddLast(eventToAdd);
            Count = _eventInfoList.Count;
        }

        public void AddFirst(EventInfo eventToAdd)
        {
            _eventInfoList.AddFirst(eventToAdd);
            Count = _eventInfoList.Count;
        }

        public void AddLast(EventInfo eventToAdd)
        {
            _eventInfoList.AddLast(eventToAdd);
            Count = _eventInfoList.Count;
        }

        /// <summary>
        /// Setting the count to 0 raises CountChanged, so a listening sector recomputes its usage.
        /// </summary>
        public void Clear()
        {
            _eventInfoList.Clear();
            Count = _eventInfoList.Count;
        }

        public void RemoveFirst()
        {
            _eventInfoList.RemoveFirst();
            Count = _eventInfoList.Count;
        }

        public void RemoveLast()
        {
            _eventInfoList.RemoveLast();
            Count = _eventInfoList.Count;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (EventInfo eventInfo in _eventInfoList)
            {
                yield return eventInfo;
            }
        }

        public event System.EventHandler CountChanged;
        protected virtual void OnCountChanged(System.EventArgs e)
        {
            System.EventHandler handler = CountChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// Event record whose values are fixed at construction; it exposes only getters.
    /// </summary>
    class EventInfo
    {
        private TFTLogTimeDate _eventTimeDate;
        private ushort _channelNumber;
        private uint _processValue;
        private byte _status;
        private byte _eventType;

        public const int ByteLength = 16;

        /// <summary>
        /// Alarm is 0 and Event is 1; the stored type is kept as a raw byte, not as this enum.
        /// </summary>
        public enum EventTypes { Alarm = 0x00, Event }

        /// <summary>
        /// Returns a new copy on each read, so callers cannot change the stored timestamp through
        /// it.
        /// </summary>
        public TFTLogTimeDate EventTimeDate
        {
            get
            {
                TFTLogTimeDate newTimeDate = new TFTLogTimeDate();
                newTimeDate.Year = _eventTimeDate.Year;
                newTimeDate.Month = _eventTimeDate.Month;
                newTimeDate.Day = _eventTimeDate.Day;
                newTimeDate.Hour = _eventTimeDate.Hour;
                newTimeDate.Minute = _eventTimeDate.Minute;
                newTimeDate.Second = _eventTimeDate.Second;
                newTimeDate.CentiSecond = _eventTimeDate.CentiSecond;
                newTimeDate.TimeValid = _eventTimeDate.TimeValid;
                return newTimeDate;
            }
        }

        public ushort ChannelNumber
        {
            get
            {
                return _channelNumber;
            }
        }

        public uint ProcessValue
        {
            get
            {
                return _processValue;
            }
        }

        public byte Status
        {
            get
            {
                return _status;
            }
        }

        public byte EventType
        {
            get
            {
                return _eventType;
            }
        }

        public EventInfo(TFTLogTimeDate timeDate, ushort channelNumber, uint processValue, byte status, byte eventType)
        {
            _eventTimeDate = timeDate;
            _channelNumber = channelNumber;
            _processValue = processValue;
            _status = status;
            _eventType = eventType;
        }
    }

    /// <summary>
    /// The plain and 1131 paths run side by side and fill separate fields; each LoadData call
    /// replaces what the previous call loaded for its path.
    /// </summary>
    class TFTLogChronCSV
    {
        private TFTLogSectorHeader _sectorHeader;
        private TFTLogMemoryCollection _logMemories;
        /// <summary>
        /// Owned here and refilled on each load, whereas LogMemories is the newest sector's own
        /// collection instance.
        /// </summary>
        private EventInfoCollection _eventCollection = new EventInfoCollection();
        private FirmwareTool.TFT_Logging_1131.TFTLog1131SectorHeader _sectorHeader1131;
        private FirmwareTool.TFT_Logging_1131.TFTLog1131MemoryCollection _logMemories1131;
        private FirmwareTool.TFT_Logging_1131.EventInfo1131Collection _eventCollection1131 = new FirmwareTool.TFT_Logging_1131.EventInfo1131Collection();

        public EventInfoCollection EventCollection
        {
            get
            {
                return _eventCollection;
            }
        }

        public FirmwareTool.TFT_Logging_1131.EventInfo1131Collection EventCollection1131
        {
            get
            {
                return _eventCollection1131;
            }
        }

        public TFTLogSectorHeader SectorHeader
        {
            get
            {
                return _sectorHeader;
            }
        }

        public TFTLogMemoryCollection LogMemories
        {
            get
            {
                return _logMemories;
            }
            private set
            {
                _logMemories = value;
            }
        }

        public void LoadData(TFTLogDataSet logData)
        {
            LoadData(logData.CurrentLogData.LogSectors);
        }

        public void LoadData1131(FirmwareTool.TFT_Logging_1131.TFTLog1131DataSet logData)
        {
            LoadData1131(logData.CurrentLogData.LogSectors);
        }

        /// <summary>
        /// Needs at least one sector: with none the array is empty and indexing Length - 1 throws.
        /// After sorting, the last element is taken as the newest sector.
        /// </summary>
        public void LoadData(TFTLogSectorCollection logSectors)
        {
            TFTLogSector[] chronSortedSectors = SortLogSectors(logSectors);
            _logMemories = chronSortedSectors[chronSortedSectors.Length - 1].LogMemoryCollection;
            _sectorHeader = chronSortedSectors[chronSortedSectors.Length - 1].SectorHeader;
            FillEventCollection(_eventCollection, chronSortedSectors);
        }

        /// <summary>
        /// Same steps for 1131 data, except the sectors are used in collection order without a wrap
        /// check.
        /// </summary>
        public void LoadData1131(FirmwareTool.TFT_Logging_1131.TFTLog1131SectorCollection logSectors)
        {
            FirmwareTool.TFT_Logging_1131.TFTLog1131Sector[] chronSortedSectors = SortLog1131Sectors(logSectors);
            _logMemories1131 = chronSortedSectors[chronSortedSectors.Length - 1].LogMemoryCollection;
            _sectorHeader1131 = chronSortedSectors[chronSortedSectors.Length - 1].SectorHeader;
            FillEventCollection1131(_eventCollection1131, chronSortedSectors);
        }

        /// <summary>
        /// The collection is ascending by sequence number, so after a wrap the oldest sectors sit
        /// after a gap. Example: 0, 1, 2, 0xFFFD, 0xFFFE, 0xFFFF give oldest index 3 and the order
        /// 0xFFFD, 0xFFFE, 0xFFFF, 0, 1, 2. Without any 0xFFFF the order is kept.
        /// </summary>
        private static TFTLogSector[] SortLogSectors(TFTLogSectorCollection logSectors)
        {
            TFTLogSector[] newSectorArray = new TFTLogSector[logSectors.Count];
            if (SequenceRestarted(logSectors))
            {
                int currIndex = 0;
                int desiredStartingIndex = GetOldestSectorIndex(logSectors);
                for (int i = desiredStartingIndex; i < logSectors.Count; i++)
                {
                    newSectorArray[currIndex] = logSectors[i];
                    currIndex++;
                }
                for (int j = 0; j < desiredStartingIndex; j++)
                {
                    newSectorArray[currIndex] = logSectors[j];
                    currIndex++;
                }
            }
            else
            {
                for (int i = 0; i < logSectors.Count; i++)
                {
                    newSectorArray[i] = logSectors[i];
                }
            }
            return newSectorArray;
        }

        private static FirmwareTool.TFT_Logging_1131.TFTLog1131Sector[] SortLog1131Sectors(FirmwareTool.TFT_Logging_1131.TFTLog1131SectorCollection logSectors)
        {
            FirmwareTool.TFT_Logging_1131.TFTLog1131Sector[] newSectorArray = new FirmwareTool.TFT_Logging_1131.TFTLog1131Sector[logSectors.Count];
            for (int i = 0; i < logSectors.Count; i++)
            {
                newSectorArray[i] = logSectors[i];
            }
            return newSectorArray;
        }

        /// <summary>
        /// A sector numbered 0xFFFF is taken to mean that the 16-bit sequence has wrapped.
        /// </summary>
        private static bool SequenceRestarted(TFTLogSectorCollection logSectors)
        {
            for (int i = 0; i < logSectors.Count; i++)
            {
                if (logSectors[i].SequenceNumber == 0xFFFF)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same 0xFFFF test for 1131 sectors.
        /// </summary>
        private static bool SequenceRestarted1131(FirmwareTool.TFT_Logging_1131.TFTLog1131SectorCollection logSectors)
        {
            for (int i = 0; i < logSectors.Count; i++)
            {
                if (logSectors[i].SequenceNumber == 0xFFFF)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Walks back from the newest sector and keeps sectors while their AlarmLogCRC equals the
        /// newest one's, stopping at the first that differs; e.g. CRCs A, B, B, B from oldest to
        /// newest keep the last three. AddFirst leaves them oldest first, so events are appended in
        /// chronological order.
        /// </summary>
        private static void FillEventCollection(EventInfoCollection collectionToFill, TFTLogSector[] chronSortedSectors)
        {
            collectionToFill.Clear();
            System.Collections.Generic.LinkedList<TFTLogSector> newSectorList = new System.Collections.Generic.LinkedList<TFTLogSector>();
            // Only a start value; the first iteration replaces it with the newest sector's CRC.
            ushort checkCRC = 0xFFFF;
            for (int i = (chronSortedSectors.Length - 1); i >= 0; i--)
            {
                if (i == chronSortedSectors.Length - 1)
                {
                    newSectorList.AddFirst(chronSortedSectors[i]);
                    checkCRC = chronSortedSectors[i].AlarmLogCRC;
                }
                else
                {
                    if (checkCRC != chronSortedSectors[i].AlarmLogCRC) break;
                    newSectorList.AddFirst(chronSortedSectors[i]);
                }
            }
            foreach (TFTLogSector sector in newSectorList)
            {
                SectorEventExtractor(collectionToFill, sector);
            }
        }

        /// <summary>
        /// No CRC check is made here, so events from every sector are copied, oldest first.
        /// </summary>
        private static void FillEventCollection1131(FirmwareTool.TFT_Logging_1131.EventInfo1131Collection collectionToFill, FirmwareTool.TFT_Logging_1131.TFTLog1131Sector[] chronSortedSectors)
        {
            collectionToFill.Clear();
            System.Collections.Generic.LinkedList<FirmwareTool.TFT_Logging_1131.TFTLog1131Sector> newSectorList = new System.Collections.Generic.LinkedList<FirmwareTool.TFT_Logging_1131.TFTLog1131Sector>();
            for (int i = (chronSortedSectors.Length - 1); i >= 0; i--)
            {
                if (i == chronSortedSectors.Length - 1)
                {
                    newSectorList.AddFirst(chronSortedSectors[i]);
                }
                else
                {
                    newSectorList.AddFirst(chronSortedSectors[i]);
                }
            }
            foreach (FirmwareTool.TFT_Logging_1131.TFTLog1131Sector sector in newSectorList)
            {
                SectorEventExtractor1131(collectionToFill, sector);
            }
        }

        private static void SectorEventExtractor(EventInfoCollection collectionToFill, TFTLogSector sectorToExtract)
        {
            foreach (EventInfo eventInfo in sectorToExtract.EventCollection)
            {
                EventInfo currEvent = CopyEventInfo(eventInfo);
                collectionToFill.AddLast(currEvent);
            }
        }

        private static void SectorEventExtractor1131(FirmwareTool.TFT_Logging_1131.EventInfo1131Collection collectionToFill, FirmwareTool.TFT_Logging_1131.TFTLog1131Sector sectorToExtract)
        {
            foreach (FirmwareTool.TFT_Logging_1131.EventInfo1131 eventInfo in sectorToExtract.EventCollection)
            {
                FirmwareTool.TFT_Logging_1131.EventInfo1131 currEvent = CopyEventInfo1131(eventInfo);
                collectionToFill.AddLast(currEvent);
            }
        }

        /// <summary>
        /// Builds a new EventInfo so the filled collection holds its own objects rather than the
        /// sector's.
        /// </summary>
        private static EventInfo CopyEventInfo(EventInfo eventToCopy)
        {
            TFTLogTimeDate timeDate = eventToCopy.EventTimeDate;
            ushort channelNumber = eventToCopy.ChannelNumber;
            uint processValue = eventToCopy.ProcessValue;
            byte status = eventToCopy.Status;
            byte eventType = eventToCopy.EventType;

            return new EventInfo(timeDate, channelNumber, processValue, status, eventType);
        }

        private static FirmwareTool.TFT_Logging_1131.EventInfo1131 CopyEventInfo1131(FirmwareTool.TFT_Logging_1131.EventInfo1131 eventToCopy)
        {
            FirmwareTool.TFT_Logging_1131.TFTLogTimeDate timeDate = eventToCopy.EventTimeDate;
            int value = eventToCopy.Value;
            ushort index = eventToCopy.Index;
            return new FirmwareTool.TFT_Logging_1131.EventInfo1131(timeDate, index, value);
        }

        /// <summary>
        /// Returns the first index whose sequence number is more than 1 above its predecessor's, or
        /// 0 if there is no gap; ushort values are promoted to int before subtracting, so the
        /// difference never wraps.
        /// </summary>
        private static int GetOldestSectorIndex(TFTLogSectorCollection logSectors)
        {
            TFTLogSector prevSector = logSectors[0];
            for (int i = 1; i < logSectors.Count; i++)
            {
                if (logSectors[i].SequenceNumber - prevSector.SequenceNumber > 0x0001)
                    return i;
                prevSector = logSectors[i];
            }

            return 0;
        }

        /// <summary>
        /// Same gap search for 1131 sectors.
        /// </summary>
        private static int GetOldestSectorIndex1131(FirmwareTool.TFT_Logging_1131.TFTLog1131SectorCollection logSectors)
        {
            FirmwareTool.TFT_Logging_1131.TFTLog1131Sector prevSector = logSectors[0];
            for (int i = 1; i < logSectors.Count; i++)
            {
                if (logSectors[i].SequenceNumber - prevSector.SequenceNumber > 0x0001)
                    return i;
                prevSector = logSectors[i];
            }

            return 0;
        }
    }
}
