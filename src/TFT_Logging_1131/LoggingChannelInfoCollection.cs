using System;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Channel entries keyed by ChannelIndex. A duplicate index is rejected and at most 800 entries
    /// are held.
    /// </summary>
    class LoggingChannelInfoCollection
    {
        public enum AddSuccess
        {
            ExistingKey = -1, MaxCountReached = 0, Successful = 1
        };

        public const int MaxChannelInfo = 800;

        private int _count;
        private int _byteLength;

        public event EventHandler CountChanged;

        /// <summary>
        /// Returns the logging channel info object for the specified channel index.
        /// </summary>
        /// <param name="channelIndex"></param>
        /// <returns></returns>
        public LoggingChannelInfo this[ushort channelIndex]
        {
            get
            {

                if (_logChanInfoSet.ContainsKey(channelIndex))
                {
                    return _logChanInfoSet[channelIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Number of logging channel info objects in collection.
        /// </summary>
        public int Count
        {
            get { return _count; }
            private set
            {
                // ByteLength is updated before CountChanged fires, so a handler reading it sees the
                // new value.
                _count = value;
                ByteLength = _count * LoggingChannelInfo.ByteLength;
                OnCountChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Length of the collection in Bytes.
        /// </summary>
        public int ByteLength
        {
            get { return _byteLength; }
            private set { _byteLength = value; }
        }

        /// <summary>
        /// Adds the specified channel info object to the collection.
        /// </summary>
        /// <param name="channelInfoToAdd"></param>
        /// <returns></returns>
        public int Add(LoggingChannelInfo channelInfoToAdd)
        {
            if (_logChanInfoSet.Count >= MaxChannelInfo)
            {
                return (int)AddSuccess.MaxCountReached;
            }

            ushort index = channelInfoToAdd.ChannelIndex;
            if (_logChanInfoSet.ContainsKey(index))
            {
                return (int)AddSuccess.ExistingKey;
            }

            _logChanInfoSet.Add(index, channelInfoToAdd);
            Count = _logChanInfoSet.Count;
            return (int)AddSuccess.Successful;
        }

        /// <summary>
        /// Empties the collection.
        /// </summary>
        public void Clear()
        {
            _logChanInfoSet.Clear();
            Count = 0;
        }

        protected virtual void OnCountChanged(EventArgs e)
        {
            EventHandler handler = CountChanged;
            handler?.Invoke(this, e);
        }

        private Dictionary<ushort, LoggingChannelInfo> _logChanInfoSet =
            new Dictionary<ushort, LoggingChannelInfo>();
    }
}
