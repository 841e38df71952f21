/*
 * Keeps a channel tag both as a string and as a fixed 11-slot array of UTF-16 code units padded
 * with zeros. Each setter writes one form and rebuilds the other through the private helpers, so
 * the two stay in step. Input longer than 11 is cut to its first 11 characters on either path. A
 * null value passed to either setter throws at its Length check.
 */
using System;
using System.Collections.Generic;

namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// The ChannelTag identifies each log channel to the user, almost like 
    /// a description or title. The tags are also a setup value the user can 
    /// change independently or as part of the system setup.
    /// </summary>
    class ChannelTag
    {
        #region Members
        public const int MaxTextLength = 11;
        /// <summary>
        /// Eleven ushort slots at two bytes each give 22 bytes.
        /// </summary>
        public const int ByteLength = 22;
        private ushort[] _textArray = new ushort[MaxTextLength];
        private string _text;
        public ushort[] TextArray
        {
            // The getter hands out the backing array itself, not a copy.
            get { return _textArray; }
            set
            {
                ushort[] buffArray = value;
                // An oversized array is replaced by a new one holding its first 11 slots, because
                // SetArray(ushort[]) returns without copying for such input.
                if (buffArray.Length > MaxTextLength)
                {
                    _textArray = new ushort[MaxTextLength];
                    Array.Copy(buffArray, _textArray, MaxTextLength);
                }
                else
                {
                    SetArray(buffArray);
                }
                // Text is rebuilt from the stored slots, so an array starting 'A','B',0,'C' reads
                // back as "AB".
                SetText(_textArray);
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                string buffText = value;
                // When too long, the end is cut off and the first 11 characters are kept, so
                // "ABCDEFGHIJKLM" becomes "ABCDEFGHIJK", as the array setter does.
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
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads slots up to the first zero and casts each one to a char; a zero in slot 0 gives an
        /// empty string.
        /// </summary>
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
            // A shorter string is copied and the remaining slots are zeroed, e.g. "PT1" fills
            // slots 0–2 and zeros 3–10. A string of exactly 11 characters fills every slot and
            // leaves no terminating zero.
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
