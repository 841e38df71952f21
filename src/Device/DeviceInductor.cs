using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Windows.Forms;
using System.Linq;

using log4net;
using log4net.Config;

using ZalleLor_Global_DotNet;

namespace FirmwareTool.Device
{
    /// <summary>
    /// Turns discovered IP addresses into tree nodes, identifying each device's type from its
    /// network reply or, failing that, from setup files.
    /// </summary>
    class DeviceInductor
    {
        Dictionary<String, DeviceFileInformation> _deviceTableCollection;
        Dictionary<string, IOModuleConfigurationInformation> _iomConfigCollection;
        DeviceFileInformation _defaultDevice;
        EthInfo_Collector _infoCollector;
        SetupDirectory_Assigner _setupAssigner;

        public DeviceInductor(Dictionary<String, DeviceFileInformation> deviceTableCollection,
                                Dictionary<string, IOModuleConfigurationInformation> iomConfigCollection,
                                DeviceFileInformation defaultDevice,
                                EthInfo_Collector infoCollector)
        {
            _deviceTableCollection = deviceTableCollection;
            _iomConfigCollection = iomConfigCollection;
            _defaultDevice = defaultDevice;
            _infoCollector = infoCollector;

            // The setup-file assigner shares the same device and IO module tables, so both
            // identification paths match against identical data.
            _setupAssigner = new SetupDirectory_Assigner(deviceTableCollection, iomConfigCollection);
        }

        /* 
         * These two patterns are used throughout concerning modified controls from threads other that the calling thread.  
         * This code provides a way to make sure the thread switch happens when needed and that the proper/common object is accessed.
         * */
        private delegate void AddNodeDelegate(TreeNode nodeToAdd, TreeView treeToAdd);

        // This method adds the inducted device to the selected tree
        private void AddNode(TreeNode nodeToAdd, TreeView treeToAdd)
        {
            if (treeToAdd != null)
            {
                treeToAdd.Nodes.Add(nodeToAdd);
            }
        }

        // This method checks to see if the node has changed it will perform the thread switch and node add if needed
        private void InvokeAddNode(TreeNode nodeToAdd, TreeView treeToAdd)
        {
            if (treeToAdd == null)
            {
                return;
            }

            if (treeToAdd.InvokeRequired)
            {
                // BeginInvoke queues the add on the UI thread and returns at once, so the node may
                // not yet be in the tree when this method returns.
                treeToAdd.BeginInvoke(new AddNodeDelegate(AddNode), new object[] { nodeToAdd, treeToAdd });
            }
            else
            {
                treeToAdd.Nodes.Add(nodeToAdd);
            }
        }

        // This method gets the number of the device at the specified ip address.  We currently assume that the device number and the IP address are the same number for this system.
        private int GetDeviceNumber(IPAddress ip)
        {
            byte[] theBytes = ip.GetAddressBytes();

            return theBytes[3];                                         // Since we have v4 for our ip address, the last octet of the address is the device number.
        }

        // This method searches the node represented by the given IP address with its self in the given tree view.
        private int SearchNodeCollection(IPAddress ip, TreeView deviceTree)
        {   
            TreeNodeCollection theNodes = deviceTree.Nodes;
            int i = 0;

            // Every node in the tree must be a PraxisDeviceNode; any other node type makes this
            // cast throw.
            foreach (PraxisDeviceNode item in theNodes)
            {
                if (item.IPAddress.Equals(ip))
                {
                    return i;
                }
                i++;
            }

            // -1 means the address is not in the tree.
            return -1;
        }

        // This method takes the list of unique IP addresses and a tree view control that will be operated on for addition.
        // It then call the AddNode method within the dual thread controls to make sure that thread racing does not end up in the node 
        // being added in a corrupted state or being lost.
        public LinkedList<PraxisDeviceNode> InductNewDevices(LinkedList<IPAddress> listToInduct, ContextMenuStrip cms, TreeView treeToAdd, string setupFolder)
        {
            LinkedList<PraxisDeviceNode> addedNodes = new LinkedList<PraxisDeviceNode>();

            foreach (IPAddress ip in listToInduct)
            {
                // The lookup runs against the tree as it stands, so an add still queued by
                // BeginInvoke is not seen and a duplicate address in the same list can be added
                // twice.
                int index = SearchNodeCollection(ip, treeToAdd);                            // If the node is already in the tree then do not re-add.  If the device changes between runs the tree will not see the device as new.  

                // Only addresses not yet in the tree are identified and added; the returned list
                // holds just these new nodes.
                if (index == -1)
                {
                    int deviceNumber = GetDeviceNumber(ip);
                    PraxisDeviceNode nodeToAdd = new PraxisDeviceNode(cms, deviceNumber, ip, _defaultDevice);

                    // Set the base icons for the display.
                    nodeToAdd.ImageIndex = (int)ImgIndex.OFFLINE;
                    nodeToAdd.SelectedImageIndex = (int)ImgIndex.OFFLINE;

                    // Information discovery
                    AssignDeviceType(nodeToAdd, setupFolder);

                    // Add the node.
                    InvokeAddNode(nodeToAdd, treeToAdd);

                    // The node is returned even if the UI thread has not yet added it to the tree.
                    addedNodes.AddLast(nodeToAdd);
                }
            }

            return addedNodes;
        }

        private void AssignDeviceType(PraxisDeviceNode nodeToHandle, string setupFolder)
        {
            // Try with retry until the device does respond with the right information.
            PraxisUDPMessage patMSG = new PraxisUDPMessage();
            bool bReceived = false;
            bool bTypeMSGAvail = false;
            // Up to three attempts, 100 ms apart; the loop stops once a reply with a type message
            // is found.
            for (int i = 0; (i < 3) && !bTypeMSGAvail; i++)
            {
                bReceived = _infoCollector.GetDeviceInfo(nodeToHandle.IPAddress, patMSG);
                bTypeMSGAvail = IsTypeMSGAvail(patMSG);

                Thread.Sleep(100);
            }

            // Network identification needs both a reply and a type message; otherwise the type
            // comes from the setup folder.
            if (bReceived && bTypeMSGAvail)
            {
                DeviceNetwork_Assigner.AssignDevice(_deviceTableCollection, _iomConfigCollection, nodeToHandle, patMSG);
            }
            else
            {
                _setupAssigner.AssignDevice(nodeToHandle, setupFolder);
            }
        }

        /// <summary>
        /// True when the reply holds either a plain type message or a type-and-CRC message.
        /// </summary>
        private bool IsTypeMSGAvail(PraxisUDPMessage patMSG)
        {
            PraxisMessage PMsg;

            if (patMSG == null)
            {
                return false;
            }

            try
            {
                // A missing message type surfaces as an exception from the indexer, so the catch
                // stands for "not present".
                PMsg = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE];
            }
            catch
            {
                PMsg = null;
            }

            if (PMsg != null)
            {
                return true;
            }

            // Type and CRC structure
            try
            {
                PMsg = patMSG.Messages[PAT_MSG_TYPE.MG_ES_MT_TYPE_AND_CRC];
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
