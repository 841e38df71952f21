using System.Collections.Generic;
using FirmwareTool.TFT_Logging;

namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// Builds the latest value, status and time of each logged channel from the last log sector and
    /// the events in it.
    /// </summary>
    class TFTLogStatCSV
    {
        private TFTLogSectorHeader _sectorHeader;
        private TFTLogMemoryCollection _logMemories;

        public TFTLogSectorHeader SectorHeader
        {
            get { return _sectorHeader; }
        }

        public TFTLogMemoryCollection LogMemories
        {
            get { return _logMemories; }
            private set { _logMemories = value; }
        }

        public void LoadData(TFTLogDataSet logData)
        {
            // The header must be stored before the sector is loaded, since that load splits the
            // memories using this header.
            TFTLogSector logSector = GetLastSector(logData);
            _sectorHeader = logSector.SectorHeader;
            LoadData(logSector);
        }

        public void LoadData(TFTLogSector logSector)
        {
            //Copy the last state of the LogMemoryCollection
            TFTLogMemoryCollection logMemoryCollection = CopyLogMemoryCollection(logSector.LogMemoryCollection);
            //Update the LogMemoryCollection to reflect the new events.
            UpdateLogMemoryCollection(logMemoryCollection, _sectorHeader, logSector.EventCollection);
            //Load the collection
            LoadData(logMemoryCollection);
        }


        public void LoadData(TFTLogMemoryCollection logMemoryCollection)
        {
            _logMemories = logMemoryCollection;
        }

        #region Private methods
        /// <summary>
        /// When the sequence number has wrapped, the newest sector is the last one before a gap in
        /// the numbers rather than the last in the list.
        /// </summary>
        private static TFTLogSector GetLastSector(TFTLogDataSet logData)
        {
            TFTLogData tftLogData = logData.CurrentLogData;
            //We have to check if the sequence number has passed 0x0000
            if (SequenceRestarted(tftLogData.LogSectors))
            {
                //Start the broken sequence at the beginning
                TFTLogSector loggingTFTLogSector = tftLogData.LogSectors[0];
                //Go through the sequence up to just before the beginning again
                for (int i = 1; i < tftLogData.LogSectors.Count; i++)
                {
                    //We have reached a broken sequence
                    if (((tftLogData.LogSectors[i].SequenceNumber - loggingTFTLogSector.SequenceNumber)) > 1)
                    {
                        break;
                    }
                    //Continue normally
                    loggingTFTLogSector = tftLogData.LogSectors[i];
                }
                return loggingTFTLogSector;
            }
            else
            {
                // Throws if there are no sectors.
                return tftLogData.LogSectors[tftLogData.LogSectors.Count - 1];
            }
        }

        private static bool SequenceRestarted(TFTLogSectorCollection logSectors)
        {
            for (int i = 0; i < logSectors.Count; i++)
            {
                // A sector numbered 0xFFFF is taken to mean the counter has wrapped.
                if (logSectors[i].SequenceNumber == 0xFFFF)
                {
                    return true;
                }
            }
            return false;
        }

        private static TFTLogMemoryCollection CopyLogMemoryCollection(TFTLogMemoryCollection memoryCollectionToCopy)
        {
            TFTLogMemoryCollection tempLogMemCollection = new TFTLogMemoryCollection();
            foreach (TFTLogMemory logMemory in memoryCollectionToCopy)
            {
                TFTLogMemory tempLogMemory = CopyLogMemory(logMemory);

                tempLogMemCollection.Add(tempLogMemory);
            }
            return tempLogMemCollection;
        }

        /// <summary>
        /// A fresh memory is built from the fields so that event updates do not change the source
        /// memory.
        /// </summary>
        private static TFTLogMemory CopyLogMemory(TFTLogMemory logMemoryToCopy)
        {
            ushort chanNumber = logMemoryToCopy.ChannelNumber;
            ushort chanCount = logMemoryToCopy.ChannelCount;
            uint value = logMemoryToCopy.Value;
            byte status = logMemoryToCopy.Status;
            TFTLogTimeDate timeDate = logMemoryToCopy.TimeDate;

            return new TFTLogMemory(chanNumber, chanCount, value, status, timeDate);
        }

        private static void UpdateLogMemoryCollection(TFTLogMemoryCollection logMemoryCollection, TFTLogSectorHeader sectorHeader, EventInfoCollection eventCollection)
        {
            Dictionary<ushort, TFTLogMemory> alarmMemories = new Dictionary<ushort, TFTLogMemory>();
            Dictionary<ushort, TFTLogMemory> statusMemories = new Dictionary<ushort, TFTLogMemory>();

            int index = 0;
            foreach (TFTLogMemory logMemory in logMemoryCollection) //Organize the logged memories into their respective alarm/status structures
            {
                //The first memories, as counted in the sector header, belong to the alarm log
                if (index < sectorHeader.AlarmLogChannelCount)
                {
                    try
                    {
                        // When the same channel number appears twice in a map, only the first
                        // memory is kept there.
                        alarmMemories.Add(logMemory.ChannelNumber, logMemory);
                    }
                    catch
                    {
                        //We will not let the log fail because of one bad memory.
                    }
                }
                else
                {
                    try
                    {
                        statusMemories.Add(logMemory.ChannelNumber, logMemory);
                    }
                    catch
                    {
                        //We will not let the log fail because of one  bad memory.
                    }
                }
                //incremented to know when we are in the status memories
                index++;
            }

            // Events are applied in collection order, so the last event for a channel decides its
            // final value, status and time.
            foreach (EventInfo eventInfo in eventCollection)
            {
                TFTLogMemory logMemory = null;
                switch (eventInfo.EventType)
                {
                    case (byte)EventInfo.EventTypes.Alarm:
                        {
                            try
                            {
                                // An event for a channel with no memory leaves logMemory null and
                                // is skipped.
                                logMemory = alarmMemories[eventInfo.ChannelNumber];
                            }
                            catch { }
                            break;
                        }
                    case (byte)EventInfo.EventTypes.Event:
                        {
                            try
                            {
                                logMemory = statusMemories[eventInfo.ChannelNumber];
                            }
                            catch { }
                            break;
                        }
                }

                //we need to increment the channel count to know how many
                //events the channel has been through
                if (logMemory != null)
                {
                    // Counts every event applied to this channel on top of the count copied from
                    // the sector.
                    logMemory.ChannelCount++;
                    //Replace the portions of the memory affected by the event
                    logMemory.Value = eventInfo.ProcessValue;
                    logMemory.Status = eventInfo.Status;
                    logMemory.TimeDate = eventInfo.EventTimeDate;
                }
            }
        }
        #endregion
    }
}
