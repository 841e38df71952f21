namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// Fixed-length label of up to 11 UTF-16 code units; the array and the string are kept in step,
    /// and a zero unit ends the text.
    /// </summary>
    class ChannelTag
    {
        public const int MaxTextLength = 11;
        /// <summary>
        /// Each character takes two bytes, so 11 characters fill 22 bytes.
        /// </summary>
        public const int ByteLength = 22; // 11 16bit words.

        private ushort[] _textArray = new ushort[MaxTextLength]; // Character array containing the text of the label.
        private string _text; // Text of the label.

        // Array of unicode characters.
        public ushort[] TextArray
        {
            get
            {
                return _textArray;
            }
            set
            {
                ushort[] recievedArray = value;
                // If the string is longer than 11 characters, it is trimmed.
                if (recievedArray.Length > MaxTextLength)
                {
                    // A fresh array is allocated so the caller's longer array is never kept; only
                    // its first 11 units are copied.
                    _textArray = new ushort[MaxTextLength];
                    System.Array.Copy(recievedArray, _textArray, MaxTextLength);
                }
                else
                {
                    SetArray(recievedArray);
                }
                // The text is rebuilt from the stored array, so it stops at the first zero unit
                // and may be shorter than the array given.
                SetText(_textArray);
            }
        }

        // String of ASCII characters.
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                string newText = value;
                // If the string is longer than 11 characters, it is trimmed.
                if (newText.Length > MaxTextLength)
                {
                    // The first 11 characters are kept, e.g. "ABCDEFGHIJKLM" becomes
                    // "ABCDEFGHIJK", as the array setter keeps the first ones.
                    _text = newText.Substring(0, MaxTextLength);
                }
                else
                {
                    _text = newText;
                }
                SetArray(_text);
            }
        }

        void SetText(ushort[] textArray)
        {
            string text = "";
            for (int i = 0; i < textArray.Length; i++)
            {
                // Stops at the first zero so that padding never becomes part of the text.
                if (textArray[i] == 0x0000) break;
                text += ((char)textArray[i]).ToString();
            }
            _text = text;
        }

        void SetArray(string text)
        {
            // At exactly 11 characters the other branch fills every slot, so no padding is needed.
            if (text.Length < MaxTextLength)
            {
                int i = 0;
                for (; i < text.Length; i++)
                {
                    _textArray[i] = text[i];
                }
                for (; i < _textArray.Length; i++) // Clear any left over characters.
                {
                    _textArray[i] = 0x0000; // NULL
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
        void SetArray(ushort[] textArray)
        {
            // An array longer than 11 leaves the stored array unchanged; the public setter copies
            // such arrays itself before getting here.
            if (textArray.Length > MaxTextLength) // Illegal parameter
                return;
            int i = 0;
            for (; i < textArray.Length; i++)
            {
                _textArray[i] = textArray[i];
            }
            for (; i < MaxTextLength; i++)
            {
                _textArray[i] = 0x0000;
            }
        }
    }
}
