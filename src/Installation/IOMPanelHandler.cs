using System.Windows.Forms;
using System.Drawing;

namespace FirmwareTool.Installation
{
    /// <summary>
    /// Shows a single I/O module of the selected device: the checked module range, the loader file
    /// and the application file.
    /// </summary>
    class IOMPanelHandler
    {
        private static Color defaultColor = Color.Black;
        private static Color successfulUploadColor = Color.Green;
        private static Color failedUploadColor = Color.Red;

        /// <summary>
        /// Indexed by the integer value of UploadSuccess; the order must match NoAttempt, Successful,
        /// FailedAttempt.
        /// </summary>
        private static Color[] controlBoxColors = new Color[]
        {
        defaultColor,  /* DeviceInstallResultForm.UploadSuccess.NoAttempt */
        successfulUploadColor,  /* DeviceInstallResultForm.UploadSuccess.Successful */
        failedUploadColor /* DeviceInstallResultForm.UploadSuccess.FailedAttempt */
        };

        public GroupBox MainIOMGroupBox;
        public GroupBox IOMGroupBox;
        public CheckBox IOMCheckBox;
        public CheckBox LoaderCheckBox;
        public CheckBox AppCheckBox;
        public System.EventHandler IOMCheckBoxHandler;
        public System.EventHandler LoaderCheckBoxHandler;
        public System.EventHandler AppCheckBoxHandler;
        public ComboBox ComboBoxIOMRangeMin;
        public ComboBox ComboBoxIOMRangeMax;
        public TextBox TextBoxLoader;
        public ComboBox ComboBoxApplication;

        // The application list as first populated, which each module shown starts from again.
        private object[] _allApplications;

        /// <summary>
        /// Resets all values to a neutral state and turns all check boxes off without raising their
        /// handlers.
        /// </summary>
        public void DisablePanel()
        {
            //Clear Values
            InvokeMethods.InvokeUpdateText( IOMGroupBox , "IOModule 1" );
            InvokeMethods.InvokeUpdateEnable( MainIOMGroupBox , false );
            CheckBoxNoTriggerChange( IOMCheckBox , IOMCheckBoxHandler , false );
            InvokeMethods.InvokeUpdateSelectedItem( ComboBoxIOMRangeMin , null );
            InvokeMethods.InvokeUpdateSelectedItem( ComboBoxIOMRangeMax , null );
            InvokeMethods.InvokeUpdateText( TextBoxLoader , null );
            InvokeMethods.InvokeUpdateSelectedItem( ComboBoxApplication , null );
            CheckBoxNoTriggerChange( LoaderCheckBox , LoaderCheckBoxHandler , false );
            CheckBoxNoTriggerChange( AppCheckBox , AppCheckBoxHandler , false );
        }

        public void EnablePanel()
        {
            InvokeMethods.InvokeUpdateEnable( MainIOMGroupBox , true );
        }

        public void UpdatePanel( PraxisIOMNode iomNodeToHandle )
        {
            //Update General Information
            InvokeMethods.InvokeUpdateText( IOMGroupBox , iomNodeToHandle.Text );
            CheckBoxNoTriggerChange( IOMCheckBox , IOMCheckBoxHandler , iomNodeToHandle.Checked );
            CheckBoxNoTriggerChange( LoaderCheckBox , LoaderCheckBoxHandler , iomNodeToHandle.installationForm.loaderFile );
            CheckBoxNoTriggerChange( AppCheckBox, AppCheckBoxHandler, iomNodeToHandle.installationForm.applicationFile );

            //Update Setting Range
            int currNodeIdx = iomNodeToHandle.Index;
            PraxisDeviceNode parentNode = iomNodeToHandle.Parent as PraxisDeviceNode;
            // The node's position among its siblings indexes iomSetupFiles, so that list must
            // follow the same order as the child nodes.
            IOMInstallationForm installForm = parentNode.installationForm.iomSetupFiles[ currNodeIdx ];
            int firstChecked = -1 , lastChecked = -1;

            //Find first checked Node and last checked Node
            for(int i = 0; i < parentNode.Nodes.Count; i++ )
            {
                if(parentNode.Nodes[i].Checked)
                {
                    //Choose first checked node (lower module address)
                    if(firstChecked < 0)
                    {
                        firstChecked = parentNode.Nodes[ i ].Index;
                    }

                    //Choose latest checked node (higher module address)
                    lastChecked = i;
                }
            }

            //Check if No module node is marked
            if(firstChecked < 0 )
            {
                InvokeMethods.InvokeUpdateSelectedItem( ComboBoxIOMRangeMin , null );
                InvokeMethods.InvokeUpdateSelectedItem( ComboBoxIOMRangeMax , null );
            }
            else
            {
                //Update controls with Range
                InvokeMethods.InvokeUpdateSelectedIndex( ComboBoxIOMRangeMin , firstChecked );
                InvokeMethods.InvokeUpdateSelectedIndex( ComboBoxIOMRangeMax , lastChecked );
            }

            //Update Setting Loader and Application
            InvokeMethods.InvokeUpdateText( TextBoxLoader , installForm.loaderFileName );
            InvokeMethods.InvokeUpdateForeColor( TextBoxLoader , controlBoxColors[ iomNodeToHandle.uploadResultForm.loaderUpload ] );
            IOMAppComboBoxSelector( installForm.applicationFileName );
            InvokeMethods.InvokeUpdateForeColor( ComboBoxApplication , controlBoxColors[ iomNodeToHandle.uploadResultForm.applicationUpload ] );
        }
        #region Combobox Control
        /// <summary>
        /// If the chosen app contains "IOBoards.bin", every other item is removed. Otherwise only
        /// the exact "IOBoards.bin" entry is removed. The removals hold for the module shown only:
        /// the box is filled with the whole list again first. The loop runs backwards so RemoveAt
        /// does not shift items not yet checked.
        /// </summary>
        private void IOMAppComboBoxSelector( string iomApp )
        {
            if ( iomApp == null ) return;

            if ( _allApplications == null )
            {
                _allApplications = new object[ ComboBoxApplication.Items.Count ];
                ComboBoxApplication.Items.CopyTo( _allApplications , 0 );
            }
            ComboBoxApplication.Items.Clear();
            ComboBoxApplication.Items.AddRange( _allApplications );

            for(int i = ComboBoxApplication.Items.Count - 1; i >= 0;i--)
            {
                if (iomApp.Contains("IOBoards.bin"))
                {
                    if(!ComboBoxApplication.Items[i].Equals(iomApp))
                    {
                        ComboBoxApplication.Items.RemoveAt(i);
                    }
                }
                else
                {
                    if(ComboBoxApplication.Items[i].Equals("IOBoards.bin"))
                    {
                        ComboBoxApplication.Items.RemoveAt(i);
                    }
                }
            }

            for(int i = 0; i < ComboBoxApplication.Items.Count; i++)
            {
                if(ComboBoxApplication.Items[i].Equals(iomApp))
                {
                    InvokeMethods.InvokeUpdateSelectedIndex( ComboBoxApplication , i );
                    return;
                }
            }

            // Falls back to the first item, if the removals above left one.
            if ( ComboBoxApplication.Items.Count == 0 ) return;
            ComboBoxApplication.SelectedIndex = 0;
            InvokeMethods.InvokeUpdateSelectedIndex( ComboBoxApplication , 0 );
        }
        #endregion
        #region Helpers
        private void CheckBoxNoTriggerChange( CheckBox checkBoxToHandle , System.EventHandler checkBoxHandler , bool value )
        {
            checkBoxToHandle.CheckedChanged -= checkBoxHandler;
            InvokeMethods.InvokeUpdateCheckBoxCheck( checkBoxToHandle , value );
            checkBoxToHandle.CheckedChanged += checkBoxHandler;
        }
        #endregion
    }
}
