/*
 * Holds a fixed pair of engineering unit texts, one per language slot. Each text is kept both as a
 * string and as six UTF-16 code units padded with zeros. The collection's slots start null and are
 * filled through its indexer, which throws from the array access for indexes outside 0–1. Each
 * EngineeringUnit keeps its two forms in step: every setter writes one form and rebuilds the
 * other, cutting input to its first six characters.
 */
using System;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging
{
    class EngineeringUnitCollection
    {
        public const int MaxLanguages = 2;
        /// <summary>
        /// Two units of 12 bytes each give 24.
        /// </summary>
        public const int ByteLength = 24;

        private EngineeringUnit[] _engUnits = new EngineeringUnit[MaxLanguages];

        public EngineeringUnit this[int index]
        {
            get { return _engUnits[index]; }
            // GetAssociatedEngUnit in TFTLogSetup reads slot 0, so that slot must be assigned for
            // analog channels.
            set { _engUnits[index] = value; }
        }
    }

    class EngineeringUnit
    {
        public const int MaxTextLength = 6;
        /// <summary>
        /// Six ushort slots at two bytes each give 12 bytes.
        /// </summary>
        public const int ByteLength = 12;

        private ushort[] _textArray = new ushort[MaxTextLength];
        private string _text;
        public ushort[] TextArray
        {
            get { return _textArray; }
            set
            {
                ushort[] buffArray = value;
                // An array longer than six is copied into a new six-slot array here, since
                // SetArray(ushort[]) leaves the stored slots untouched for such input.
                if (buffArray.Length > MaxTextLength)
                {
                    _textArray = new ushort[MaxTextLength];
                    Array.Copy(buffArray, _textArray, MaxTextLength);
                }
                else
                {
                    SetArray(buffArray);
                }
                // The string comes from the stored slots and ends at the first zero, so
                // 'm','A',0,0,0,0 reads back as "mA".
                SetText(_textArray);
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                string buffText = value;
                // When too long, the end is cut off and the first 6 characters are kept, so
                // "Celsius" becomes "Celsiu".
                if (buffText.Length > MaxTextLength)
                {
                    _text = buffText.Substring(0, MaxTextLength);
                }
                else
                {
                    _text = buffText;
                }
                SetArray(_text);
            }
        }

        #region Private Methods
        private void SetText(ushort[] textArray)
        {
            string text = "";
            for (int i = 0; i < textArray.Length; i++)
            {
                if (textArray[i] == 0x00)
                {
                    break;
                }
                else
                {
                    char c = (char)(textArray[i]);
                    text += c.ToString();
                }
            }

            _text = text;
        }

        private void SetArray(string text)
        {
            // A shorter string is copied and the rest is zeroed, e.g. "kPa" fills slots 0–2 and
            // zeros 3–5. Six or more characters fill every slot and leave no terminating zero.
            if (text.Length < MaxTextLength)
            {
                int i = 0;
                for (; i < text.Length; i++)
                {
                    _textArray[i] = text[i];
                }
                for (; i < _textArray.Length; i++)
                {
                    _textArray[i] = 0x00;
                }
            }
            else
            {
                for (int i = 0; i < MaxTextLength; i++)
                {
                    _textArray[i] = text[i];
                }
            }
        }

        private void SetArray(ushort[] textArray)
        {
            if (textArray.Length > MaxTextLength)
            {
                return;
            }
            int i = 0;
            for (; i < textArray.Length; i++)
            {
                _textArray[i] = textArray[i];
            }
            for (; i < MaxTextLength; i++)
            {
                _textArray[i] = 0x00;
            }
        } 
        #endregion

    }
}
