/*
 * Stores channel info records keyed by ChannelIndex, up to 800 entries, and reports size changes
 * to listeners. Add and Clear are the only mutators. Each successful change sets Count, whose
 * setter raises CountChanged and recomputes ByteLength at 56 bytes per entry. The indexer returns
 * null for an unknown index, and TFTLogSetup's lookups test for that null.
 */
using System;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// A collection for containing and logging info for a group of channels
    /// </summary>
    class LoggingChannelInfoCollection
    {
        #region AddSuccess Enum
        public enum AddSuccess
        {
            /// <summary>
            /// Add returns these as int, so callers compare against the cast values.
            /// </summary>
            ExistingKey = -1,
            MaxCountReached = 0,
            Successful = 1
        }
        #endregion

        #region Constants
        public const int MaxChannelInfo = 800;
        #endregion

        #region Private Members
        /// <summary>
        /// Keyed by each record's ChannelIndex, so two records with the same index cannot coexist.
        /// </summary>
        private Dictionary<ushort, LoggingChannelInfo> _logChanInfoSet = new Dictionary<ushort, LoggingChannelInfo>();
        private int _count;
        private int _byteLength;
        #endregion

        #region Events
        public event EventHandler CountChanged;
        #endregion

        #region Public Properties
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

        public int Count
        {
            get { return _count; }
            private set
            {
                _count = value;
                OnCountChanged(new EventArgs());
                // For example, 3 entries give 3 × 56 = 168 bytes.
                ByteLength = _count * LoggingChannelInfo.ByteLength;
            }
        }

        public int ByteLength
        {
            get { return _byteLength; }
            private set { _byteLength = value; }
        } 
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a logging channel info structure to the collection
        /// </summary>
        /// <param name="channelInfoToAdd">The channel info to add.</param>
        /// <returns>An AddSuccess value.</returns>
        public int Add(LoggingChannelInfo channelInfoToAdd)
        {
            // The cap is checked before the key, so a full collection reports MaxCountReached even
            // for a duplicate index.
            if (_logChanInfoSet.Count >= MaxChannelInfo)
            {
                return (int)AddSuccess.MaxCountReached;
            }

            // A null record throws here.
            ushort channelIndex = channelInfoToAdd.ChannelIndex;

            if (_logChanInfoSet.ContainsKey(channelIndex))
            {
                return (int)AddSuccess.ExistingKey;
            }
            _logChanInfoSet.Add(channelIndex, channelInfoToAdd);
            // Count is set only on success, so rejected adds raise no CountChanged.
            Count = _logChanInfoSet.Count;
            return (int)AddSuccess.Successful;
        }
        /// <summary>
        /// Removes all entries from the collection.
        /// </summary>
        public void Clear()
        {
            _logChanInfoSet.Clear();
            // Raises CountChanged even when the collection was already empty.
            Count = 0;
        } 
        #endregion

        #region Event Triggers
        protected virtual void OnCountChanged(EventArgs e)
        {
            if (CountChanged != null)
            {
                CountChanged(this, e);
            }
        }
        #endregion
    }
}
