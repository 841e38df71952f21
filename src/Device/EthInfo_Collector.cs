using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using ZalleLor_Global_DotNet;

namespace FirmwareTool.Device
{
    /// <summary>
    /// Gets information from the provided ip list
    /// </summary>
    public class EthInfo_Collector
    {
        /*----------------Auto Properties------------------*/
        /*-------------------Properties--------------------*/
        public bool IOServerRunning
        {
            get
            {
                return this._IOServerRunning;
            }
            private set
            {
                this._IOServerRunning = value;
            }
        }
        /*-------------------Events------------------------*/
        /*-------------------Methods-----------------------*/
        /// <summary>
        /// Checks whether a process containing the provided name is running
        /// </summary>
        /// <param name="name">part of the process name to look for</param>
        /// <returns>true if a matching process was found</returns>
        public bool IsProcessOpen(string name)
        {
            // Scans every running process and matches on a substring, so "IOServer" also matches
            // any process whose name merely contains it; the match is case-sensitive.
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.ProcessName.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the collection process of the EthInfo_Collector
        /// </summary>
        public void CollectionStart()
        {
            IPEndPoint hostEndPoint;

            // Record whether "IOServer" is already running
            this.IOServerRunning = this.IsProcessOpen("IOServer");

            // Set up lifecheck to run as a new thread
            this._lifeCheck = new LifeChecker(this._udpClient, this._lifeCheckerList);
            // The life checker is rebuilt on every start because RequestStop leaves its flag
            // cleared; DoWork sets it again when the new thread begins.
            this._lifeCheckThread = new Thread(new ThreadStart(this._lifeCheck.DoWork));
            this._lifeCheckThread.IsBackground = true;
            this._lifeCheckThread.Start();

            // set flag on to continue collection
            this._continueCollection = true;

            // Reuses the port the shared client is already bound to, so replies to the life-check
            // requests arrive on the same socket that sends them.
            int port = ((IPEndPoint)this._udpClient.Client.LocalEndPoint).Port;
            hostEndPoint = new IPEndPoint(IPAddress.Any, port);

            EthInfo_Collector.UdpState state = new EthInfo_Collector.UdpState();
            state.endPoint = hostEndPoint;
            state.client = this._udpClient;
            // Begin to continually receive data in an async fasion
            IPAddress multicastAddress = System.Net.IPAddress.Parse("239.255.239.253");
            // Joins the multicast group on the host address chosen by GetHostIP; the membership is
            // kept, so that CollectionEnd leaves the group on the interface it was joined on.
            this._membership = new MulticastOption(multicastAddress, this.GetHostIP());
            this._udpClient.JoinMulticastGroup(multicastAddress, this._membership.LocalAddress);
            // Only one receive is outstanding at a time; each completion re-arms the next one
            // through WaitForData, so this call starts the chain.
            this._udpClient.BeginReceive(new AsyncCallback(this.ReceiveCallBack), state);
            Thread.Sleep(10);
        }

        /// <summary>
        /// Changes flag to allow continious reception of data and stops time response/life check
        /// </summary>
        public void CollectionEnd()
        {
            // Only lowers flags; the threads finish their current pass and sleep before they
            // notice, so they can still run for up to a second (life check) or five seconds
            // (cull).
            this._continueCollection = false;
            // Tell lifechecker to stop
            if (this._lifeCheck != null)
                this._lifeCheck.RequestStop();
            if (this._culler != null)
                this._culler.RequestStop();
            // Leaves the group CollectionStart joined, so that a later start can join it again.
            this._udpClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, this._membership);
        }

        /// <summary>
        /// Adds the ip address to the list of ips it scans for on start up
        /// </summary>
        /// <param name="ipToAdd">ip address to be added</param>
        /// <returns>
        /// bool value that represents wether or not the ip was successfully added
        /// to the dictionary
        /// </returns>
        public bool AddIP(IPAddress ipToAdd)
        {
            if (this._infoTable.ContainsKey(ipToAdd) == true)
                return false;

            // Noted first, so that after the add the threads that ran start again.
            bool lifeCheckRan = this._lifeCheckThread != null && this._lifeCheckThread.IsAlive;
            bool cullerRan = this._cullerThread.IsAlive;

            // Make sure collection is stopped before adding to dictionary
            while ((this._lifeCheckThread != null && this._lifeCheckThread.IsAlive == true) || this._cullerThread.IsAlive == true || this._culler.ReadInProgress == true || this._culler.WriteinProgress == true)
            {
                // inform threads to end
                if (this._lifeCheck != null)
                    this._lifeCheck.RequestStop();
                if (this._culler != null)
                    this._culler.RequestStop();

                Thread.Sleep(100);
            }

            bool done = false;
            while (done == false)
            {
                try
                {
                    // Add throws if the key appeared after the ContainsKey check, and with a
                    // duplicate key this retry loop never ends.
                    this._infoTable.Add(ipToAdd, new byte[0]);
                    // Clears the write flag in case a receive callback left it set when the culler
                    // stopped, so that readers are not blocked.
                    this._culler.WriteinProgress = false;
                    done = true;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }

            lock (this._lifeCheckerList)
            {
                if (this._lifeCheckerList.Contains(ipToAdd) == false)
                    this._lifeCheckerList.AddLast(ipToAdd);
            }
            if (lifeCheckRan)
            {
                this._lifeCheckThread = new Thread(new ThreadStart(this._lifeCheck.DoWork));
                this._lifeCheckThread.IsBackground = true;
                this._lifeCheckThread.Start();
            }
            if (cullerRan)
            {
                this._cullerThread = new Thread(new ThreadStart(this._culler.DoWork));
                this._cullerThread.IsBackground = true;
                this._cullerThread.Start();
            }
            // The fixed pause gives the new address time to reach the life-check list before the
            // caller goes on.
            Thread.Sleep(200);
            return true;
        }

        public bool AddSingleIP(IPAddress ipToAdd)
        {
                // Unlike AddIP, this does not stop the worker threads, and it returns true even
                // when the address was already present or the add failed.
                try
                {
                    // Lock the info table while the Ethernet driver adds the IP Address
                    lock (this._infoTable)
                    {
                        if (this._infoTable.ContainsKey(ipToAdd) == false)
                        {
                            this._infoTable.Add(ipToAdd, new byte[0]);
                        }
                    }
                    // Allow the tool to read from the info table and bring info
                    // back from devices
                    this._culler.WriteinProgress = false;
                }
                catch
                {
                    Thread.Sleep(100);
                }

            lock (this._lifeCheckerList)
            {
                if (this._lifeCheckerList.Contains(ipToAdd) == false)
                    this._lifeCheckerList.AddLast(ipToAdd);
            }
            return true;
        }

        /// <summary>
        /// Overload to add range of ip addresses
        /// </summary>
        /// <param name="ipCollectionToAdd">list of ips to add for scanning on start up</param>
        /// <returns>
        /// bool value that represents wether or not all ips were successfully added to the dictionary
        /// </returns>
        public bool AddIP(IPAddress[] ipCollectionToAdd)
        {
            // The done flag is reset after each address, so every address gets its own retry loop;
            // one failing Add keeps retrying that same address.
            bool done = false;
            foreach (IPAddress ip in ipCollectionToAdd)
            {
                while (done == false)
                {
                    try
                    {
                        lock (this._infoTable)
                        {
                            if (this._infoTable.ContainsKey(ip) == false)
                            {
                                this._infoTable.Add(ip, new byte[0]);
                            }
                        }
                        this._culler.WriteinProgress = false;
                        done = true;
                    }
                    catch
                    {
                        Thread.Sleep(100);
                    }
                }

                lock (this._lifeCheckerList)
                {
                    if (this._lifeCheckerList.Contains(ip) == false)
                        this._lifeCheckerList.AddLast(ip);
                }
                done = false;
            }
            Thread.Sleep(200);
            return true;
        }

        /// <summary>
        /// Removes the ip address from the list of ips to be scanned for
        /// </summary>
        /// <param name="ipToRemove">ip address to be stopped being searched for</param>
        /// <returns>
        /// bool value that represents wether or not the ip was successfully removed
        /// </returns>
        public bool RemoveIP(IPAddress ipToRemove)
        {
            if (this._infoTable.ContainsKey(ipToRemove) == false)
                return false;
            // The address is only removed from the info table. It stays in the life-check list, so
            // requests keep going to it, but its replies are no longer stored.
            lock (this._infoTable)
            {
                this._infoTable.Remove(ipToRemove);
            }
            return true;
        }

        /// <summary>
        /// Gets the PraxisUDPMessage for the IPAddress provided If message exists for provided
        /// ipAddress the message is populated with that information and true is returned
        /// else false is returned
        /// </summary>
        /// <param name="ipAddress">
        /// Identifies the message to be requested
        /// </param>
        /// <param name="message">
        /// The message information is filled in if it is found for the provided ipAddress
        /// </param>
        /// <returns>
        /// Boolean to determine if the GetDeviceInfo was successful
        /// </returns>
        public bool GetDeviceInfo(IPAddress ipAddress, PraxisUDPMessage message)
        {
            // Get the messsage from the provided ipAddress
            byte[] data = null;
            // data is passed by value, so the bytes read by the overload are lost here; the
            // message is filled from a second table lookup instead, which the culler may have
            // emptied in between.
            bool retVal = GetDeviceInfo(ipAddress, data);

            // don't act on getting the message if it fails to get it
            if (retVal == false)
                return retVal;

            // Inform the provided message of the udp message field information
            message.Populate(this._infoTable[ipAddress]);
            return true;
        }

        /// <summary>
        /// Make sure that it is understood that the data will only be gotten if the PAT is
        /// sending the data to this application. AKA this will not request the info from the pat
        /// </summary>
        /// <param name="ipAddress">
        /// Identifies the message to be requested
        /// </param>
        /// <param name="data">The byte stream containing the data for the provided ip address</param>
        /// <returns>
        /// Boolean to determine if the GetDeviceInfo was successful
        /// </returns>
        public bool GetDeviceInfo(IPAddress ipAddress, byte[] data)
        {
            // Verify the dictionary contains the requested ipAddress returns false if it does not
            if (this._infoTable.ContainsKey(ipAddress) == false)
                return false;

            // allow for read but first make sure that write is not in progress
            do
            {
            } while (this._culler.WriteinProgress == true);
            // set flag so that write does not occur while read in progress
            _culler.ReadInProgress = true;

            // Polls up to three times, 100 ms apart, so a miss costs about 300 ms. An empty array
            // means no reply has arrived since the last cull.
            for (int i = 0; i < 3 && (data == null || data.Length < 1); ++i)
            {
                data = this._infoTable[ipAddress];
                Thread.Sleep(100);
            }

            // Cleared without a lock, so a write can begin right after the spin wait above ends
            // and before this flag is seen.
            _culler.ReadInProgress = false;

            // Error if message contents were not found or are null
            if (data == null || data.Length < 1)
                return false;

            return true;
        }

        /// <summary>
        /// Is just used to wait for data on the start up of collection
        /// </summary>
        private void WaitForData(IAsyncResult ar)
        {
            try
            {
                EthInfo_Collector.UdpState state = (EthInfo_Collector.UdpState)(ar.AsyncState);
                UdpClient client = state.client;
                // Port 502 here only seeds the endpoint; EndReceive overwrites it with the
                // sender's address, so the value has no effect on filtering.
                int portNum = 502;
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, portNum);
                UdpState newState = new UdpState();
                newState.endPoint = endPoint;
                newState.client = this._udpClient;
                // Re-arms the receive using the client captured in the state. If that client has
                // been disposed, the exception is swallowed and the receive chain ends.
                client.BeginReceive(new AsyncCallback(this.ReceiveCallBack), newState);
            }

            // Eating the exception as it is a rare occurence that we have the ar not have the client
            // usually when resizing we can get a waitforata call after the client is disposed
            catch
            {
            }
        }

        /// <summary>
        /// Writes to dictionary container when a value is received as a reply to life check.
        /// </summary>
        /// <param name="ar">result of server waiting for reply</param>
        private void ReceiveCallBack(IAsyncResult ar)
        {
            try
            {
                EthInfo_Collector.UdpState state = (EthInfo_Collector.UdpState)(ar.AsyncState);
                UdpClient client = state.client;
                IPEndPoint endPoint = state.endPoint;
                // Receive
                byte[] receiveBytes = client.EndReceive(ar, ref endPoint);
                // Ignore Device Responses
                if (receiveBytes.Length > 9 && receiveBytes[9] != 0x81)
                {
                    // Only addresses already in the table are stored, so replies from unlisted
                    // units are dropped.
                    if (this._infoTable.ContainsKey(endPoint.Address) == true)
                    {
                        // Wait for write complete
                        while (this._culler.WriteinProgress == true || this._culler.ReadInProgress == true)
                        {
                        }
                        //prevent cull from being active while writing
                        this._culler.WriteinProgress = true;
                        lock (this._infoTable)
                        {
                            this._infoTable[endPoint.Address] = receiveBytes;
                        }
                        this._culler.WriteinProgress = false;
                    }
                }
                // Ignore Other Praxis Responses
                else if (receiveBytes.Length > 9 && receiveBytes[9] == 0x8C)
                {
                    if (this._infoTable.ContainsKey(endPoint.Address) == true)
                    {
                        // Wait for write complete
                        while (this._culler.WriteinProgress == true || this._culler.ReadInProgress == true)
                        {
                        }
                        //prevent cull from being active while writing
                        this._culler.WriteinProgress = true;
                        lock (this._infoTable)
                        {
                            this._infoTable[endPoint.Address] = receiveBytes;
                        }
                        this._culler.WriteinProgress = false;
                    }
                }
                //start new receive if we are not ending
                if (this._continueCollection == false)
                {
                    this.WaitForData(ar);
                    return;
                }
                this.WaitForData(ar);
            }
            //Restart the data collection process in case an exception occurred while receiving
            //responses
            catch (Exception)
            {
                // Any receive failure re-arms the listener, so it keeps going until the client is
                // disposed.
                this.WaitForData(ar);
            }
        }

        /// <summary>
        /// Gets the IP Address of the host machine
        /// </summary>
        /// <returns></returns>
        private IPAddress GetHostIP()
        {
            IPAddress ipAddress = null;

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress hostIP in host.AddressList)
            {
                if (hostIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddress = hostIP;
                    // Prefers an IPv4 address whose third octet is 1. If none matches, the last
                    // IPv4 address in the list is used, or null if there is none.
                    if (hostIP.GetAddressBytes()[2] == 1)
                    {
                        ipAddress_Found = ipAddress;
                        break;
                    }
                }
            }
            return ipAddress;
        }

        /*-------------------Constructors------------------*/
        public EthInfo_Collector(UdpClient udpClient)
        {
            this._udpClient = udpClient;
            this._lifeCheckerList = new LinkedList<IPAddress>();

            // Start Culler, as the other constructor does
            this._culler = new DataCull(this._infoTable);
            this._cullerThread = new Thread(new ThreadStart(this._culler.DoWork));
            this._cullerThread.IsBackground = true;
            this._cullerThread.Start();
        }

        public EthInfo_Collector()
        {
            IPEndPoint localEndPoint;
            try
            {
                // Tries to bind the well-known port 502 first. If that fails, for example because
                // another process such as the IO server holds it, it falls back to any free port
                // on the host address.
                localEndPoint = new IPEndPoint(IPAddress.Any, 502);
                this._udpClient = new UdpClient(localEndPoint);
            }
            catch (Exception)
            {
                localEndPoint = new IPEndPoint(this.GetHostIP(), 0);
                this._udpClient = new UdpClient(localEndPoint);
            }

            // Start Culler
            this._culler = new DataCull(this._infoTable);
            // The culler thread is started here; AddIP, which stops it, starts it again.
            this._cullerThread = new Thread(new ThreadStart(this._culler.DoWork));
            this._cullerThread.IsBackground = true;
            this._cullerThread.Start();

            // This instance is replaced by CollectionStart before any thread runs it.
            this._lifeCheck = new LifeChecker(this._udpClient, this._lifeCheckerList);
        }

        /// <summary>
        /// Carries the socket and endpoint through BeginReceive to the callback.
        /// </summary>
        private class UdpState
        {
            public IPEndPoint endPoint;
            public UdpClient client;
        }
        /*-------------------Members-----------------------*/
        private UdpClient _udpClient;
        // lifechecker to request information from the ips
        private LifeChecker _lifeCheck;
        // Generates data culling to mitigate memory errors
        private DataCull _culler;
        private Thread _lifeCheckThread;
        private Thread _cullerThread;
        // dictionary that holds the ipaddresses and the PraxisUDPMessage as a key value pair
        private volatile Dictionary<IPAddress, byte[]> _infoTable = new Dictionary<IPAddress, byte[]>();
        // sets if the class should continue to get data from the ips, or stop receiving anything more
        private volatile bool _continueCollection = true;
        // container for ipaddress' who need received over the
        // course of two seconds
        private volatile LinkedList<IPAddress> _lifeCheckerList = new LinkedList<IPAddress>();
        private Byte[] ipaddress_found = new byte[4];
        private static IPAddress ipAddress_Found;
        private bool _IOServerRunning;
        // The multicast group and interface CollectionStart joined.
        private MulticastOption _membership;
    }

    //Used to ask each PAT responding with information for a time check reply
    class LifeChecker
    {
        /*-------------------Methods-----------------------*/
        /// <summary>
        /// Constant while loop that is used to ask each ip in the container list
        /// for it's time response till RequestStop is called
        /// </summary>
        public void DoWork()
        {
            _allowThread = true;
            while (this._allowThread == true)
            {
                //Increment transaction ID
                this._patMSG.Header.TransactionID += 1;
                // Build Request
                byte[] msgBytes = this._patMSG.ToArray();
                // Access the list of ip addresses that need life checks
                lock (this._lifeCheckerList)
                {
                    foreach (IPAddress ip in this._lifeCheckerList)
                    {
                        if (this._allowThread == false)
                            break;
                        // Get endpoint of where the ip is located
                        IPEndPoint remoteIpEndPoint = new IPEndPoint(ip, 502);
                        try
                        {
                            // Send out the life check request
                            this._udpClient.Send(msgBytes, msgBytes.Length, remoteIpEndPoint);
                        }
                        catch
                        {

                        }
                    }
                }
                // How often the wait is currently one second to ask for life check
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Sets flag to false to end the constant life check forloop and join the thread
        /// </summary>
        public void RequestStop()
        {
            _allowThread = false;
        }
        /*-------------------Constructors------------------*/
        public LifeChecker(UdpClient udpClient, LinkedList<IPAddress> lifeCheckerList)
        {
            this._udpClient = udpClient;
            this._lifeCheckerList = lifeCheckerList;
            // Populate the PraxisUDPMessage for life check
            CreatLifeCheckMsg();
        }
        /*----------------Auto Properties------------------*/
        /*-------------------Methods-----------------------*/
        /// <summary>
        /// Sets up the PraxisUDPMessage to be sent to the discovered ips for life check responses 0CEh
        /// and possibly more just a habit
        /// </summary>
        private void CreatLifeCheckMsg()
        {
            this._patMSG = new PraxisUDPMessage();

            // Populate PraxisUDPMessage header
            this._patMSG.Header.UnitID = 0;

            this._patMSG.Header.ProtocolID = MBAP_Protocols.PAT_IOES;

            // Start constructing req time msg
            PraxisMessage pMsg_reqTime = new PraxisMessage(PAT_MSG_TYPE.MG_ES_MT_LIFECHECK);
            // Host IP address followed by the port the responses are received at (low byte first)
            byte[] resIP_Bytes = new byte[6];
            
            IPAddress hostIP = this.GetHostIP();
            // A null host address would throw here, inside the constructor.
            hostIP.GetAddressBytes().CopyTo(resIP_Bytes, 0);
            int iRecievePort = ((IPEndPoint)(this._udpClient.Client.LocalEndPoint)).Port;
            // Example: port 502 = 0x01F6 gives iByteOne 0xF6 and iByteTwo 0x01, stored low byte
            // first.
            int iByteOne = iRecievePort & 0x000000FF;
            int iByteTwo = iRecievePort & 0x0000FF00;
            iByteTwo = iByteTwo >> 8;
            resIP_Bytes[4] = (byte)iByteOne;
            resIP_Bytes[5] = (byte)iByteTwo;
            pMsg_reqTime.Data = new PraxisMessage_Data(resIP_Bytes);

            //Request device type - descriptor pair
            PraxisMessage pMsg_reqDevType = new PraxisMessage(PAT_MSG_TYPE.MG_ES_MT_TYPE);
            byte[] deviceProductType = { 0x03, 0x00 };
            // The static flag alternates between instances, so every other LifeChecker sends the
            // type request with the {0x03, 0x00} payload and the others send it without data.
            if (s_bTypeV2orV3 == true)
            {
                pMsg_reqDevType.Data = new PraxisMessage_Data(deviceProductType);
                s_bTypeV2orV3 = false;
            }
            else
            {
                s_bTypeV2orV3 = true;
            }
            PraxisMessage req_appCRC = new PraxisMessage(PAT_MSG_TYPE.MG_ES_MT_APP_CRC);
            PraxisMessage req_fileCRC = new PraxisMessage(PAT_MSG_TYPE.MG_ES_MT_FILE_CRC);
            // Try to get BSP
            PraxisMessage req_bspType = new PraxisMessage(PAT_MSG_TYPE.MG_ES_MT_BSP_DETECTED_TYPE);

            // Build the pMsg list
            this._patMSG.Messages.Add(pMsg_reqTime);
            // All five requests go in one datagram, and the order they are added is the order they
            // are serialized.
            this._patMSG.Messages.Add(pMsg_reqDevType);
            this._patMSG.Messages.Add(req_appCRC);
            this._patMSG.Messages.Add(req_fileCRC);
            this._patMSG.Messages.Add(req_bspType);
        }
        /// <summary>
        /// Gets the IP Address of the host machine
        /// </summary>
        /// <returns></returns>
        private IPAddress GetHostIP()
        {
            IPAddress ipAddress = null;

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress hostIP in host.AddressList)
            {
                if (hostIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipAddress = hostIP;
                    if (hostIP.GetAddressBytes()[2] == 1)
                    {
                        ipAddress_Found = ipAddress;
                        break;
                    }
                }
            }
            return ipAddress;
        }

        /*-------------------Members-----------------------*/
        private volatile bool _allowThread = true;
        private UdpClient _udpClient;
        private volatile LinkedList<IPAddress> _lifeCheckerList;
        private Byte[] ipaddress_found = new byte[4];
        private PraxisUDPMessage _patMSG;
        private static IPAddress ipAddress_Found;
        private static bool s_bTypeV2orV3 = false;
    }

    class DataCull
    {
        public void DoWork()
        {
            // Clears the stop flag on entry, so a RequestStop made before the thread starts is
            // ignored.
            this._requestStop = false;
            while (this._requestStop == false)
            {
                LinkedList<IPAddress> ipKeys = new LinkedList<IPAddress>();
                lock (this._infoTable)
                {
                    // Get a list of all the ip address' in the collection
                    foreach (KeyValuePair<IPAddress, byte[]> pair in this._infoTable)
                    {
                        // Stopping in the middle of a pass returns at once, leaving some entries
                        // emptied and others untouched.
                        if (this._requestStop == true)
                            return;
                        ipKeys.AddLast(pair.Key);
                    }
                    // Remove all data from within the containers
                    foreach (IPAddress ip in ipKeys)
                    {
                        if (this._requestStop == true)
                            return;
                        // A null key ends the whole thread rather than just skipping that entry.
                        if (ip == null)
                            return;
                        // Replacing the values while enumerating the collected key copy, not the
                        // dictionary itself, avoids modifying the dictionary during its own
                        // enumeration.
                        this._infoTable[ip] = new byte[0];
                    }
                }
                // Time between culling
                Thread.Sleep(5000);
            }
        }

        public void RequestStop()
        {
            this._requestStop = true;
        }

        public DataCull(Dictionary<IPAddress, byte[]> infoTable)
        {
            this._infoTable = infoTable;
        }
        private volatile Dictionary<IPAddress, byte[]> _infoTable;
        /// <summary>
        /// These flags are a hand-made read/write handshake shared with EthInfo_Collector; the
        /// culler never checks them itself.
        /// </summary>
        public volatile bool WriteinProgress = false;
        public volatile bool ReadInProgress = false;
        private volatile bool _requestStop;
    }
}
