using System;
using System.Globalization;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Channel setup: a 2-byte entry count followed by 32-byte channel entries. ByteLength follows
    /// the channel count through CountChanged.
    /// </summary>
    class TFTLog1131Setup
    {
        private int _byteLength = SIZEOF.USHORT;
        private ushort _validEntries;
        private LoggingChannelInfoCollection _channelInfo = new LoggingChannelInfoCollection();

        public LoggingChannelInfoCollection Channels
        {
            get { return _channelInfo; }
        }

        /// <summary>
        /// Holds the total byte length of the log setup.
        /// </summary>
        public int ByteLength
        {
            get { return _byteLength; }
        }

        public ushort ValidEntries
        {
            get { return _validEntries; }
            set { _validEntries = value; }
        }

        /// <summary>
        /// Initializes objects.
        /// </summary>
        public TFTLog1131Setup()
        {
            _channelInfo.CountChanged += ChannelInfo_CountChanged;
        }

        /// <summary>
        /// Subroutine that is triggered whenever the number of channels in the channel info collection object is changed.
        /// This routine adds all the channel info byte lengths together.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChannelInfo_CountChanged(object sender, EventArgs e)
        {
            _byteLength = SIZEOF.USHORT + _channelInfo.ByteLength;
        }

        /// <summary>
        /// Determines which alarm or status is used from the statIndex.
        /// </summary>
        /// <param name="statIndex"></param>
        /// <returns></returns>
        public string AlarmOrStatus(int statIndex)
        {
            if (DigitalAlarm(statIndex) || AnalogAlarm(statIndex))
            {
                return "<a>";
            }

            if (DigitalStatus(statIndex) || AnalogStatus(statIndex))
            {
                return "<s>";
            }

            return "Unknown";
        }

        /// <summary>
        /// Converts the triggerdelta value to a string value depending on if it's a digital alarm.
        /// </summary>
        /// <param name="statIndex"></param>
        /// <param name="deltaValue"></param>
        /// <returns></returns>
        public string ConvertTriggerDelta(int statIndex, UInt16 deltaValue)
        {
            // Negative indexes also take this digital branch.
            if (statIndex < 32)
            {
                switch (deltaValue)
                {
                    case (1000):
                        return "-|1";
                    case (2000):
                        return "0|1";
                    case (3000):
                        return "1|0";
                    default:
                        return "Unknown";
                }
            }

            if (statIndex > 31 && statIndex < 64)
            {
                return (deltaValue/1000d).ToString(new CultureInfo("en-US"));
            }

            return "Unknown";
        }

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
    }
}
