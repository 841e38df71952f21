using System;

namespace FirmwareTool.TFT_Logging_1131
{
    /// <summary>
    /// A fixed 50-byte ASCII name field, kept both as a string and as a zero-padded byte array.
    /// Each setter updates the other form.
    /// </summary>
    internal class Log1131HeaderText
    {
        public const int MaxTextLength = LogFile1131ItemHeader.ByteLengthStr;
        public const int ByteLength = MaxTextLength;

        private string _text;
        private byte[] _textArray = new byte[MaxTextLength];

        /// <summary>
        /// Text array setter/getter
        /// </summary>
        public byte[] TextArray
        {
            // This returns the stored array itself, so changing its bytes does not update Text.
            get => _textArray; 
            set
            {
                var valueToSet = value;

                // An oversized array keeps its first 50 bytes, as the Text setter keeps the first
                // 50 characters.
                if (valueToSet.Length > MaxTextLength)
                {
                    // in this case, there are too many items and the end needs to be cut off
                    _textArray = new byte[MaxTextLength];
                    Array.Copy(valueToSet, _textArray, MaxTextLength);
                }
                else
                {
                    SetArray(valueToSet);
                }

                SetText(_textArray);
            }
        }

        /// <summary>
        /// Text getter/setter
        /// </summary>
        public string Text
        {
            get => _text; 
            set   
            {
                var valueToSet = value;

                if (valueToSet.Length > MaxTextLength)
                {
                    // The end is cut off: a 60-character string keeps its first 50. A null value
                    // throws at the Length check.
                    _text = valueToSet.Substring(0, MaxTextLength);
                }
                else
                {
                    _text = valueToSet;
                }

                SetArray(_text);
            }
        }

        /// <summary>
        /// Constructor to initialize the text with the input text
        /// </summary>
        /// <param name="text">Text to initialize with</param>
        public Log1131HeaderText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Sets the text based upon the textArray
        /// </summary>
        /// <param name="textArray">text array</param>
        private void SetText(byte[] textArray)
        {
            var textItems = "";
            for (var i = 0; i < textArray.Length; i++)
            {
                // An embedded zero ends the text, so bytes after it are never read back.
                if (textArray[i] == 0)
                    break;
                textItems += ((char)textArray[i]).ToString();
            }

            _text = textItems;
        }

        /// <summary>
        /// Sets the text array based on the given text
        /// </summary>
        /// <param name="text">text to use to set the text</param>
        private void SetArray(string text)
        {
            if (text.Length < MaxTextLength)
            {
                // in this case, there are not enough items to completely fill the text box
                var i = 0;
                for (; i < text.Length; i++)
                {
                    // The byte cast keeps only the low 8 bits of each character.
                    _textArray[i] = (byte)text[i];
                }

                for (; i < _textArray.Length; i++)
                {
                    _textArray[i] = 0;
                }
            }
            else
            {
                // in this case, there are the correct amount of items to exactly fill the text box
                for (var i = 0; i < MaxTextLength; i++)
                {
                    // A 50-character text fills the array with no terminating zero; the field
                    // length alone marks its end.
                    _textArray[i] = (byte)text[i];
                }
            }
        }
        
        /// <summary>
        /// Sets the text array to the input array
        /// </summary>
        /// <param name="textArray">input array to use to set the text array</param>
        private void SetArray(byte[] textArray)
        {
            // Within this class, the TextArray setter only passes arrays of 50 bytes or fewer.
            if (textArray.Length > MaxTextLength)
            {
                // in this case, there are too many items and the array is left unchanged
            }
            else
            {
                var i = 0;

                for (; i < textArray.Length; i++)
                {
                    _textArray[i] = textArray[i];
                }

                for (; i < MaxTextLength; i++)
                {
                    _textArray[i] = 0;
                }
            }
        }
    }
}
