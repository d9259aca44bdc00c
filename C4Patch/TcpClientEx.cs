using System.Net.Sockets;

namespace C4Patch
{
//------------------------------------------------------------------------
// This is basically a TcpClient created to add an override property
// called Connected to indicate if the client is currently connected
//------------------------------------------------------------------------
class TcpClientEx : TcpClient
{
    public TcpClientEx(string ipAddress, int port) : base(ipAddress, port){}

    public new bool Connected
    {
        get { return base.Client.Connected; }
    }
}

}
