/*
 * Holds one decoded log event: a timestamp, a 16-bit index and a 32-bit value. The constructor
 * sets them once and they are exposed read-only. TFTLog1131DataSet builds these from 14-byte
 * sector records, and the two string helpers turn a timestamp into zero-padded text.
 */
using System;

namespace FirmwareTool.TFT_Logging_1131
{
    class EventInfo1131
    {
        /// <summary>
        /// Size of one event record in a sector. EventInfo1131Collection multiplies it by its count
        /// to get ByteLength, and the sector parser steps through records 14 bytes at a time.
        /// </summary>
        public const int ByteLength = 14;

        private TFTLogTimeDate _eventTimeDate;
        private UInt16 _Index;
        private int _Value;

        public TFTLogTimeDate EventTimeDate
        {
            get
            {
                // Builds a new TFTLogTimeDate from the stored fields on every read, so changes a
                // caller makes to the returned object do not reach _eventTimeDate.
                return new TFTLogTimeDate
                {
                    Year = _eventTimeDate.Year,
                    Month = _eventTimeDate.Month,
                    Day = _eventTimeDate.Day,
                    Hour = _eventTimeDate.Hour,
                    Minute = _eventTimeDate.Minute,
                    Second = _eventTimeDate.Second,
                    CentiSecond = _eventTimeDate.CentiSecond,
                    TimeValid = _eventTimeDate.TimeValid
                };
            }
        }

        public UInt16 Index
        {
            get { return _Index; }
        }

        public int Value
        {
            get
            {
                return _Value;
            }
        }


        /// <summary>
        /// Formats the timestamp passed in, not this event's own, as year-month-day and pads each
        /// part to at least two digits. Year 5, Month 3, Day 9 gives "05-03-09", while a
        /// three-digit year such as 123 is kept whole.
        /// </summary>
        public string GetDateString(TFTLogTimeDate timeDate)
        {
            string strDateYear = timeDate.Year.ToString();
            string strDateMonth = timeDate.Month.ToString();
            string strDateDay = timeDate.Day.ToString();

            if (strDateYear.Length < 2)
            {
                strDateYear = "0" + strDateYear;
            }

            if (strDateMonth.Length < 2)
            {
                strDateMonth = "0" + strDateMonth;
            }

            if (strDateDay.Length < 2)
            {
                strDateDay = "0" + strDateDay;
            }

            return strDateYear + "-" + strDateMonth + "-" + strDateDay;
        }

        /// <summary>
        /// Uses the same padding as GetDateString for hour, minute and second. CentiSecond is left
        /// out, so 7:05:30 gives "07:05:30" whatever its centiseconds are.
        /// </summary>
        public string GetTimeString(TFTLogTimeDate timeDate)
        {
            string strTimeHour = timeDate.Hour.ToString();
            string strTimeMinute = timeDate.Minute.ToString();
            string strTimeSecond = timeDate.Second.ToString();

            if (strTimeHour.Length < 2)
            {
                strTimeHour = "0" + strTimeHour;
            }

            if (strTimeMinute.Length < 2)
            {
                strTimeMinute = "0" + strTimeMinute;
            }

            if (strTimeSecond.Length < 2)
            {
                strTimeSecond = "0" + strTimeSecond;
            }

            return strTimeHour + ":" + strTimeMinute + ":" + strTimeSecond;
        }

        public EventInfo1131(TFTLogTimeDate timeDate, UInt16 Index, int Value)
        {
            _eventTimeDate = timeDate;
            _Index = Index;
            _Value = Value;
        }
    }
}
