/*
 * Keeps the installation panel in step with the device or IO module chosen in the tree.
 * UpdatePanel refreshes nine file input pairs, each a file control with a check box. What the
 * device information says the device supports decides whether each pair is enabled. The node's
 * installationForm supplies the chosen paths and check states, and its uploadResultForm the upload
 * outcome, shown as text colour. The module part then goes to the IOMPanelHandler. Every control
 * change goes through InvokeMethods, so a worker thread may call in. The pair and module handler
 * properties must be set before UpdatePanel, because each update reads them.
 */
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

namespace FirmwareTool.Installation
{
    class InstallationPanelHandler
    {
        private static Color defaultColor = Color.Black;
        private static Color successfulUploadColor = Color.Green;
        private static Color failedUploadColor = Color.Red;

        /// <summary>
        /// Indexed by the integer value of UploadSuccess, so the order here must match that enum:
        /// NoAttempt, Successful, FailedAttempt. A new enum member needs a colour added here, or the lookup
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static Color[] controlBoxColors = new Color[]
        {
        defaultColor,  /* DeviceInstallResultForm.UploadSuccess.NoAttempt */
        successfulUploadColor,  /* DeviceInstallResultForm.UploadSuccess.Successful */
        failedUploadColor /* DeviceInstallResultForm.UploadSuccess.FailedAttempt */
        };

        /// <summary>
        /// Each pair carries a file control (a combo box for the application and language pack
        /// pairs, otherwise a text box), its check box, and that check box's CheckedChanged
        /// handler, which this class detaches while it sets the box itself.
        /// </summary>
        private FormDeviceInputPair _loaderPair;
        private FormDeviceInputPair _applicationPair;
        private FormDeviceInputPair _setupPair;
        private FormDeviceInputPair _retainPair;
        private FormDeviceInputPair _factoryPair;
        private FormDeviceInputPair _p1131rPair;
        private FormDeviceInputPair _p1131gPair;
        private FormDeviceInputPair _langpackPair;
        private FormDeviceInputPair _afasPair;
        private IOMPanelHandler    _iomPanelHandler;

        private const string       _unknownDevice = "Device Unknown";
        /// <summary>
        /// Shown wherever a file slot has nothing to offer. EnableTextBoxPairs also treats a path
        /// equal to this text as no file, and ParseDeviceFolderName returns it for a null or empty
        /// path.
        /// </summary>
        private const string       _noAvailableFWFile = "None Available";

        public FormDeviceInputPair LoaderPair
        {
            get { return _loaderPair; }
            set { _loaderPair = value; }
        }
        public FormDeviceInputPair ApplicationPair
        {
            get { return _applicationPair; }
            set { _applicationPair = value; }
        }
        public FormDeviceInputPair SetupPair
        {
            get { return _setupPair; }
            set { _setupPair = value; }
        }
        public FormDeviceInputPair RetainPair
        {
            get { return _retainPair; }
            set { _retainPair = value; }
        }
        public FormDeviceInputPair FactoryPair
        {
            get {return _factoryPair; }
            set { _factoryPair = value; }
        }
        public FormDeviceInputPair P1131RPair
        {
            get { return _p1131rPair; }
            set { _p1131rPair = value; }
        }
        public FormDeviceInputPair P1131GPair
        {
            get { return _p1131gPair; }
            set { _p1131gPair = value; }
        }
        public FormDeviceInputPair LangPackPair
        {
            get { return _langpackPair; }
            set { _langpackPair = value; }
        }
        public FormDeviceInputPair AFASPair
        {
            get { return _afasPair; }
            set { _afasPair = value; }
        }
        public IOMPanelHandler IOMPanelHandler
        {
            get { return _iomPanelHandler; }
            set { _iomPanelHandler = value; }
        }

        #region PanelUpdating
        /// <summary>
        /// Returns true only for the five board types listed; any other EthID_HW value counts as
        /// not stand-alone. The result makes application files get checked with false as
        /// FileCheck's last argument, and turns on the expected-name renaming of setup and 1131
        /// runtime paths.
        /// </summary>
        public bool IsStandAlonePanel( DeviceFileInformation devInfo )
        {
            bool result = false;

            //Determine if device is an SPM or PMD
            switch ( devInfo.EthID_HW )
            {
            case GlobalApp._brdType_WinWipers:
            case GlobalApp._brdType_NavLight:
            case GlobalApp._brdType_16chAP:
            case GlobalApp._brdType_FireAP:
            case GlobalApp._brdType_Bnwas:
                result = true;
                break;
            }

            return result;
        }

        public void UpdatePanel( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            // Computed once and passed to the three updates that behave differently for
            // stand-alone devices.
            bool stanalone = IsStandAlonePanel( devInfo );

            // Each of the nine calls touches only its own pair and its own fields of the node, so
            // they do not depend on one another's results.
            UpdateLoaderControl( nodeToHandle , devInfo );
            UpdateAppControl( nodeToHandle , devInfo , stanalone );
            UpdateSetupControls( nodeToHandle , devInfo , stanalone );
            UpdateRetainControls( nodeToHandle , devInfo );
            UpdateFactoryControls( nodeToHandle , devInfo );
            UpdateP1131RControls( nodeToHandle , devInfo , stanalone );
            UpdateP1131GControls( nodeToHandle , devInfo );
            UpdateLanguagePackControls( nodeToHandle , devInfo );
            UpdateAFASCFGControls( nodeToHandle , devInfo );

            // A device with modules shows its first module; one without has the module panel
            // cleared and disabled.
            if ( nodeToHandle.Nodes.Count > 0 )
            {
                //Update IOM Panel Informatioon
                PraxisIOMNode iomToHandle = nodeToHandle.Nodes[ 0 ] as PraxisIOMNode;
                _iomPanelHandler.EnablePanel();
                _iomPanelHandler.UpdatePanel( iomToHandle );
            }
            else
            {
                _iomPanelHandler.DisablePanel();
            }
        }

        /// <summary>
        /// Used when a module node is selected. The file pairs are still filled from the parent
        /// node, taken as a PraxisDeviceNode. The module panel then shows this module rather than
        /// the first one.
        /// </summary>
        public void UpdatePanel( PraxisIOMNode nodeToHandle , DeviceFileInformation devInfo )
        {
            PraxisDeviceNode devNodeToHandle = nodeToHandle.Parent as PraxisDeviceNode;
            bool stanalone = IsStandAlonePanel( devInfo );

            //Load files of device
            UpdateLoaderControl( devNodeToHandle , devInfo );
            UpdateAppControl( devNodeToHandle , devInfo , stanalone );
            UpdateSetupControls( devNodeToHandle , devInfo , stanalone );
            UpdateRetainControls( devNodeToHandle , devInfo );
            UpdateFactoryControls( devNodeToHandle , devInfo );
            UpdateP1131RControls( devNodeToHandle , devInfo , stanalone );
            UpdateP1131GControls( devNodeToHandle , devInfo );
            UpdateLanguagePackControls( devNodeToHandle , devInfo );
            UpdateAFASCFGControls( devNodeToHandle , devInfo );

            //Update IOM Panel Informatioon
            _iomPanelHandler.EnablePanel();
            _iomPanelHandler.UpdatePanel( nodeToHandle );
        }

        /// <summary>
        /// A null loaderFile means the device takes no loader, so the pair is cleared and disabled.
        /// Otherwise the pair shows the chosen loader name, its upload colour and its stored check
        /// state.
        /// </summary>
        private void UpdateLoaderControl( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            //Loader Loading
            if ( devInfo.loaderFile == null )
            {
                DisableTextBoxPairs( _loaderPair );
            }
            else
            {
                EnableTextBoxPairs( _loaderPair , nodeToHandle.installationForm.loaderFileName , (DeviceInstallResultForm.UploadSuccess) nodeToHandle.uploadResultForm.loaderUpload , nodeToHandle.installationForm.loaderFile );
            }
        }

        /// <summary>
        /// Fills the application combo with those files from GetApplicationFiles that pass
        /// FirmwareChecker.FileCheck. Each is looked up in the folder of the application file
        /// already chosen for this node. The chosen file is then selected.
        /// </summary>
        private void UpdateAppControl( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo , bool bStandAlone )
        {
            string[] appsFiles = devInfo.GetApplicationFiles();
            ComboBox comboAppCBox;

            //Application Update Loading
            if ( appsFiles == null )
            {
                DisableComboBoxPairs( _applicationPair );
            }
            else
            {
                comboAppCBox = _applicationPair.inputFileControl as ComboBox;

                //Reset Current Combo Box
                InvokeMethods.InvokeComboBoxClear( comboAppCBox );
                InvokeMethods.InvokeUpdateSelectedItem( comboAppCBox , null );
                InvokeMethods.InvokeUpdateSelectedText( comboAppCBox , null );
                InvokeMethods.InvokeUpdateForeColor( comboAppCBox , controlBoxColors[ nodeToHandle.uploadResultForm.applicationUpload ] );
                InvokeMethods.InvokeUpdateEnable( comboAppCBox , true );

                //Populate Combo Box
                string parentDir = ParseParentDirectory( nodeToHandle.installationForm.applicationFileName );
                foreach ( string appFile in appsFiles )
                {
                    if ( appFile != null )
                    {
                        string checkFile = parentDir + "\\" + appFile;
                        bool stanCheck = true;

                        // Stand-alone devices pass false as FileCheck's last argument; all others
                        // pass true.
                        if ( bStandAlone )
                        {
                            stanCheck = false;
                        }

                        if ( FirmwareChecker.FileCheck( checkFile , devInfo.idBlockHW , devInfo.EthID_HW , FirmwareChecker.BinaryTypeSignatures.CPL_FW , devInfo.idBlockProduct , stanCheck ) == FirmwareChecker.FirmwareCheckResults.Passed )
                        {
                            InvokeMethods.InvokeComboBoxAdd( comboAppCBox , appFile );
                        }
                    }
                }

                // If no candidate passed, the placeholder becomes the only entry, so the user sees
                // it rather than an empty list.
                if ( comboAppCBox.Items.Count == 0 )
                {
                    InvokeMethods.InvokeComboBoxAdd( comboAppCBox , _noAvailableFWFile );
                }

                // Selects the entry equal to the chosen file's name, or the first entry when none
                // is chosen. The check box then takes the node's stored state without firing its
                // handler.
                ExistingDeviceComboBoxSelector( comboAppCBox , nodeToHandle.installationForm.applicationFileName );
                CheckBoxNoTriggerChange( _applicationPair.inputCheckBox , _applicationPair.checkBoxEventHandler , nodeToHandle.installationForm.applicationFile );
                InvokeMethods.InvokeUpdateEnable( _applicationPair.inputCheckBox , true );
            }
        }

        /// <summary>
        /// For a stand-alone device with a setup file already chosen, the file name is swapped for
        /// the name GetExpectedCfgFile gives, but only if that file exists in the same folder. The
        /// new path is written back into installationForm, so it persists past this display. For
        /// example, "C:\cfg\a.cfg" with expected "b.cfg" becomes "C:\cfg\b.cfg" if that file
        /// exists; otherwise the old path stays.
        /// </summary>
        private void UpdateSetupControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo , bool bStandAlone )
        {
            //Setup Update Loading
            if ( !devInfo.setupFile )
            {
                DisableTextBoxPairs( _setupPair );
            }
            else
            {
                string setupPath = nodeToHandle.installationForm.setupFileName;

                //Profile Configuration Setup, for a setup file already chosen
                if(bStandAlone && setupPath != null)
                {
                    // Finds the rightmost backslash with a word character on each side, since
                    // RightToLeft makes Match return the last one. Its index splits the path, e.g.
                    // "C:\cfg\a.cfg" gives folder "C:\cfg\" and name "a.cfg". With no such
                    // backslash, both parts stay empty and the path is left alone.
                    string ptn = @"\b\\w*\b";
                    string currCfgName = "";
                    string currPath = "";
                    string newPath = "";

                    Match match = Regex.Match( setupPath , ptn , RegexOptions.RightToLeft );
                    if ( match.Success )
                    {
                        currCfgName = setupPath.Substring( match.Index + 1 , setupPath.Length - ( match.Index + 1 ) );
                        currPath = setupPath.Substring( 0 , match.Index+1 );
                    }

                    // The expected name comes from the node's device number and the board type in
                    // the node's own DeviceFileInfo.
                    string expCfgName = FormFirmwareTool.MyApp.GetExpectedCfgFile( nodeToHandle.DeviceNumber , nodeToHandle.DeviceFileInfo.EthID_HW );

                    //Update Setup Path for correct Spm or Pmd
                    if ( currCfgName != "" && currCfgName != expCfgName )
                    {
                        newPath = currPath + expCfgName;

                        // Only an existing file replaces the chosen path, so a missing expected
                        // file leaves the user's choice in place.
                        if ( File.Exists( newPath ) )
                        {
                            nodeToHandle.installationForm.setupFileName = newPath;
                            setupPath = nodeToHandle.installationForm.setupFileName;
                        }
                    }
                }

                EnableTextBoxPairs( _setupPair , setupPath , (DeviceInstallResultForm.UploadSuccess) nodeToHandle.uploadResultForm.setupUpload , nodeToHandle.installationForm.setupFile );
            }
        }

        private void UpdateRetainControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            //Retain Update Loading
            if ( !devInfo.retainFile )
            {
                DisableTextBoxPairs( _retainPair );
            }
            else
            {
                EnableTextBoxPairs( _retainPair , nodeToHandle.installationForm.retainFileName , (DeviceInstallResultForm.UploadSuccess)nodeToHandle.uploadResultForm.retainUpload , nodeToHandle.installationForm.retainFile );
            }
        }

        private void UpdateFactoryControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            //Factory Default Update Loading
            if ( !devInfo.FactoryFile )
            {
                DisableTextBoxPairs( _factoryPair );
            }
            else
            {
                EnableTextBoxPairs( _factoryPair , nodeToHandle.installationForm.factoryDefaultFileName , (DeviceInstallResultForm.UploadSuccess)nodeToHandle.uploadResultForm.factoryDefaultUpload , nodeToHandle.installationForm.factoryDefaultFile );
            }
        }

        /// <summary>
        /// Same renaming as for setup files, using GetExpected1113RFile; the rewritten runtime path
        /// is stored back in installationForm.
        /// </summary>
        private void UpdateP1131RControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo , bool bStandAlone )
        {
            //1131 Runtime Update Loading
            if ( !devInfo.p1131rFile )
            {
                DisableTextBoxPairs( _p1131rPair );
            }
            else
            {
                string firmWarePath = nodeToHandle.installationForm.p1131rFileName;

                //1131 Runtime SPM/PMD Setup, for a runtime file already chosen
                if(bStandAlone && firmWarePath != null)
                {
                    // Same split as for setup paths: the last backslash between word characters
                    // separates the folder, which keeps its trailing backslash, from the file
                    // name.
                    string ptn = @"\b\\w*\b";
                    string currFWName = "";
                    string currPath = "";
                    string newPath = "";

                    Match match = Regex.Match( firmWarePath , ptn , RegexOptions.RightToLeft );
                    if ( match.Success )
                    {
                        currFWName = firmWarePath.Substring( match.Index + 1 , firmWarePath.Length - ( match.Index + 1 ) );
                        currPath = firmWarePath.Substring( 0 , match.Index + 1 );
                    }

                    string expFWName = FormFirmwareTool.MyApp.GetExpected1113RFile( nodeToHandle.DeviceNumber , nodeToHandle.DeviceFileInfo.EthID_HW );

                    //Update FW Path for correct Spm or Pmd
                    if ( currFWName != "" && currFWName != expFWName )
                    {
                        newPath = currPath + expFWName;

                        if ( File.Exists( newPath ) )
                        {
                            nodeToHandle.installationForm.p1131rFileName = newPath;
                            firmWarePath = nodeToHandle.installationForm.p1131rFileName;
                        }
                    }
                }

                EnableTextBoxPairs( _p1131rPair , firmWarePath , (DeviceInstallResultForm.UploadSuccess)nodeToHandle.uploadResultForm.p1131rUpload , nodeToHandle.installationForm.p1131rFile );
            }
        }

        private void UpdateP1131GControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            //1131 GDC Update Loading
            if ( !devInfo.p1131gFile )
            {
                DisableTextBoxPairs( _p1131gPair );
            }
            else
            {
                EnableTextBoxPairs( _p1131gPair , nodeToHandle.installationForm.p1131gFileName , (DeviceInstallResultForm.UploadSuccess)nodeToHandle.uploadResultForm.p1131gUpload , nodeToHandle.installationForm.p1131gFile );
            }
        }

        /// <summary>
        /// Language pack candidates are scanned only when a pack file is already chosen, because
        /// their folder comes from that path. Otherwise the placeholder is the only entry.
        /// </summary>
        private void UpdateLanguagePackControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            string[] langFiles = devInfo.GetLanguagePackFiles();
            ComboBox cbox;

            //Language Pack Update Loading
            if ( langFiles == null )
            {
                DisableComboBoxPairs( _langpackPair );
            }
            else
            {
                cbox = _langpackPair.inputFileControl as ComboBox;

                //Reset Current Combo Box
                InvokeMethods.InvokeComboBoxClear( cbox );
                InvokeMethods.InvokeUpdateSelectedItem( cbox , null );
                InvokeMethods.InvokeUpdateSelectedText( cbox , null );
                InvokeMethods.InvokeUpdateForeColor( cbox , controlBoxColors[ nodeToHandle.uploadResultForm.languagePackUpload ] );
                InvokeMethods.InvokeUpdateEnable( cbox , true );

                //Populate Combo Box
                if ( nodeToHandle.installationForm.lpFileName != null )
                {
                    string parentDir = ParseParentDirectory( nodeToHandle.installationForm.lpFileName );
                    foreach ( string langFile in langFiles )
                    {
                        if ( langFile != null )
                        {
                            string checkFile = parentDir + "\\" + langFile;

                            // The last FileCheck argument is true for every device here, unlike
                            // the application check.
                            if ( FirmwareChecker.FileCheck( checkFile , devInfo.idBlockHW , devInfo.EthID_HW , FirmwareChecker.BinaryTypeSignatures.CPL_LP , devInfo.idBlockProduct , true ) == FirmwareChecker.FirmwareCheckResults.Passed )
                            {
                                InvokeMethods.InvokeComboBoxAdd( cbox , langFile );
                            }
                            else if ( devInfo.idBlockProduct.Contains( "TFT" ) )
                            {
                                FirmwareChecker.RemoveCheckedFile( checkFile );
                                if ( FirmwareChecker.FileCheck( checkFile, devInfo.idBlockHW, devInfo.EthID_HW, FirmwareChecker.BinaryTypeSignatures.CPL_LP, "TFT", true ) == FirmwareChecker.FirmwareCheckResults.Passed )
                                {
                                    InvokeMethods.InvokeComboBoxAdd( cbox , langFile );
                                }
                            }
                        }
                    }
                }
                else
                {
                    InvokeMethods.InvokeComboBoxAdd( cbox , _noAvailableFWFile );
                }

                // With no chosen pack, the first entry is selected, which is the placeholder.
                ExistingDeviceComboBoxSelector( cbox , nodeToHandle.installationForm.lpFileName );
                CheckBoxNoTriggerChange( _langpackPair.inputCheckBox , _langpackPair.checkBoxEventHandler , nodeToHandle.installationForm.lpFile );
                InvokeMethods.InvokeUpdateEnable( _langpackPair.inputCheckBox , true );
            }
        }

        private void UpdateAFASCFGControls( PraxisDeviceNode nodeToHandle , DeviceFileInformation devInfo )
        {
            //AFAS .cfg Update Loading
            if ( !devInfo.afasCFGFile )
            {
                DisableTextBoxPairs( _afasPair );
            }
            else
            {
                EnableTextBoxPairs( _afasPair , nodeToHandle.installationForm.afasFileName , (DeviceInstallResultForm.UploadSuccess)nodeToHandle.uploadResultForm.afasUpload , nodeToHandle.installationForm.afasFile );
            }
        }
        #endregion

        #region Combo Box Selection (for Input Single Device)
        private void IOMAppComboBoxSelector( ComboBox comboBoxToHandle , string optionText )
        {
            if ( optionText == null ) return;

            for(int i = 0; i < comboBoxToHandle.Items.Count;i++)
            {
                if ( comboBoxToHandle.Items[ i ].Equals( optionText ) )
                {
                    comboBoxToHandle.SelectedIndex = i;
                    return;
                }
            }

            comboBoxToHandle.SelectedIndex = 0;
        }
        #endregion

        #region InputPair Controls
        /// <summary>
        /// Empties the text, disables both controls and unchecks the box with its handler detached.
        /// A slot the device cannot take therefore shows nothing and cannot be ticked.
        /// </summary>
        private void DisableTextBoxPairs( FormDeviceInputPair textBoxPair )
        {
            InvokeMethods.InvokeUpdateText( textBoxPair.inputFileControl , null );
            InvokeMethods.InvokeUpdateEnable( textBoxPair.inputFileControl , false );
            CheckBoxNoTriggerChange( textBoxPair.inputCheckBox , textBoxPair.checkBoxEventHandler , false );
            InvokeMethods.InvokeUpdateEnable( textBoxPair.inputCheckBox , false );
        }

        /// <summary>
        /// With no usable path, the control shows the placeholder in the upload colour and stays
        /// enabled, while the check box ends unchecked and disabled. Otherwise only the file name
        /// part is shown, e.g. "C:\fw\ldr.bin" shows "ldr.bin". The box then takes checkBoxStatus
        /// without firing its handler.
        /// </summary>
        private void EnableTextBoxPairs( FormDeviceInputPair textBoxPair , string filePath , DeviceInstallResultForm.UploadSuccess uploadStatus , bool checkBoxStatus )
        {
            if ( filePath == null || filePath.Equals( _noAvailableFWFile ) )
            {
                InvokeMethods.InvokeUpdateText( textBoxPair.inputFileControl , _noAvailableFWFile );
                InvokeMethods.InvokeUpdateCheckBoxCheck( textBoxPair.inputCheckBox , true );
                InvokeMethods.InvokeUpdateCheckBoxCheck( textBoxPair.inputCheckBox , false );
                InvokeMethods.InvokeUpdateEnable( textBoxPair.inputCheckBox , false );
                InvokeMethods.InvokeUpdateEnable( textBoxPair.inputFileControl , true );
                InvokeMethods.InvokeUpdateForeColor( textBoxPair.inputFileControl , controlBoxColors[ (int)uploadStatus ] );
            }
            else
            {
                InvokeMethods.InvokeUpdateText( textBoxPair.inputFileControl , ParseDeviceFolderName( filePath ) );
                InvokeMethods.InvokeUpdateForeColor( textBoxPair.inputFileControl , controlBoxColors[ (int)uploadStatus ] );
                InvokeMethods.InvokeUpdateEnable( textBoxPair.inputFileControl , true );
                CheckBoxNoTriggerChange( textBoxPair.inputCheckBox , textBoxPair.checkBoxEventHandler , checkBoxStatus );
                InvokeMethods.InvokeUpdateEnable( textBoxPair.inputCheckBox , true );
            }
        }

        /// <summary>
        /// Combo variant of DisableTextBoxPairs. It also resets the colour to black, since the
        /// combo keeps whatever colour it was given when last enabled.
        /// </summary>
        private void DisableComboBoxPairs( FormDeviceInputPair comboBoxPair )
        {
            ComboBox cBoxToClear = comboBoxPair.inputFileControl as ComboBox;

            InvokeMethods.InvokeComboBoxClear( cBoxToClear );
            InvokeMethods.InvokeUpdateSelectedItem( cBoxToClear , null );
            InvokeMethods.InvokeUpdateSelectedText( cBoxToClear , null );
            InvokeMethods.InvokeUpdateText( cBoxToClear , null );
            InvokeMethods.InvokeUpdateForeColor( cBoxToClear , defaultColor );
            InvokeMethods.InvokeUpdateEnable( cBoxToClear , false );
            CheckBoxNoTriggerChange( comboBoxPair.inputCheckBox , comboBoxPair.checkBoxEventHandler , false );
            InvokeMethods.InvokeUpdateEnable( comboBoxPair.inputCheckBox , false );
        }
        #endregion
        #region InputPair Helper Methods
        /// <summary>
        /// Detaching the handler before the change and re-attaching it afterwards keeps
        /// programmatic updates made on the UI thread from running the CheckedChanged logic. A
        /// handler that was not attached before ends up attached.
        /// </summary>
        private void CheckBoxNoTriggerChange( CheckBox checkBoxToHandle , System.EventHandler checkBoxHandler , bool value )
        {
            checkBoxToHandle.CheckedChanged -= checkBoxHandler;
            InvokeMethods.InvokeUpdateCheckBoxCheck( checkBoxToHandle , value );
            checkBoxToHandle.CheckedChanged += checkBoxHandler;
        }

        /// <summary>
        /// Items are matched by the file name part of itemSelectFrom, so a full path selects its
        /// entry. If no item matches, the selection is left as it was.
        /// </summary>
        private void ExistingDeviceComboBoxSelector( ComboBox comboBoxToHandle , string itemSelectFrom )
        {
            if ( itemSelectFrom == null )
            {
                InvokeMethods.InvokeUpdateSelectedIndex( comboBoxToHandle , 0 );
                return;
            }

            string deviceFolderName = ParseDeviceFolderName( itemSelectFrom );
            for ( int i = 0; i < comboBoxToHandle.Items.Count; i++ )
            {
                if ( comboBoxToHandle.Items[ i ].Equals( deviceFolderName ) )
                {
                    InvokeMethods.InvokeUpdateSelectedIndex( comboBoxToHandle , i );
                    return;
                }
            }
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Returns the text after the last backslash or directory separator, e.g.
        /// "C:\\fw\\app.bin" gives "app.bin". A path with neither returns an empty string. A null
        /// or empty path returns the placeholder text.
        /// </summary>
        private static string ParseDeviceFolderName( string folderPath )
        {
            string folderName = "";

            if ( folderPath == null || folderPath.Equals( "" ) )
            {
                folderName = _noAvailableFWFile;
            }
            else
            {
                // Scans from the end so the last separator wins; Remove(0, i + 1) drops that
                // separator and everything before it.
                for ( int i = folderPath.Length - 1; i >= 0; i-- )
                {
                    if ( folderPath[ i ].Equals( '\\' ) || folderPath[ i ].Equals( Path.DirectorySeparatorChar ) )
                    {
                        folderName = folderPath.Remove( 0 , i + 1 );
                        break;
                    }
                }
            }

            return folderName;
        }

        /// <summary>
        /// Returns everything before the last backslash or directory separator after removing one
        /// trailing one, e.g. "C:\\fw\\app.bin" gives "C:\\fw". Null or a path with neither returns
        /// an empty string. An empty string throws at the index below.
        /// </summary>
        private static string ParseParentDirectory( string childPath )
        {
            string parentPath = "";

            if ( childPath == null )
            {
                return parentPath;
            }

            // One trailing separator is dropped first, so a folder path yields its own parent:
            // "C:\fw\" becomes "C:\fw" and then "C:".
            if ( childPath[ childPath.Length - 1 ].Equals( '\\' ) || childPath[ childPath.Length - 1 ].Equals( Path.DirectorySeparatorChar ) )
            {
                childPath = childPath.Remove( childPath.Length - 1 , 1 );
            }

            for ( int i = childPath.Length - 1; i >= 0; i-- )
            {
                if ( childPath[ i ].Equals( '\\' ) || childPath[ i ].Equals( Path.DirectorySeparatorChar ) )
                {
                    // Remove(i, Length - i) keeps only the characters before the separator.
                    parentPath = childPath.Remove( i , childPath.Length - i );
                    break;
                }
            }

            return parentPath;
        }
        #endregion
    }
}
