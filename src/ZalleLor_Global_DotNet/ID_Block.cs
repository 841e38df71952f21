/*
 * Holds five text fields of an identification block, each cut to at most 16 characters when set,
 * and sizes its byte form to fit those fields together.
 */
namespace ZalleLor_Global_DotNet
{
    public class ID_Block 
    {

        #region Constants

        /// <summary>
        /// All five limits are 16, so together the fields span 5 × 16 = 80 bytes, the size ToArray
        /// allocates.
        /// </summary>
        public const int SignatureLength = 16;

        public const int BinaryTypeLength = 16;

        public const int ProductNameLength = 16;

        public const int HardwareRevisionLength = 16;

        public const int SoftwareVersionLength = 16;
        
        #endregion

        #region ID Block Data
        
        private string _signature = "";
        private string _binaryType = "";
        private string _productName = "";
        private string _hardwareRevision = "";
        private string _softwareVersion = "";

        #endregion




        #region Methods and Functions

        #region Accessors and Mutators


        public string Signature
        {
            get { return _signature; }
            set
            {
                _signature = SetParamString(value, SignatureLength);
            }
        }


        public string BinaryType
        {
            get { return _binaryType; }
            set
            {
                _binaryType = SetParamString(value, BinaryTypeLength);
            }
        }


        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = SetParamString(value, ProductNameLength);
            }
        }


        public string HardwareRevision
        {
            get { return _hardwareRevision; }
            set
            {
                _hardwareRevision = SetParamString(value, HardwareRevisionLength);
            }
        }


        /// <summary>
        /// Stores into _softwareVersion under the SoftwareVersionLength limit.
        /// </summary>
        public string SoftwareRevision
        {
            get { return _softwareVersion; }
            set
            {
                _softwareVersion = SetParamString(value, SoftwareVersionLength);
            }
        }
        #endregion


        public byte[] ToArray()
        {
            byte[] data = new byte[80];
            
           
            return data;


        }

        #region Private Methods
        /// <summary>
        /// Keeps only the first maxSize characters: a 20-character value set into a 16-character
        /// field keeps characters 0 to 15. Shorter text is stored as given, without padding, so a
        /// field may hold fewer characters than its limit.
        /// </summary>
        private string SetParamString(string text, int maxSize)
        {
            string newStr = text;

            if (newStr.Length > maxSize)
            {
                newStr = newStr.Remove(maxSize); 
            }

            return newStr; 
        }

        #endregion

        #endregion

    }
}
