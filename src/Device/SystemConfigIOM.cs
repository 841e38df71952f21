namespace FirmwareTool.Device
{
    /// <summary>
    /// Container for iomodule configuration for management inside the firmware update tool
    /// </summary>
    public class SystemConfigIOM
    {
        /*----------------Auto Properties------------------*/
        public int IOMNumber {
            get
            {
                return this._iomNumber;
            }
            // The setters discard the value, so assigning these properties has no effect; the Set
            // methods are the only way to change state after construction.
            set
            {

            }
        }
        public bool Checked {
            get
            {
                return this._checked;
            }
            set
            {

            }
        }
        public bool CheckApp
        {
            get
            {
                return this._checkApp;
            }
            set
            {

            }
        }
        public bool CheckLoader
        {
            get
            {
                return this._checkLoader;
            }
            set
            {

            }
        }
        public string Application
        {
            get
            {
                return this._application;
            }
            set
            {

            }
        }
        
        /// <summary>
        /// Sets the value for isChecked
        /// </summary>
        /// <param name="i_bValue">Value to set</param>
        public void SetChecked(bool i_bValue)
        {
            this._checked = i_bValue;
        }

        /// <summary>
        /// Set the value for checkApp
        /// </summary>
        /// <param name="i_bValue">Value to set</param>
        public void SetCheckApp(bool i_bValue)
        {
            this._checkApp = i_bValue;
        }

        /// <summary>
        /// Set the value for check loder
        /// </summary>
        /// <param name="i_bValue">Value to set</param>
        public void SetCheckLoader(bool i_bValue)
        {
            this._checkLoader = i_bValue;
        }
        
        /// <summary>
        /// Set the application of the IOM
        /// </summary>
        /// <param name="i_strValue">Value to set</param>
        public void SetApplication(string i_strValue)
        {
            this._application = i_strValue;
        }

        /*-------------------Properties--------------------*/
        /*-------------------Events------------------------*/
        /*-------------------Methods-----------------------*/
        /*-------------------Constructors------------------*/

        public SystemConfigIOM(int iomNumber) :
            this(iomNumber, false, "STD", false, false) { }

        /// <summary>
        /// The parameters are in a different order from the writer's element order; the reader
        /// passes loader before app to match this signature.
        /// </summary>
        public SystemConfigIOM(int iomNumber, bool isChecked, string application,
            bool isCheckLoader, bool isCheckApp)
        {
            this._iomNumber = iomNumber;
            this._checked = isChecked;
            this._application = application;
            this._checkLoader = isCheckLoader;
            this._checkApp = isCheckApp;
        }

        /*-------------------Members-----------------------*/
        private int _iomNumber;
        private bool _checked;
        private bool _checkLoader;
        private bool _checkApp;
        private string _application;
    }
}
