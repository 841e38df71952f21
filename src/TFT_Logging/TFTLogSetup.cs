/*
 * Turns channel numbers from log events and log memories into display strings for engineering
 * unit, tag, trigger and status. It uses a channel info collection keyed by channel index and two
 * status text stores. Most overloads forward a ChannelNumber to the ushort form, which looks the
 * channel up through the collection indexer and returns a fallback string when it gets null. The
 * channel's StatIndex decides digital versus analog and alarm versus status, and also locates its
 * status text entry. LimitType chooses how the remaining status bits map to texts. ByteLength
 * follows the channel collection through the CountChanged handler hooked up in the constructor.
 */
using System;

namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// Contains information about logging channels and log text.
    /// </summary>
    class TFTLogSetup
    {
        #region Private members
        /// <summary>
        /// Fixed base size. ChannelInfo_CountChanged adds the channel collection's ByteLength to it
        /// each time that event fires.
        /// </summary>
        private int _byteLength = 11954;
        private ushort _validEntries;
        /// <summary>
        /// The constructor creates two slots that start null. GetAssociatedStatus reads slot 0, so
        /// it must be assigned before status lookups.
        /// </summary>
        private StatusTextStore[] _statusTexts;
        private LoggingChannelInfoCollection _channelInfo;
        #endregion

        #region Public properties
        public LoggingChannelInfoCollection Channels
        {
            get { return _channelInfo; }
        }

        public int ByteLength
        {
            get { return _byteLength; }
        }

        public ushort ValidEntries
        {
            get { return _validEntries; }
            set { _validEntries = value; }
        }

        public StatusTextStore[] StatusTexts
        {
            get { return _statusTexts; }
            set { _statusTexts = value; }
        }
        #endregion

        #region Constructuion
        public TFTLogSetup()
        {
            _statusTexts = new StatusTextStore[2];
            _channelInfo = new LoggingChannelInfoCollection();
            // This subscription is what ties ByteLength to later Add and Clear calls on Channels.
            _channelInfo.CountChanged += new EventHandler(ChannelInfo_CountChanged);
        }
        #endregion

        #region Event handlers
        private void ChannelInfo_CountChanged(object sender, EventArgs e)
        {
            _byteLength = 11954 + _channelInfo.ByteLength;
        }
        #endregion

        #region Methods
        public string GetAssociatedEngUnit(EventInfo eventRelation)
        {
            return GetAssociatedEngUnit(eventRelation.ChannelNumber);
        }

        public string GetAssociatedEngUnit(TFTLogMemory memoryRelation)
        {
            return GetAssociatedEngUnit(memoryRelation.ChannelNumber);
        }

        public string GetAssociatedEngUnit(ushort channelIndex)
        {
            //Search the collection for the logging channel info
            LoggingChannelInfo channelInfo = Channels[channelIndex];
            // A missing channel gives "Unknown" rather than null.
            if (channelInfo == null)
            {
                return "Unknown";
            }
            // StatIndex below 32 marks a digital channel, which has no unit, so EngineeringUnits
            // is not read.
            if (channelInfo.StatIndex < 32)
            {
                return "Digital";
            }
            // Uses slot 0 of the unit pair, which must be set for analog channels.
            return channelInfo.EngineeringUnits[0].Text;
        }

        public string GetAssociatedTag(EventInfo eventRelation)
        {
            return GetAssociatedTag(eventRelation.ChannelNumber);
        }

        public string GetAssociatedTag(TFTLogMemory memoryRelation)
        {
            return GetAssociatedTag(memoryRelation.ChannelNumber);
        }

        public string GetAssociatedTag(ushort channelIndex)
        {
            //Search the collection for the logging channel info
            LoggingChannelInfo channelInfo = Channels[channelIndex];
            if (channelInfo == null)
            {
                // A missing channel shows its index, e.g. channel 17 gives "Ref! 17".
                return "Ref! " + channelIndex.ToString();
            }
            return channelInfo.Tag.Text;
        }

        public string GetAssociatedTrigger(EventInfo eventRelation)
        {
            // The event's byte EventType is cast to the enum before dispatch.
            return GetAssociatedTrigger(eventRelation.ChannelNumber, (EventInfo.EventTypes)eventRelation.EventType);
        }

        public string GetAssociatedTrigger(TFTLogMemory logMemory, EventInfo.EventTypes eventType)
        {
            // Only Alarm and Event are forwarded, both to the same overload. Any other type
            // returns "Unknown" without a channel lookup.
            switch (eventType)
            {
                case EventInfo.EventTypes.Alarm:
                    {
                        return GetAssociatedTrigger(logMemory.ChannelNumber, eventType);
                    }
                case EventInfo.EventTypes.Event:
                    {
                        return GetAssociatedTrigger(logMemory.ChannelNumber, eventType);
                    }
                default:
                    {
                        return "Unknown";
                    }
            }
        }
        //Get the trigger or alarm content from the channel
        public string GetAssociatedTrigger(ushort channelIndex, EventInfo.EventTypes eventType)
        {
            //Search the collection for the logging channel info
            LoggingChannelInfo channelInfo = Channels[channelIndex];
            if (channelInfo == null)
            {
                return "Unknown";
            }
            switch (eventType)
            {
                case EventInfo.EventTypes.Alarm:
                    {
                        // Alarm entries report only whether the channel's StatIndex is an alarm or
                        // a status point.
                        return AlarmOrStatus(channelInfo.StatIndex);
                    }
                case EventInfo.EventTypes.Event:
                    {
                        // Event entries show the channel's trigger delta, formatted by its
                        // StatIndex range.
                        return ConvertTriggerDelta(channelInfo.StatIndex, channelInfo.TriggerDelta);
                    }
                default:
                    {
                        return "Unknown";
                    }
            }
        }

        /// <summary>
        /// StatIndex 0–15 and 32–47 give "&lt;a&gt;", 16–31 and 48–63 give "&lt;s&gt;", and
        /// anything else gives "Unknown".
        /// </summary>
        public string AlarmOrStatus(int statIndex)
        {
            if (DigitalAlarm(statIndex) || AnalogAlarm(statIndex))
            {
                return "<a>";
            }
            else if (DigitalStatus(statIndex) || AnalogStatus(statIndex))
            {
                return "<s>";
            }
            return "Unknown";
        }

        public string ConvertTriggerDelta(int statIndex, ushort deltaValue)
        {
            // Digital channels encode the transition as 1000, 2000 or 3000; any other delta gives
            // "Unknown".
            if (statIndex < 32)
            {
                switch (deltaValue)
                {
                    case 1000:
                        return "-|1";
                    case 2000:
                        return "0|1";
                    case 3000:
                        return "1|0";
                    default:
                        return "Unknown";
                }
            }
            else if (statIndex > 31 && statIndex < 64)
            {
                // Analog deltas are stored in thousandths, so 2500 becomes 2.5 and prints "2.5".
                // The en-US culture keeps a dot as the decimal separator whatever the machine
                // culture.
                double delta = deltaValue / 1000d;
                return delta.ToString(new System.Globalization.CultureInfo("en-US"));
            }
            return "Unknown";
        }

        public string GetAssociatedStatus(EventInfo eventRelation)
        {
            return GetAssociatedStatus(eventRelation.ChannelNumber, eventRelation.Status);
        }

        public string GetAssociatedStatus(TFTLogMemory memoryRelation)
        {
            return GetAssociatedStatus(memoryRelation.ChannelNumber, memoryRelation.Status);
        }

        public string GetAssociatedStatus(ushort channelIndex, int status)
        {
            //Search the collection for the logging channel info
            LoggingChannelInfo channelInfo = Channels[channelIndex];
            if (channelInfo == null)
            {
                return "Unknown";
            }
            //Which system's worth of status texts do we have to go through?
            int systemIndex = channelInfo.StatIndex / 16;
            // Each system holds sixteen texts, so StatIndex 37 selects system 2, text 5.
            int textIndex = channelInfo.StatIndex % 16;

            //Get the status text
            StatusText statText = _statusTexts[0].SystemTexts[systemIndex][textIndex];

            //Go through status options
            //Going from most handled to least handled.
            if ((status & 0x08) == 0x08)
            {
                // Flags are tested in this order, so a status with several flags set reports the
                // first match, e.g. 0x28 gives "Average", not "Inhibit".
                return "Average";
            }
            else if ((status & 0x20) == 0x20)
            {
                return "Inhibit";
            }
            else if ((status & 0x80) == 0x80)
            {
                return "Skip";
            }
            else if ((status & 0x10) == 0x10)
            {
                return "Rate";
            }
            else if ((status & 0x40) == 0x40)
            {
                // Flag 0x40 reads the fourth text of the entry.
                return statText[3].Name.Text;
            }
            //most things handled, check for normal
            else if (status == 0)
            {
                // Only a status of exactly 0 reads the first text.
                return statText[0].Name.Text;
            }
            //Now we check for limit related statuses
            switch (channelInfo.LimitType)
            {
                // At this point no bit from 0x08 to 0x80 is set and status is non-zero. Each
                // handler maps the low bits to text slot 1 or 2; for example, LimitType 2 with
                // status 0x05 gives slot 2. LimitType values above 5 fall through to "Unknown".
                case 0: //None
                    {
                        return GetLimitStatusNoneText(statText, status);
                    }
                case 1: //V low, limit, high
                    {
                        return GetLimitStatusVLL(statText, status);
                    }
                case 2: //Low, high
                    {
                        return GetLimitStatusLH(statText, status);
                    }
                case 3: //High, very high
                    {
                        return GetLimitStatusHVH(statText, status);
                    }
                case 4: //Low
                    {
                        return GetLimitStatusLow(statText, status);
                    }
                case 5: //High
                    {
                        return GetLimitStatusHigh(statText, status);
                    }
            }

            //Final default answer
            return "Unknown";
        }

        private static string GetLimitStatusNoneText(StatusText statText, int status)
        {
            // Ignores status and always returns text slot 1.
            return statText[1].Name.Text;
        }

        private static string GetLimitStatusVLL(StatusText statText, int status)
        {
            // 0x01 maps to slot 1 and 0x03 to slot 2.
            switch (status)
            {
                case 0x01:
                    return statText[1].Name.Text;
                case 0x03:
                    return statText[2].Name.Text;
                default:
                    return "Unknown";
            }
        }

        private static string GetLimitStatusLH(StatusText statText, int status)
        {
            switch (status)
            {
                // 0x03 maps to slot 1 and 0x05 to slot 2.
                case 0x03:
                    return statText[1].Name.Text;
                case 0x05:
                    return statText[2].Name.Text;
                default:
                    return "Unknown";
            }
        }

        private string GetLimitStatusHVH(StatusText statText, int status)
        {
            switch (status)
            {
                // 0x05 maps to slot 1 and 0x07 to slot 2.
                case 0x05:
                    return statText[1].Name.Text;
                case 0x07:
                    return statText[2].Name.Text;
                default:
                    return "Unknown";
            }
        }

        private string GetLimitStatusLow(StatusText statText, int status)
        {
            switch (status)
            {
                // Both 0x01 and 0x03 map to slot 1.
                case 0x01:
                    return statText[1].Name.Text;
                case 0x03:
                    return statText[1].Name.Text;
                default:
                    return "Unknown";
            }
        }

        private string GetLimitStatusHigh(StatusText statText, int status)
        {
            switch (status)
            {
                // Both 0x05 and 0x07 map to slot 2.
                case 0x05:
                    return statText[2].Name.Text;
                case 0x07:
                    return statText[2].Name.Text;
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// These four checks split StatIndex into bands of 16, and AlarmOrStatus combines them into
        /// alarm or status.
        /// </summary>
        private bool DigitalAlarm(int statIndex)
        {
            if (statIndex < 16)
            {
                return true;
            }
            return false;
        }
        private bool DigitalStatus(int statIndex)
        {
            if (statIndex > 15 && statIndex < 32)
            {
                return true;
            }
            return false;
        }

        private bool AnalogAlarm(int statIndex)
        {
            if (statIndex > 31 && statIndex < 48)
            {
                return true;
            }
            return false;
        }

        private bool AnalogStatus(int statIndex)
        {
            if (statIndex > 47 && statIndex < 64)
            {
                return true;
            }
            return false;
        } 
        #endregion
    }
}
