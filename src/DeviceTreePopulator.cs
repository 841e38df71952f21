using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net;

using FirmwareTool.Device.Upload_XmlData;

using FirmwareTool.ErrorHandling;
using FirmwareTool.Device;

namespace FirmwareTool
{
    /// <summary>
    /// Repeatedly scans the subnet with a pool of detector work items and adds each responding
    /// device to the tree once.
    /// </summary>
    class DeviceTreePopulator
    {
        TreeView _deviceTreeView; // The tree that we'll populate
        ContextMenuStrip contextMenuStripTreeDeviceSelection; //This is the menu the tree will pop out when a device is right clicked.

        // This is so that all threads can check to see if we are requesting to scan/repopulate.
        bool _requestStop = false;

        // The expected range ip scanning range for the tool
        string StartingIP = Settings.device_network + ".1.1";

        public DeviceTreePopulator(TreeView deviceTreeView, ContextMenuStrip contextMenuStripTreeDeviceSelection)
        {
            this.contextMenuStripTreeDeviceSelection = contextMenuStripTreeDeviceSelection;
            _deviceTreeView = deviceTreeView;
        }

        /// <summary>
        /// This method will continuously attempt to populate the request's treeView in 101 threads, in which each tries to connect to a different
        /// ip corresponding to &lt;device_network&gt;.1.(0-99) or .1.249, and generate a device tree node based on the responses found.
        /// No duplicates are allowed.
        /// 
        /// By the time a device appears in the tree, it is because he has already responded to the ping protocol.
        /// However, the device is not guaranteed to be in application mode, but in loader. We update files based on the types of devices found.
        /// </summary>
        /// <param name="treeToPopulate"></param>
        public void Populate(DeviceFileInformation defaultFileInfo)
        {
            // Delegate objects to this method in 101 threads
            while (_requestStop == false)
            {
                int ipRange = 0;
                uint starting_ip = IPToUINT(StartingIP);
                // Sychronization tools to attempt balanced utilization of the device detector threads.
                // doneEvents is the manual reset event that will allow the main thread to wait for
                // all the worker thread to report back that they're done.
                ManualResetEvent[] doneEvents = new ManualResetEvent[101];
                DeviceDetector[] _detectors = new DeviceDetector[101];

                for (int i = 0; i < 101; i++)
                {
                    // Some subnet ranges are reserved for infrastructure, our mobile radios are on 249
                    ipRange = i;

                    doneEvents[i] = new ManualResetEvent(false);
                    if (i == 100)
                    {
                        ipRange = 249;
                    }

                    // ip starts from <device_network>.1.0 and peaks at .1.99, plus .1.249
                    IPAddress tempIP = IPAddress.Parse(string.Format("{0}.1.{1}", Settings.device_network, ipRange));


                    DeviceDetector newDevice = new DeviceDetector(i + 1, tempIP, _deviceTreeView, contextMenuStripTreeDeviceSelection, doneEvents[i]);

                    // handler for sending the status message to the main window.
                    newDevice.NewDeviceAdded += DeviceDetector_OnDeviceAdded;

                    _detectors[i] = newDevice;

                    ThreadPool.QueueUserWorkItem(newDevice.DetectAddDevices, new object[] { i + 1, tempIP, defaultFileInfo });
                }

                // This waits for all ManualResetEvents to be signaled (Set()).
                // Set() is called at the end of DetectAddDevices.
                foreach (ManualResetEvent mre in doneEvents)
                {
                    // Each event is set at the end of DetectAddDevices. If a work item throws
                    // first, this wait never returns.
                    mre.WaitOne();
                }

                //This is essentially a timeout feature.
                Thread.Sleep(3000);
            }
        }

        
        /// <summary>
        /// This sets the _requestStop variable, which will allow us to exit the device detection loop. This method
        /// is to be used by the treeculator.
        /// </summary>
        public void RequestStop()
        {
            // The flag is only read between passes, so stopping takes effect after the current
            // pass finishes.
            _requestStop = true;
        }

        // Event handler for NewDeviceAdded method:
        protected virtual void OnNewDeviceAdded(DeviceAddedEventArgs e)
        {
            EventHandler<DeviceAddedEventArgs> handler = NewDeviceAdded;
            if (handler != null)
            {
                handler(this, e); // Invoke
            }
        }


        public event EventHandler<DeviceAddedEventArgs> NewDeviceAdded;

        // Bubbling the event.
        // This only passes an event, which tells which node was added and a string is used to identify
        // them for logging purposes.
        void DeviceDetector_OnDeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            OnNewDeviceAdded(e);
        }

       
        /// <summary>
        /// This handles necessary Conversions to turn an ip to the necessary UINT 
        /// </summary>
        /// <param name="sIPAddress"></param>
        /// <returns></returns>
        uint IPToUINT(string sIPAddress)
        {
            // We need to reverse the array to return it to big-endian
            byte[] bytes = IPAddress.Parse(sIPAddress).GetAddressBytes();
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// Inverse of IPToUINT, with the same byte reversal.
        /// </summary>
        IPAddress ToIPAddress(uint u32IPInt)
        {
            byte[] bytes = BitConverter.GetBytes(u32IPInt);
            // We need to reverse this array to even be able to read it
            Array.Reverse(bytes);
            return new IPAddress(bytes);
        }

        /// <summary>
        /// This class is used by the device populator to check for active devices on the network.
        /// If an active device is detected, we proceed to create the equivalent node.
        /// </summary>

        class DeviceDetector
        {
            ManualResetEvent doneEvent;
            TreeView myTreeView;
            ContextMenuStrip myCMS;


            public DeviceDetector(int deviceNumber, IPAddress deviceIP, TreeView myTreeView, ContextMenuStrip myCMS, ManualResetEvent doneEvent)
            {
                this.myTreeView = myTreeView;
                this.myCMS = myCMS;
                this.doneEvent = doneEvent;
            }


            // This method is responsible for pinging, checking for responses,
            // creating a device node, and sending messages to the main form to
            // add said nodes depending on the presence of responses.
            internal void DetectAddDevices(object threadContext)
            {
                // Runs on a pool thread. It reads the tree without Invoke, and adds nodes only
                // through Invoke.
                object[] Paramters = threadContext as object[];
                int deviceNumber = (int)Paramters[0];
                IPAddress deviceIP = (IPAddress)Paramters[1];
                DeviceFileInformation deviceDefault = (DeviceFileInformation)Paramters[2];

                int deviceResponse = FormFirmwareTool.MyApp.DoPingFunction(deviceIP.ToString(), 500);
                // Duplicates are found by device number, not IP. The check and the add are not
                // atomic, but each number is handled by only one item per pass.
                int nodeCollectionPosition = SearchNodeCollection(deviceNumber);

                if (deviceResponse == (int)ERROR_CODE.NO_ERROR && nodeCollectionPosition == -1)
                {
                    // We create a node and a Device event, and populate the arguments with the info we used to
                    // construct our node.
                    PraxisDeviceNode fennozaToAdd = new PraxisDeviceNode(myCMS, deviceNumber, deviceIP, deviceDefault);
                    fennozaToAdd.ImageIndex = (int)ImgIndex.OFFLINE;
                    fennozaToAdd.SelectedImageIndex = (int)ImgIndex.OFFLINE;


                    // The delegate object is required so that we can add to a treenode collection from an
                    // another thread.
                    if (myTreeView.IsHandleCreated)
                    {
                        // Invoke is synchronous, so the node is already in the tree before the
                        // event is raised.
                        myTreeView.Invoke(new Add(AddPraxisDeviceNode), new object[] { fennozaToAdd });

                        DeviceAddedEventArgs newDeviceAdded = new DeviceAddedEventArgs(deviceNumber, deviceIP, fennozaToAdd);
                        OnNewDeviceAdded(newDeviceAdded);
                    }
                }

                //Done Event Signaled to parent thread to possibly continue.
                doneEvent.Set();
            }

            // This is the actual method passed into the myTreeView.Invoke method.
            private void AddPraxisDeviceNode(PraxisDeviceNode deviceNode)
            {
                myTreeView.Nodes.Add(deviceNode);
            }

            /// <summary>
            /// This method searches the collection of nodes to find whether or not a device already exists with
            /// the parameter provided.
            /// </summary>
            /// <param name="deviceNumber"></param>
            /// <returns></returns>
            int SearchNodeCollection(int deviceNumber)
            {
                TreeNodeCollection nodesCL = myTreeView.Nodes;

                int nodeCollectionPosition = 0;
                foreach (PraxisDeviceNode node in nodesCL)
                {
                    if (node.DeviceNumber == deviceNumber)
                    {
                        return nodeCollectionPosition;
                    }
                    nodeCollectionPosition++;
                }
                return -1;
            }

            // Event handler for NewDeviceAdded method:
            protected virtual void OnNewDeviceAdded(DeviceAddedEventArgs e)
            {
                EventHandler<DeviceAddedEventArgs> handler = NewDeviceAdded;
                if (handler != null)
                {
                    handler(this, e); // Invoke
                }
            }

            public event EventHandler<DeviceAddedEventArgs> NewDeviceAdded;


            private delegate void Add(PraxisDeviceNode deviceNode);
        }


    }
}
