using System;

namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// Contains the status texts for both systems, and seperately the average, inhibit skip and RoC status texts.
    /// </summary>
    class StatusTextStore
    {
        /// <summary>
        /// Size in bytes of one store: 5888 for the system texts plus 4 texts of 22 bytes each.
        /// </summary>
        public const int ByteLength = 5976;
        public SystemStatusText SystemTexts = new SystemStatusText();
        public StatusText_Text Average;
        public StatusText_Text Inhibit;
        public StatusText_Text RateOfChange;
        public StatusText_Text Skip;
    }

    class SystemStatusText
    {
        public const int TxtTotalNumber = 4;
        public const int MaxTxtChoices = 16;
        /// <summary>
        /// 4 blocks of 16 texts of 92 bytes each gives 5888.
        /// </summary>
        public const int ByteLength = 5888;

        private StatusText[][] _statusTexts = new StatusText[TxtTotalNumber][];

        /// <summary>
        /// Every block is allocated up front, but its 16 entries stay null until filled.
        /// </summary>
        public SystemStatusText()
        {
            for (int i = 0; i < TxtTotalNumber; i++)
            {
                _statusTexts[i] = new StatusText[MaxTxtChoices];
            }
        }

        public StatusText[] this[int index]
        {
            get { return _statusTexts[index]; }
            set { _statusTexts[index] = value; }
        }
    }

    /// <summary>
    /// A wrapper to contain pieces of the undefined Status Text structure
    /// </summary>
    class StatusText
    {
        public const int MaxTextCollection = 4;
        /// <summary>
        /// 4 entries of 23 bytes each gives 92.
        /// </summary>
        public const int ByteLength = 92;

        private StatusTextColRec[] _statTxtCol = new StatusTextColRec[MaxTextCollection];

        public StatusTextColRec this[int index]
        {
            get
            {
                // Only the upper bound is checked; a negative index still fails, but with the
                // array's own exception.
                if (index > MaxTextCollection - 1)
                {
                    throw new ArgumentOutOfRangeException(index.ToString(), "Index out of bounds.");
                }
                return _statTxtCol[index];
            }
            set
            {
                if (index > MaxTextCollection - 1)
                {
                    throw new ArgumentOutOfRangeException(index.ToString(), "Index out of bounds.");
                }
                _statTxtCol[index] = value;
            }
        }
    }

    /// <summary>
    /// This structure only exists to ensure that the ByteLength property is only accessed from one order when
    /// populating the StatusText structure, there is no other value to it.
    /// </summary>
    public class StatusTextColRec
    {
        /// <summary>
        /// A 22-byte text plus one colour byte.
        /// </summary>
        public const int ByteLength = 23;

        private StatusText_Text _name;
        public byte Color;

        public StatusText_Text Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }

}
