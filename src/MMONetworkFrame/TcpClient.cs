/*
 * Holds the server host and port, set directly or from a "host:port" string, and connects either
 * blocking through Connect or asynchronously through StartConnect and ConnectComplete. Both paths
 * call AttachSocket on success, which starts the inherited receive loop. Alive reports whether the
 * socket is connected, and StopSocket closes it without going through Connection.Shutdown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using LitJson;
using ICSharpCode.SharpZipLib.GZip;

namespace MMONetworkFrame{
/// <summary>
/// Resolves host and port, then opens a TCP socket and hands it to Connection to start
/// receiving.
/// </summary>
public class TcpClient:Connection{
    private string serverIpAddress;
    private int svrPort;

    public TcpClient(){
    }

    public void SetServerInfo(string serverIp, int serverPort){
        this.serverIpAddress = serverIp;
        this.svrPort = serverPort;
    }

    public bool SetServerConnectString(string connStr){
        try{
            // A missing or non-numeric port throws into the catch and returns false, with the host
            // already stored.
            string[] ipInfo = connStr.Split(':');
            this.serverIpAddress = ipInfo[0];
            this.svrPort = Convert.ToInt32(ipInfo[1]);
            return true;
        }catch(Exception e){
            Console.WriteLine(e.Message);
            return false;
        }
    }

    public bool Alive(){
        return socket != null && socket.Connected;
    }

    public virtual bool Connect(){
        try{
            // Takes the first resolved address; the socket is created with that address's family.
            IPAddress ip = Dns.GetHostAddresses(serverIpAddress)[0];
            IPEndPoint endpoint = new IPEndPoint(ip, svrPort);
            Console.WriteLine("server: {0}", endpoint.ToString());
            this.socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            // Blocks until connected or failed, and a failure returns false rather than throwing.
            this.socket.Connect(endpoint);
            AttachSocket(socket);
        }catch(Exception e){
            Console.WriteLine("Connect {0},{1}", serverIpAddress, e.Message);
            return false;
        }
        return true;
    }

    public bool StartConnect(){
        try{
            IPAddress ip = Dns.GetHostAddresses(serverIpAddress)[0];
            IPEndPoint endpoint = new IPEndPoint(ip, svrPort);
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Returning true only means the attempt was started; success or failure is known in
            // ConnectComplete, which nulls socket on failure.
            this.socket.BeginConnect(endpoint, new AsyncCallback(ConnectComplete), this);
        }catch(Exception e){
            Console.WriteLine(e.Message);
            this.socket = null;
            return false;
        }
        return true;
    }

    void ConnectComplete(IAsyncResult ar){
        try{
            // A StopSocket before completion leaves socket null, so the result is ignored.
            if(this.socket == null){
                return;
            }
            this.socket.EndConnect(ar);
            AttachSocket(this.socket);
        }catch(Exception e){
            Console.WriteLine(e.Message);
            this.socket = null;
        }
    }

    public void StopSocket(){
        // Closes directly rather than through Shutdown, so OnDisconnect is not invoked.
        if(socket != null){
            socket.Close();
            socket = null;
        }
    }


}

}
