using System;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// One 131072-byte sector holding memory records and event entries. When their combined size
    /// would exceed the sector, the oldest entries of the collection that grew are dropped.
    /// </summary>
    internal class TFTLog1131Sector
    {
        /// <summary>
        /// 131072 bytes is 128 KiB. At 14 bytes per memory record, a sector with no events holds at
        /// most 9362 records (131068 bytes).
        /// </summary>
        public const int SectorSize = 131072;
        public event EventHandler SequenceNumberChanged;
        public event EventHandler NrOfItemsCountChanged;
        public event EventHandler SectorUsageLimitReached;

        private int _sectorUsed;
        private uint TotalLogCount;
        private ushort _sequenceNumber;
        private uint _numberOfItemsCount;
        private int _sectorRemaining = SectorSize;
        private TFTLogTimeDate _CurTimeDate;
        private TFTLog1131MemoryCollection _logMemoryCollection = new TFTLog1131MemoryCollection();
        private EventInfo1131Collection _eventCollection = new EventInfo1131Collection();

        /// <summary>
        /// Sequence number property getter/setter (valid range: 0-65535).
        /// </summary>
        public ushort SequenceNumber
        {
            get => _sequenceNumber;     
            protected internal set   
            {
                // The event fires on every assignment, even when the value is unchanged.
                _sequenceNumber = value;
                OnSequenceNumberChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Number of items continaed in the sector.
        /// </summary>
        public uint NumberOfItemsCount
        {
            get => _numberOfItemsCount;
            set
            {
                _numberOfItemsCount = value;
                OnNrOfItemsCountChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Property that represents how full the sector is in terms of actual byte count..
        /// </summary>
        public int SectorUsed
        {
            get => _sectorUsed;
            private set
            {
                _sectorUsed = value;
                SectorRemaining = SectorSize - SectorUsed;
            }
        }

        /// <summary>
        /// Property that represents how much space is remaining in terms of actual byte count
        /// </summary>
        public int SectorRemaining
        {
            get => _sectorRemaining;
            private set
            {
                _sectorRemaining = value;

                // This fires on every update while fewer than 14 bytes remain, not just once. With
                // 9362 records, 4 bytes remain and each further change raises the event again.
                if (_sectorRemaining < TFTLog1131Memory.ByteLength || _sectorRemaining < EventInfo1131.ByteLength)
                {
                    OnSectorUsageLimitReached(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Current time and date property. Gets/Sets TFTLogTimeDate type.
        /// </summary>
        public TFTLogTimeDate CurTimeDate
        {
            get => _CurTimeDate;
            set => _CurTimeDate = value;
        }

        /// <summary>
        /// Sector header property that contains the sequence number, the number of items count,
        /// and the current time and date.
        /// </summary>
        public TFTLog1131SectorHeader SectorHeader => new TFTLog1131SectorHeader
        {
            SequenceNumber = _sequenceNumber,
            NumberOfItemsCount = _numberOfItemsCount,
            CurTimeDate = _CurTimeDate
        };

        /// <summary>
        /// Log memory collection property that contains the log TFTLog1131MemoryCollection  property. Read-only property.
        /// </summary>
        public TFTLog1131MemoryCollection LogMemoryCollection => _logMemoryCollection;

        /// <summary>
        /// Event info collection property that contains the EventInfo1131Collection property. Read-only property.
        /// </summary>
        public EventInfo1131Collection EventCollection => _eventCollection;

        /// <summary>
        /// Public constructor for a log sector. Sets up the event methods for the sectors memory collection and
        /// event collection.
        /// </summary>
        public TFTLog1131Sector()
        {
            // A change in either collection recomputes usage from the byte lengths of both.
            _logMemoryCollection.CountChanged += LogMemoryCollection_CountChanged;
            _eventCollection.CountChanged += EventCollection_CountChanged;
        }

        /// <summary>
        /// Protected virtual function for the SequenceNumberChanged event.
        /// </summary>
        /// <param name="e">Standard System.EventArgs</param>
        protected virtual void OnSequenceNumberChanged(EventArgs e)
        {
            EventHandler handler = SequenceNumberChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Protected virtual function for the NrOfItemsCountChanged event.
        /// </summary>
        /// <param name="e">Standard System.EventArgs</param>
        protected virtual void OnNrOfItemsCountChanged(EventArgs e)
        {
            EventHandler handler = NrOfItemsCountChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Protected virtual function for the SectorUsageLimitReached event.
        /// </summary>
        /// <param name="e">Standard System.EventArgs</param>
        protected virtual void OnSectorUsageLimitReached(EventArgs e)
        {
            EventHandler handler = SectorUsageLimitReached;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Memory collection count changed function. Executes when an instance of TFTLog1131MemoryCollection fires off the CountChanged event.
        /// </summary>
        /// <param name="sender">object that fired the collection change event</param>
        /// <param name="e">usual EventArgs</param>
        private void LogMemoryCollection_CountChanged(object sender, EventArgs e)
        {
            var usage = _logMemoryCollection.ByteLength + _eventCollection.ByteLength;

            // Over the limit, the oldest record is dropped. RemoveFirst raises CountChanged again
            // and re-enters this handler until the total fits; that inner call sets SectorUsed and
            // TotalLogCount.
            if (usage > SectorSize)
            {
                _logMemoryCollection.RemoveFirst();
                // Assigning the same value again re-runs the SectorRemaining check, so the
                // usage-limit event can fire for the overflow.
                SectorUsed = SectorUsed;
                return;
            }
            else
            {
                TotalLogCount = (uint)_logMemoryCollection.Count;
                SectorUsed = usage;
                return;
            }
        }

        /// <summary>
        /// Event count changed function. Executes when an instance of EventInfo1131Collection fires off the CountChanged event.
        /// </summary>
        /// <param name="sender">object that fired the collection change event</param>
        /// <param name="e">usual EventArgs</param>
        private void EventCollection_CountChanged(object sender, EventArgs e)
        {
            var usage = _logMemoryCollection.ByteLength + _eventCollection.ByteLength;

            if (usage > SectorSize)
            {
                // Only event entries are dropped here; memory records stay even when they take
                // most of the space.
                _eventCollection.RemoveFirst();
                SectorUsed = SectorUsed;
                return;
            }
            else
            {
                SectorUsed = usage;
                return;
            }
        }
    }
}
