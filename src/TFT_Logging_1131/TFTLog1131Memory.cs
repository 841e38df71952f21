/*
 * Holds one logged value record: a variable index, an int value and its timestamp, all set by the
 * constructor and replaceable through the properties.
 */
using System;

namespace FirmwareTool.TFT_Logging_1131
{
    internal class TFTLog1131Memory
    {
        /// <summary>
        /// Bytes per record; TFTLog1131MemoryCollection multiplies this by its count, so changing
        /// it changes how soon a sector fills.
        /// </summary>
        public const int ByteLength = 14;

        private ushort _Index;
        private int _value;
        private TFTLogTimeDate _timeDate;

        public ushort Index
        {
            get => _Index; 
            set => _Index = value;
        }

        public int Value
        {
            get => _value; 
            set => _value = value;
        }

        public TFTLogTimeDate TimeDate
        {
            // The getter builds a fresh object field by field, so changes a caller makes to what
            // it gets back never reach the stored timestamp.
            get => new TFTLogTimeDate()
            {
                Year = _timeDate.Year,
                Month = _timeDate.Month,
                Day = _timeDate.Day,
                Hour = _timeDate.Hour,
                Minute = _timeDate.Minute,
                Second = _timeDate.Second,
                CentiSecond = _timeDate.CentiSecond,
                TimeValid = _timeDate.TimeValid
            };
            set => _timeDate = value;
        }

        /// <summary>
        /// Argumentative constructor
        /// </summary>
        /// <param name="Index">ushort Variable Name Index</param>
        /// <param name="value">int variable value</param>
        /// <param name="timeDate">TFTLogTimeDate object with the date/time</param>
        public TFTLog1131Memory(ushort Index, int value, TFTLogTimeDate timeDate)
        {
            this._Index = Index;
            this._value = value;
            this._timeDate = timeDate;
        }
    }
}
