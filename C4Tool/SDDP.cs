using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace C4Tool
{

// Delegate for a device that announced itself or answered a search
public delegate void NewSDDPDeviceEventHandler(string ipAddress, string uuid, string type, string mfg, string model, string driver, string configUrl);

public class SDDP
{

#region Constants

    // The multicast target port to multicast to 
    public const int MULTICAST_PORT = 1902;

    // The multi cast IP address 
    public const string ADDRESS = "239.255.255.250";

#endregion

#region Events

    // Raised for each NOTIFY ALIVE and each answer to a search 
    public static event NewSDDPDeviceEventHandler NewSDDPDevice;

#endregion

#region Methods

    // Starts listening for answers and announcements 
    public static void Start()
    {
        if (!m_started)
        {
            try
            {
                Trace.WriteLine("SDDP: Start Listen");
                m_searchSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_searchSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                m_searchSocket.Bind(new IPEndPoint(IPAddress.Any, 0));
                Listen(m_searchSocket);

                m_multicastSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_multicastSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                m_multicastSocket.Bind(new IPEndPoint(IPAddress.Any, MULTICAST_PORT));
                foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        m_multicastSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(ADDRESS), ip));
                    }
                }
                Listen(m_multicastSocket);

                m_started = true;
            }
            catch (Exception ex)
            {
                // Close what was opened, so that the next Start begins anew
                Trace.WriteLine("SDDP: Start failed: " + ex.Message);
                if (m_searchSocket != null) m_searchSocket.Close();
                if (m_multicastSocket != null) m_multicastSocket.Close();
            }
        }
    }

    // Stops listening 
    public static void Stop()
    {
        if (m_started)
        {
            m_searchSocket.Close();
            m_multicastSocket.Close();
        }

        m_started = false;
    }

    // Asks the devices on the network to answer 
    public static void SearchForControllers()
    {
        Start();

        try
        {
            byte[] packet = Encoding.UTF8.GetBytes(string.Format("SEARCH * SDDP/1.0\r\nHost: \"{0}\"\r\n\r\n", Dns.GetHostName()));
            m_searchSocket.SendTo(packet, new IPEndPoint(IPAddress.Parse(ADDRESS), MULTICAST_PORT));
        }
        catch (Exception)
        {
        }
    }

#endregion

#region Private

    private static Socket m_searchSocket;
    private static Socket m_multicastSocket;
    private static bool m_started = false;

    private class StateObject
    {
        public Socket Socket;
        public byte[] ReceiveBytes = new byte[65536];
    }

    // Listen for the next packet 
    private static void Listen(Socket socket)
    {
        try
        {
            StateObject stateObject = new StateObject();
            stateObject.Socket = socket;
            EndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
            socket.BeginReceiveFrom(stateObject.ReceiveBytes, 0, stateObject.ReceiveBytes.Length, SocketFlags.None, ref endPoint, new AsyncCallback(ListenCallback), stateObject);
        }
        catch (Exception)
        {
        }
    }

    // Reads a header's value, without the quotes around it 
    private static string Header(string message, string name)
    {
        Match m = Regex.Match(message, @"(^|\n)" + name + @":\s*(?<value>[^\r\n]*)", RegexOptions.IgnoreCase);
        return m.Groups["value"].Value.Trim().Trim('"');
    }

    // Called when a packet is received 
    private static void ListenCallback(IAsyncResult result)
    {
        StateObject stateObject = (StateObject)result.AsyncState;
        try
        {
            EndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
            int count = stateObject.Socket.EndReceiveFrom(result, ref endPoint);
            string message = Encoding.UTF8.GetString(stateObject.ReceiveBytes, 0, count);

            if (message.StartsWith("NOTIFY ALIVE SDDP/1.0") || message.StartsWith("SDDP/1.0 200 OK"))
            {
                // From holds the device's address and port; the sender's address stands in for it 
                string ipAddress = Header(message, "From").Split(':')[0];
                if (ipAddress.Length == 0)
                    ipAddress = ((IPEndPoint)endPoint).Address.ToString();

                if (NewSDDPDevice != null) NewSDDPDevice(ipAddress, Header(message, "Host"), Header(message, "Type"), Header(message, "Manufacturer"), Header(message, "Model"), Header(message, "Driver"), Header(message, "Config-URL"));
            }
        }
        catch (ObjectDisposedException)
        {
            // The socket was closed by Stop 
            return;
        }
        catch (Exception)
        {
        }
        Listen(stateObject.Socket);
    }

#endregion

}

}
