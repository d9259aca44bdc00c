using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace C4Patch
{

#region Delegates

// Delegate for NewController 
public delegate void NewControllerEventHandler(string a_controllerName, string ipAddress);

// Delegate for removing controller 
public delegate void RemovedControllerEventHandler(string controllerName);

// Delegate for NewDevice 
public delegate void NewDeviceEventHandler(string deviceName, string ipAddress, string deviceDriver, string name);

// Delegate for receiving raw ssdp data 
public delegate void RawDataReceivedEventHandler(string data, IPEndPoint endPoint);

#endregion

public class SSDP
{

#region Constants

    // The multicast target port to multicast to 
    public const int MULTICAST_PORT = 1900;

    // The multi cast IP address 
    public const string ADDRESS = "239.255.255.250";

#endregion

#region Events

    // Raised then a new controller is found 
    public static event NewControllerEventHandler NewController;

    // Raised when a controller is removed from the network 
    public static event RemovedControllerEventHandler RemovedController;

    // Raised then a new generic device is found 
    public static event NewDeviceEventHandler NewDevice;

    // Raised when raw data is received from the network 
    public static event RawDataReceivedEventHandler RawSSDPDataReceived;


#endregion

#region Properties

    // List of controllers found 
    public static Hashtable Controllers
    {
        get
        {
            return m_controllers;
        }
    }
#endregion

#region Methods

    // Starts the SSDP system 
    public static void Start()
    {
        if (!m_started)
        {
            try
            {
                // Start listening to any responses 
                Trace.WriteLine("SSDP: Start Listen");
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);

                m_multicastSearchState.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_multicastSearchState.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                m_multicastSearchState.Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 3);
                m_multicastSearchState.Socket.Bind(ep);

                Listen(m_multicastSearchState);

                // Start listening to any multicast 
                m_multicastState.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_multicastState.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                m_multicastState.Socket.Bind(new IPEndPoint(IPAddress.Any, MULTICAST_PORT));

                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        m_multicastState.Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(ADDRESS), ip));
                    }
                }

                Listen(m_multicastState);

                // Start the multicast timer 
                m_multicastTimer.Change(90000, Timeout.Infinite);
                m_started = true;
            }
            catch (Exception ex)
            {
                // Close what was opened, so that the next Start begins anew
                Trace.WriteLine("SSDP: Start failed: " + ex.Message);
                if (m_multicastSearchState.Socket != null) m_multicastSearchState.Socket.Close();
                if (m_multicastState.Socket != null) m_multicastState.Socket.Close();
            }
        }
    }

    // Stop the SSDP client . 
    public static void Stop()
    {
        if (m_started)
        {
            // Stop the multicast timer and close the sockets; Start opens new ones
            m_multicastTimer.Change(Timeout.Infinite, Timeout.Infinite);
            m_multicastSearchState.Socket.Close();
            m_multicastState.Socket.Close();
        }

        m_started = false;
    }

    // Called when the multicast timer fires to search for controllers again. 
    private static void ForceSearchForControllers(object stateObject)
    {
        SearchForControllers();
    }

    // Clears the known controllers and searches the network for controllers. 
    public static void SearchForControllers()
    {
        lock (m_lockState)
        {
            m_controllers.Clear();
        }

        // Send out a search for the controllers. 
        Search("c4:director");

    }

    // Sends raw ssdp data out on the network 
    public static void SendRawData(string message)
    {
        try
        {
            byte[] packet = Encoding.UTF8.GetBytes(message);
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ADDRESS), MULTICAST_PORT);

            // Set multicast interface for each interface that supports multicast 
            System.Net.NetworkInformation.NetworkInterface[] interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface @interface in interfaces)
            {
                if (@interface.SupportsMulticast && (@interface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up))
                {
                    System.Net.NetworkInformation.IPInterfaceProperties IPInterfaceProperties = @interface.GetIPProperties();
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation UnicastIPAddressInformation in IPInterfaceProperties.UnicastAddresses)
                    {
                        if (UnicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            byte[] ip = UnicastIPAddressInformation.Address.GetAddressBytes();
                            m_multicastSearchState.Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, ip);

                            m_multicastSearchState.Socket.SendTo(packet, 0, packet.Length, SocketFlags.None, endPoint);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    // Search for devices on the network
    public static void Search(string searchTarget)
    {
        // Make sure we are listening 
        Start();

        string message = string.Format("M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 5\r\nST: {0}\r\n\r\n\0", searchTarget);

        SendRawData(message);
    }

#endregion

#region Private

    private class StateObject
    {
        public Socket Socket;
        public byte[] ReceiveBytes = new byte[65536];
    }

    private static StateObject m_multicastSearchState = new StateObject();
    private static StateObject m_multicastState = new StateObject();
    private static Hashtable m_controllers = new Hashtable();
    private static object m_lockState = new Object();
    private static bool m_started = false;
    private static Timer m_multicastTimer = new Timer(new TimerCallback(ForceSearchForControllers), null, Timeout.Infinite, Timeout.Infinite);

    // Listen for any multicast packets 
    private static void Listen(StateObject stateObject)
    {
        try
        {
            EndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
            stateObject.Socket.BeginReceiveFrom(stateObject.ReceiveBytes, 0, stateObject.ReceiveBytes.Length, SocketFlags.None, ref endPoint, new AsyncCallback(ListenCallback), stateObject);
        }
        catch (Exception)
        {
        }
    }

    // Called when a packet is received 
    private static void ListenCallback(IAsyncResult Result)
    {
        StateObject stateObject = Result.AsyncState as StateObject;

        if (stateObject != null)
        {
            lock (m_lockState)
            {
                try
                {
                    try
                    {
                        EndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                        int count = stateObject.Socket.EndReceiveFrom(Result, ref endPoint);

                        if (count > 0)
                        {
                            // If the multicast socket, reset the cache timer 
                            if ((stateObject == m_multicastState) && (!IPAddress.IsLoopback(((IPEndPoint)endPoint).Address)))
                            {
                                m_multicastTimer.Change(90000, Timeout.Infinite);
                            }

                            // Notify any user of the raw message sent 
                            string message = Encoding.UTF8.GetString(stateObject.ReceiveBytes, 0, count);

                            if (RawSSDPDataReceived != null) RawSSDPDataReceived(message, endPoint as IPEndPoint);

                            // Determine the search type of the request 
                            Match m = Regex.Match(message, @"(?<type>[\w\W]+) \*");
                            if (m.Groups["type"].Value == "NOTIFY")
                            {
                                // Pull information out of the message 
                                m = Regex.Match(message, @"\s+NTS\: (?<NTS>.?[^\r\n]+)");
                                string notificationsubtype = m.Groups["NTS"].Value;

                                string ipAddress = ((IPEndPoint)endPoint).Address.ToString();

                                m = Regex.Match(message, @"\s+USN\: (?<UUID>.?[^\r\n]+)");
                                string usn = m.Groups["UUID"].Value;

                                m = Regex.Match(message, @"\s+(ST|NT)\: (?<ST>.?[^\r\n]+)");
                                string search = m.Groups["ST"].Value;

                                m = Regex.Match(message, @"\s+Name\: (?<Name>.?[^\r\n]+)");
                                string name = m.Groups["Name"].Value;

                                if (notificationsubtype == "ssdp:alive")
                                {
                                    // If a controller notify the handler 
                                    if (search == "c4:director")
                                    {
                                        // Make sure we have not seen the controller before 
                                        usn = usn.Substring(usn.LastIndexOf(":") + 1);

                                        if (!m_controllers.Contains(usn))
                                        {
                                            m_controllers[usn] = ipAddress;

                                            if (NewController != null) NewController(usn, ipAddress);
                                        }
                                    }
                                    else if (NewDevice != null)
                                    {
                                        NewDevice(usn, ipAddress, search, name);
                                    }
                                }
                                else if (notificationsubtype == "ssdp:byebye")
                                {
                                    // If a controller notify the handler 
                                    if (search == "c4:director")
                                    {
                                        // Find the usn in the controller found so we can remove it from the list 
                                        usn = usn.Substring(usn.LastIndexOf(":") + 1);
                                        m_controllers.Remove(usn);

                                        if (RemovedController != null) RemovedController(usn);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // Listen for more multicast packet 
                    Listen(stateObject);
                }
            }
        }
    }

#endregion

}

}
