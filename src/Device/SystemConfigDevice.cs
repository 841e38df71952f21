/*
 * Holds one device's saved configuration. The constructor fixes its number, ip, product id,
 * language pack and checked state. An eight-slot IOM array and a BIOSOptions object start empty or
 * at their defaults. Both are handed out by reference, so the config reader fills them after
 * construction, placing the IOM numbered n at slot n - 1. The four-argument constructor leaves the
 * device unchecked.
 */
using System.Net;

namespace FirmwareTool.Device
{
    /// <summary>
    /// Contains the configurations for the chassis and it's iomodules
    /// </summary>
    public class SystemConfigDevice
    {
        /*----------------Auto Properties------------------*/
        public int DeviceNumber
        {
            get { return this._deviceNumber; }
        }
        public IPAddress DeviceIP
        {
            get { return this._ip; }
        }
        public string ProductID
        {
            get { return this._idProduct; }
        }
        public string LanguagePack
        {
            get { return this._languagePack; }
        }
        public bool Checked
        {
            get { return this._checked; }
        }
        /// <summary>
        /// Returns the array itself, not a copy, so callers can change its slots.
        /// </summary>
        public SystemConfigIOM[] IOMConfigCollection
        {
            get { return this._iomConfigCollection; }
        }
        public BIOSOptions BIOSOptions
        {
            get { return this._biosOptions; }
        }
        /*-------------------Properties--------------------*/
        /*-------------------Events------------------------*/
        /*-------------------Methods-----------------------*/
        /*-------------------Constructors------------------*/
        public SystemConfigDevice(int deviceNumber, IPAddress ip, string idProduct,
            string languagePack)
            : this(deviceNumber, ip, idProduct, languagePack, false) { }

        public SystemConfigDevice(int deviceNumber, IPAddress ip, string idProduct,
            string languagePack, bool isChecked)
        {
            this._deviceNumber = deviceNumber;
            this._ip = ip;
            this._idProduct = idProduct;
            this._languagePack = languagePack;
            this._checked = isChecked;
        }



        /*-------------------Members-----------------------*/
        private int _deviceNumber;
        private IPAddress _ip;
        private string _idProduct;
        private string _languagePack;
        private bool _checked;
        /// <summary>
        /// Public so the reader can assign slots directly; IOM numbers 1 to 8 map to indexes 0 to
        /// 7.
        /// </summary>
        public SystemConfigIOM[] _iomConfigCollection = new SystemConfigIOM[8];
        private BIOSOptions _biosOptions = new BIOSOptions();
    }
}
