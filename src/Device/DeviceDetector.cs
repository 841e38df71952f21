///----------------------------------------------
/// Summary: The class offers the ability to find devices.
///     It has the capacity to find devices by looking in a supplied subnet only.
///     It has the ability to import a exclusion list of hosts not to include in the discovery procedure, to speed up absent host discovery.
///     It has the ability to start and stop the process that scans for device.
///     It has the ability to receive a discovery event with a LinkedList of the found devices.
///----------------------------------------------
using System;
using System.Timers;
using System.Threading;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net;
using System.Windows.Forms;

namespace FirmwareTool.Device
{

    /// <summary>
    /// Finds devices by pinging a fixed host list on &lt;Settings.device_network&gt;.&lt;subnet&gt;.x. Addresses that
    /// answer are removed from the list, so each device is reported once.
    /// </summary>
    class DeviceDetector
    {
        /// <summary>
        /// A nested class that is responsible for encapsulating a single probe
        /// </summary>
        private class DeviceProbe
        {
            /// <summary>
            /// Set once the ping returns, so Probe can wait for every queued probe.
            /// </summary>
            private ManualResetEvent _doneEvent;
            public bool DeviceFound { get; private set; }
            public IPAddress IPAddress { get; private set; }

            public DeviceProbe(ManualResetEvent mre, IPAddress probeIP)
            {
                DeviceFound = false;
                _doneEvent = mre;
                IPAddress = probeIP;
            }

            // Wrapper method for use with thread pool.
            public void StartProbe(object threadContext)
            {
                // The ping times out after 500; only NO_ERROR counts as found.
                if (FormFirmwareTool.MyApp.DoPingFunction(IPAddress.ToString(), 500) == (int)ERROR_CODE.NO_ERROR)
                    DeviceFound = true;
                _doneEvent.Set();
            }
        } //Closing nested class DeviceProbe

        /// <summary>
        /// The host list holds hosts 1..99 plus 249, 100 addresses in all.
        /// </summary>
        private const int _hostRange = 100;
        private volatile bool _requestStop;
        /// <summary>
        /// Indexed by the third octet, so subnets 0..254 fit. A subnet of 255 or above would be out
        /// of range.
        /// </summary>
        private LinkedList<IPAddress>[] _addressesToProbe = new LinkedList<IPAddress>[255]; // arrays of IPAddress to probe
        private System.Timers.Timer _probeFreqTimer = new System.Timers.Timer(3000);
        private int _subnet;

        public event EventHandler<DevicesDetectedEventArgs> DevicesDetected;
        public int Subnet
        {
            get { return _subnet; }
            set
            {
                _subnet = value;
                // A subnet probed for the first time gets its host list, which Probe reads.
                if (_addressesToProbe[_subnet] == null)
                    CreateProbeList();
            }
        }

        public DeviceDetector() : this(1) { }

        public DeviceDetector(int subnet) : this(subnet, null) { }

        /// <summary>
        /// CTOR for a probe.  Overloaded with exclusionList option.  exclusions are optional, to disable send in a null value.
        /// </summary>
        /// <param name="subnet"></param>
        /// <param name="exclusionList"></param>
        public DeviceDetector(int subnet, LinkedList<IPAddress> exclusionList)
        {
            _probeFreqTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            _probeFreqTimer.AutoReset = true;

            _subnet = subnet;
            CreateProbeList(exclusionList);
        }

        /// <summary>
        /// Blocks the calling thread, running a full probe pass about every 3 s. A stop request
        /// takes effect within one pass plus the sleep.
        /// </summary>
        public void StartProbe()
        {
            _requestStop = false;
            while (!_requestStop)
            {
                Probe();
                Thread.Sleep(3000);
            }
        }

        public void RequestStop()
        {
            _requestStop = true;
        }

        /// <summary>
        /// This method will remove the IPAddress of a device from the probelist
        /// </summary>
        /// <param name="exclusionList"></param>
        public void BlackListAddresses(LinkedList<IPAddress> exclusionList)
        {

            // Picks the list by third octet, so an address excluded on another subnet only touches
            // that subnet's list.
            foreach (IPAddress blackListAddress in exclusionList)
            {
                byte[] IPByteSegments = blackListAddress.GetAddressBytes();
                LinkedList<IPAddress> IPList = _addressesToProbe[IPByteSegments[2]];
                if (IPList != null) //just to make sure... ! Shouldn't be, but it could happen if a device is detected
                {
                    if (IPList.Contains(blackListAddress))
                        IPList.Remove(blackListAddress);
                }
            }
        }

        /// <summary>
        /// This method creates the default ipaddress to handle the probe
        /// </summary>
        private void CreateProbeList()
        {
            CreateProbeList(null);
        }

        /// <summary>
        /// This method creates the initial ipaddresses to probe whether or not they are in the exclusion list.
        /// </summary>
        /// <param name="exclusionList"></param>
        private void CreateProbeList(LinkedList<IPAddress> exclusionList)
        {
            LinkedList<IPAddress> hostProbeList = new LinkedList<IPAddress>();
            for (byte host = 1, actualHost = 1; host <= _hostRange; host++, actualHost = host)
            {
                if (actualHost == _hostRange)
                    actualHost = 249;
                IPAddress hostIP = IPAddress.Parse(String.Format("{0}.{1}.{2}", Settings.device_network, _subnet, actualHost));
                if (exclusionList == null || (exclusionList != null && !exclusionList.Contains(hostIP)))
                    hostProbeList.AddLast(hostIP);
            }
            // Replaces any existing list for this subnet, which restores previously removed
            // addresses.
            _addressesToProbe[_subnet] = hostProbeList;
        }

        /// <summary>
        /// This method changes the subnet to the specified subnet and creates a host list with no exclusions
        /// </summary>
        /// <param name="subnet"></param>
        private void ChangeSubnet(int subnet)
        {
            ChangeSubnet(subnet, null);
        }

        /// <summary>
        /// This method changes the subnet to the specifed subnet and adds a exclusions that were not already in the list
        /// </summary>
        /// <param name="subnet"></param>
        /// <param name="exclusionList"></param>
        private void ChangeSubnet(int subnet, LinkedList<IPAddress> exclusionList)
        {
            _subnet = subnet;
            // With no exclusions only the subnet changes, and no list is built here for it.
            if (exclusionList == null)
                return;
            if (_addressesToProbe[_subnet] == null)
            {
                CreateProbeList(exclusionList);
                return;
            }
            LinkedList<IPAddress> addrList = _addressesToProbe[_subnet];
            foreach (IPAddress exIP in exclusionList)
            {
                if (addrList.Contains(exIP))
                    addrList.Remove(exIP);
            }
        }


        /// <summary>
        /// This method is responsible for executing the ping for every item in the ip probelist
        /// </summary>
        private void Probe()
        {
            // Probe reads the list for the current subnet.
            LinkedList<IPAddress> ipAddrList = _addressesToProbe[_subnet];
            LinkedList<DeviceProbe> probeList = new LinkedList<DeviceProbe>();
            LinkedList<ManualResetEvent> waitHandleList = new LinkedList<ManualResetEvent>();
            
            // If we are asked to stop, we stop.
            foreach (IPAddress address in ipAddrList)
            {
                // Stopping only ends queueing. Probes already queued are still awaited below.
                if (_requestStop)
                    break;
                ManualResetEvent mre = new ManualResetEvent(false);
                DeviceProbe probe = new DeviceProbe(mre, address);
                probeList.AddLast(probe);
                waitHandleList.AddLast(mre);
                ThreadPool.QueueUserWorkItem(new WaitCallback(probe.StartProbe));
            }

            //wait till all are done
            foreach (ManualResetEvent mre in waitHandleList)
            {
                mre.WaitOne();
            }

            //we have data... check to see what were found
            LinkedList<IPAddress> devicesFound = new LinkedList<IPAddress>(); 
            foreach (DeviceProbe probe in probeList)
            {
                if (probe.DeviceFound)
                    devicesFound.AddLast(probe.IPAddress);
            }

            // Found addresses are removed before the event is raised, so the next pass skips them.
            // No event is raised after a stop request. Handlers run on the probing thread.
            if (devicesFound.Count != 0 && !_requestStop)
            {
                BlackListAddresses(devicesFound);
                DevicesDetectedEventArgs args = new DevicesDetectedEventArgs(devicesFound);
                OnDevicesDetected(args);
            }
        }

        #region "Event Handlers"
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            Probe();
        }
        protected virtual void OnDevicesDetected(DevicesDetectedEventArgs e)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave it null.
            EventHandler<DevicesDetectedEventArgs> handler = DevicesDetected;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// This class encompasses all of the event data from the Discovery
    /// </summary>
    public class DevicesDetectedEventArgs : EventArgs
    {
        public LinkedList<IPAddress> DevicesFound { get; private set; }
        public DevicesDetectedEventArgs(LinkedList<IPAddress> devicesFound)
        {
            DevicesFound = devicesFound;
        }
    }
}
