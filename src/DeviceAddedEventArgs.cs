using System;
using System.Net;

namespace FirmwareTool
{
    /// <summary>
    /// This class is for sending an argument to the bubbled event raised when a DeviceDetector
    /// object has found an active device on the device network. Contains several network
    /// properties relevant to the device.
    /// </summary>
    public class DeviceAddedEventArgs : EventArgs
    {
        private int _deviceNumber;
        private IPAddress _deviceIP;
        private PraxisDeviceNode _deviceNode;

        public int DeviceNumber
        {
            get { return _deviceNumber; }
        }

        public IPAddress DeviceIP
        {
            get { return _deviceIP; }
        }

        public PraxisDeviceNode DeviceNode
        {
            get { return _deviceNode; }
        }

        /// <summary>
        /// Values are fixed at construction, and the properties are read-only.
        /// </summary>
        public DeviceAddedEventArgs(int deviceNumber, IPAddress deviceIP, PraxisDeviceNode deviceNode)
        {
            _deviceNumber = deviceNumber;
            _deviceIP = deviceIP;
            _deviceNode = deviceNode;
        }
    }
}
