/*
 * Represents one device as a TreeView node holding its number, IP address, last-reset time, retry
 * count and the per-device form objects for installation, results, retrieval and BIOS.
 * SetDeviceType rebuilds the node from a DeviceFileInformation. It clears the IOM children and
 * adds up to eight PraxisIOMNode children, then fills their loader and application file names. It
 * also resets the forms and sets the label. Each tree change goes through TreeView.BeginInvoke
 * when called off the UI thread, and runs directly otherwise, including before the node is
 * attached, when TreeView is null.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using FirmwareTool.Installation;
using FirmwareTool.BIOS;

namespace FirmwareTool
{
    public class PraxisDeviceNode : TreeNode
    {
        /// <summary>
        /// Both this and DeviceNumber start from the constructor's number and are stored
        /// separately.
        /// </summary>
        private int                         _deviceNumberConfig;
        private int                         _deviceNumber;
        private IPAddress                   _ipAddress;
        private string                      _deviceType;
        
        private DeviceFileInformation       _deviceFileInfo;
        private IOModuleConfigurationInformation _iomConfigInfo;

        private DateTime                    __lastReset;
        private int                         _retryCount;

        //thread safe methods
        private delegate void ChangeNodeText( string text );
        private delegate void ClearIOMNodes();
        private delegate void AddPraxisIOMNode( PraxisIOMNode iomNode );

        // Forms
        public DeviceInstallationForm   installationForm    = new DeviceInstallationForm();
        public DeviceInstallResultForm  uploadResultForm    = new DeviceInstallResultForm();
        public DeviceRetrievalForm      retrieveForm        = new DeviceRetrievalForm();
        public DeviceRetrieveResultForm retrieveResultForm  = new DeviceRetrieveResultForm();
        public DeviceBIOSForm           biosForm            = new DeviceBIOSForm();

        public Action                   FileInstallFinished { get; set; }

        /// <summary>
        /// DeviceNumber is set before SetDeviceType because DisplayDeviceType reads it for the
        /// label. Here the node is not yet in a tree, so SetDeviceType edits Nodes and Text
        /// directly.
        /// </summary>
        public PraxisDeviceNode( System.Windows.Forms.ContextMenuStrip DeviceCMS, int deviceNumber , IPAddress ipAddres , DeviceFileInformation devInfo )
        {
            ContextMenuStrip    = DeviceCMS;
            DeviceNumberConfig  = deviceNumber;
            DeviceNumber        = deviceNumber;
            IPAddress           = ipAddres;
            LastReset           = DateTime.Now;
            RetryCounter        = 0;
            SetDeviceType( devInfo );        
        }

        /// <summary>
        /// Built by SetDeviceType: type and function names joined with " - " ("A" and "B" give "A -
        /// B"), whichever one is non-empty alone, or "" when both are missing.
        /// </summary>
        public string DeviceType
        {
            get
            {
                return _deviceType;
            }
        }

        public int DeviceNumberConfig
        {
            get
            {
                return _deviceNumberConfig;
            }
            set
            {
                _deviceNumberConfig = value;
            }
        }

        public int DeviceNumber
        {
            get
            {
                return _deviceNumber;
            }
            set
            {
                _deviceNumber = value;
            }
        }


        public IPAddress IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
            }
        }

        public DateTime LastReset
        {
            get
            {
                return __lastReset;
            }
            set
            {
                __lastReset = value;
            }
        }

        public int RetryCounter
        {
            get
            {
                return _retryCount;
            }
            set
            {
                _retryCount = value;
            }
        }

        // Source of data to reference when enabling stuff, setting labels, etc...
        public DeviceFileInformation DeviceFileInfo
        {
            get
            {
                return _deviceFileInfo;
            }
        }

        public IOModuleConfigurationInformation IOMConfigInfo
        {
            get
            {
                return _iomConfigInfo;
            }
        }

        public void SetDeviceType( DeviceFileInformation devInfo )
        {
            SetDeviceType( devInfo , null );
        }

        public void SetDeviceType(DeviceFileInformation devInfo, IOModuleConfigurationInformation iomConfigInfo)
        {
            // make sure there are no IOMs present
            if ( TreeView != null &&
                 TreeView.InvokeRequired )
            {
                // Off the UI thread the clear is only queued, so it runs after this method has
                // gone on.
                TreeView.BeginInvoke( new ClearIOMNodes( ClearIOM ) );
            }
            else
            {
                Nodes.Clear();
            }
            // Whether IOM nodes exist depends on the iomoduleConfiguration array, but their number
            // comes from iomoduleCount.
            if ( devInfo.iomoduleConfiguration != null &&
                 devInfo.iomoduleConfiguration.Length > 0 )
            {
                // Node additions are also queued with BeginInvoke when off the UI thread, so
                // SetIOMNodes is queued after them there, to read the nodes once they are added.
                AddIOMNodes( devInfo.iomoduleCount );
                if ( TreeView != null &&
                     TreeView.InvokeRequired )
                {
                    // Off the UI thread this is queued after the clear and additions queued by
                    // AddIOMNodes, so it runs once the children exist. On the UI thread everything
                    // runs in order directly.
                    TreeView.BeginInvoke( new Action<IOModuleConfigurationInformation>( SetIOMNodes ) , new object[] { iomConfigInfo } );
                }
                else
                {
                    SetIOMNodes( iomConfigInfo ); // set the IOM configuration labels
                }
            }

            // Reset(clear) the labels in the forms related to this Device's type... 
            installationForm.ResetForm();                // Loader and Application File
            uploadResultForm.ResetForm();                // Success labels
            retrieveResultForm.ResetForm();              // Success labels for retrieve tab
            retrieveForm.ResetForm();                    // Destinations for Retrieval tab

            // create a sensible Device Type name
            string name = "";
            if ( devInfo.deviceTypeName != null &&
                 devInfo.deviceTypeName.Length > 0       )
            {
                name += devInfo.deviceTypeName;
            }

            if ( devInfo.deviceFunctionName != null &&
                 devInfo.deviceFunctionName.Length > 0   )
            {
                if ( name.Length > 0 )
                {
                    name += " - " + devInfo.deviceFunctionName;
                }
                else
                {
                    name += devInfo.deviceFunctionName;
                }
            }

            _deviceType = name;
            _deviceFileInfo = devInfo;
            _iomConfigInfo = iomConfigInfo;

            // Must follow the assignment of _deviceType, because the label is built from
            // DeviceType.
            DisplayDeviceType();
        }

        /// <summary>
        /// The count is clamped to 0..8, so 12 becomes 8 and -3 becomes 0. Children are numbered
        /// from 1.
        /// </summary>
        public void AddIOMNodes( int NumberToAdd )
        {
            if ( NumberToAdd > 8 )
            {
                NumberToAdd = 8;
            }
            else if ( NumberToAdd < 1 )
            {
                NumberToAdd = 0;
            }

            if ( TreeView != null &&
                    TreeView.InvokeRequired )
            {
                // The clear is repeated here, so AddIOMNodes also works when called alone.
                TreeView.BeginInvoke( new ClearIOMNodes( ClearIOM ) );
            }
            else
            {
                Nodes.Clear();
            }

            for ( int i = 1; i <= NumberToAdd; i++ )
            {
                // add the node, but don't set its loader/app file
                PraxisIOMNode iomNode = new PraxisIOMNode( i );
                // SelectedImageIndex mirrors ImageIndex so the icon stays the same when the node
                // is selected.
                iomNode.ImageIndex = 4;
                iomNode.SelectedImageIndex = iomNode.ImageIndex;
                // The parent's slot i−1 and the child share one IOMInstallationForm instance;
                // iomSetupFiles must have at least NumberToAdd slots.
                installationForm.iomSetupFiles[i - 1] = iomNode.installationForm;
                if ( TreeView != null &&
                     TreeView.InvokeRequired )
                {
                    TreeView.BeginInvoke( new AddPraxisIOMNode(AddIOMNode) , new object[] { iomNode } );
                }
                else
                {
                    Nodes.Add(iomNode);
                }
            }
        }

        /// <summary>
        /// Set the Name of the loader and application files for the nodes
        /// </summary>
        public void SetIOMNodes()
        {
            SetIOMNodes( _iomConfigInfo );
        }

        /// <summary>
        /// Walks the child nodes by index, so the IOM collection must have at least Nodes.Count
        /// entries. Each child and the matching parent slot get one new shared form, which replaces
        /// the one AddIOMNodes set. A null argument changes nothing.
        /// </summary>
        public void SetIOMNodes( IOModuleConfigurationInformation iomConfigInfo )
        {
            if ( iomConfigInfo == null )
            {
                return;
            }

            IOModuleFirmwareInfo[] iomfileCollection = iomConfigInfo.GetIOMCollection();

            for(int i = 0; i < Nodes.Count; i++ )
            {
                // match each set of data to the node by index
                IOModuleFirmwareInfo iomFilesInfo   = iomfileCollection[i];
                // Every child added by AddIOMNodes is a PraxisIOMNode, so the cast gives a node.
                PraxisIOMNode        iomChild       = Nodes[i] as PraxisIOMNode;
                IOMInstallationForm  iomForm        = new IOMInstallationForm();

                // Prepare the form
                iomForm.loaderFileName      = iomFilesInfo.LoaderFile;
                iomForm.applicationFileName = iomFilesInfo.ApplicationFile;

                // Give the data to the form
                iomChild.installationForm             = iomForm;
                installationForm.iomSetupFiles[i]   = iomForm;
            }
        }

        /// <summary>
        /// Set Device Type label and label of node, depending on context
        /// </summary>
        private void DisplayDeviceType()
        {
            // Numbers below 10 get a leading zero: 7 gives "07  ■    " + type, and 12 gives "12  ■
            // " + type.
            string numString = DeviceNumber.ToString();
            if ( numString.Length < 2 )
            {
                numString = "0" + numString;
                numString += "  ■    " + DeviceType;
            }
            else
            {
                numString += "  ■    " + DeviceType; 
            }
            if ( TreeView != null &&
                 TreeView.InvokeRequired )
            {
                TreeView.BeginInvoke( new ChangeNodeText(UpdateText) , new object[] { numString } );
            }
            else
            {
                Text = numString;
            }
        }

        /// <summary>
        /// Runs on the UI thread when queued from AddIOMNodes.
        /// </summary>
        private void AddIOMNode( PraxisIOMNode iomNode )
        {
            Nodes.Add( iomNode );
        }

        private void UpdateText( string text )
        {
            Text = text;
        }

        private void ClearIOM()
        {
            Nodes.Clear();
        }
    }
}
