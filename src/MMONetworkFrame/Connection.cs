/*
 * Carries JSON messages over a TCP socket as frames, each a 4-byte length followed by a
 * gzip-compressed UTF-8 JSON body. AttachSocket starts an asynchronous receive loop that gathers
 * bytes in recvBuff, cuts out whole frames and delivers each packet either straight to OnJsonIn on
 * the socket callback thread or, if that is unset, to a locked queue drained by
 * ProcessJsonPackets. Sending queues ready-made frames and keeps one BeginSend in flight at a
 * time. Any error closes the socket through Shutdown, which nulls socket and invokes OnDisconnect.
 * GenSign and CheckSign build and verify a hex stamp carrying a time, a counter and a check value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using LitJson;
using ICSharpCode.SharpZipLib.GZip;

namespace MMONetworkFrame{

public delegate void Log(string msg);
public delegate void LogError(string msg);
public delegate void JsonPacketProcessor(Connection conn, JsonData json);
public delegate void ConnectionChangeCallback(Connection conn);

public class Connection{
    public static Log log=null;
    public static LogError logError=null;
    public static bool enableNetworkDebug = false;
    /// <summary>
    /// Caps both the compressed body length and the uncompressed size, and a packet over the cap
    /// closes the connection.
    /// </summary>
    const int MaxPacketLength = 4*1024*1024;
    /// <summary>
    /// When set, packets bypass recvPackets and are handled on the receive callback thread.
    /// </summary>
    public JsonPacketProcessor OnJsonIn;
    public object customObj;
    Queue<JsonData> recvPackets = new Queue<JsonData>();
    /// <summary>
    /// Frames waiting to go out; sendingData and sentBytes track the one send in progress.
    /// </summary>
    Queue<byte[]> sendingQueue = new Queue<byte[]>();
    Queue<JsonData> recvQueue = new Queue<JsonData>();
    /// <summary>
    /// Bytes 0..recvBytes-1 are unparsed data, possibly a partial frame.
    /// </summary>
    byte[] recvBuff = new byte[256*1024];
    byte[] sendingData = null;
    int sentBytes = 0;
    long totalSent = 0;
    long totalRecv = 0;

    public DateTime dtLastReceivePacket;
    public Socket socket;
    int recvBytes = 0;
    string remoteAddress;
    public JsonPacketProcessor OnJsonHandler;
    public ConnectionChangeCallback OnDisconnect;

    public Connection(){}
    public void AttachSocket(Socket sock){
        // Resets the idle clock and caches the remote address before the first receive is started.
        dtLastReceivePacket = DateTime.Now;
        this.socket = sock;
        RemoteAddress();
        ReceivePacket();
    }

    public void OnReceivedPacket(JsonData json){
        dtLastReceivePacket = DateTime.Now;
        if(OnJsonIn != null){
            OnJsonIn.Invoke(this, json);
        }else{
            lock(recvPackets){
                recvPackets.Enqueue(json);
            }
        }
    }

    void ReceivePacket(){
        try{
            if(socket == null) return;
            // Reads into the free tail after any partial frame kept from earlier reads.
            socket.BeginReceive(recvBuff, recvBytes, recvBuff.Length - recvBytes, SocketFlags.None, new AsyncCallback(ReceiveComplete), this);
        }catch(Exception e){
            if(enableNetworkDebug) Console.WriteLine("{0}\n{1}", e.Message, e.StackTrace);
            if(logError != null) logError("ReceivePacket Exception " + e.Message);
            Shutdown();
        }
    }

    void ReceiveComplete(IAsyncResult ar){
        try{
            if(socket == null) return;
            int count = socket.EndReceive(ar);
            // A zero-byte read means the peer closed the connection.
            if(count == 0){
                if(enableNetworkDebug){
                    Console.WriteLine("receive 0, shutdown.");
                }
                Shutdown();
            }else if(count > 0){
                recvBytes += count;
                totalRecv += count;
                // Parses at most 100 complete frames per callback, and the remaining bytes stay in
                // recvBuff.
                for(int i=0; i<100; i++){
                    if(recvBytes < 4){
                        break;
                    }
                    // The length uses BitConverter's machine byte order and counts only the
                    // compressed body.
                    int packetLen = System.BitConverter.ToInt32(recvBuff, 0);
                    if(packetLen < 0 || packetLen > MaxPacketLength){
                        Shutdown();
                        break;
                    }
                    // Grows the buffer to exactly fit the frame while keeping the bytes received
                    // so far; e.g. a 300 KB body with the 256 KB buffer becomes a buffer of 300 KB
                    // + 4.
                    if(packetLen + 4 > recvBuff.Length){
                        byte[] tmpBuff = new byte[packetLen+4];
                        Array.Copy(recvBuff, 0, tmpBuff, 0, recvBytes);
                        recvBuff = tmpBuff;
                    }
                    if(recvBytes >= packetLen + 4){
                        try{
                            byte[] bData = new byte[packetLen];
                            Array.Copy(recvBuff, 4, bData, 0, packetLen);
                            byte[] uncompressedBuff = GZipUncompress(bData, MaxPacketLength);
                            string jsonStr = System.Text.Encoding.UTF8.GetString(uncompressedBuff);
                            JsonData json = JsonMapper.ToObject(jsonStr);
                            OnReceivedPacket(json);
                        }catch(Exception e2){
                            if(logError != null) logError(string.Format("conn {0} recv exception:{1}", RemoteAddress(), e2.Message));
                            Shutdown();
                            // Setting i = 100 ends the loop once the compaction below has run.
                            i=100;
                        }
                        if(recvBytes > packetLen + 4){
                            // Moves the bytes after this frame to offset 0; e.g. recvBytes 30 with
                            // a 10-byte body leaves 16 bytes moved to the front.
                            Array.Copy(recvBuff, packetLen+4, recvBuff, 0, recvBytes - packetLen - 4);
                        }
                        recvBytes -= packetLen+4;
                        if(recvBytes < 4){
                            break;
                        }
                    }else{
                        break;
                    }
                }
            }
            // Re-arms the receive; after a Shutdown, socket is null and this returns without
            // reading.
            ReceivePacket();
        }catch(Exception e){
            if(enableNetworkDebug) Console.WriteLine(e.Message);
            if(logError != null) logError(string.Format("ReceiveComplete {0}", e.Message));
            Shutdown();
        }
    }

    public string RemoteAddress(){
        if(remoteAddress == null && socket != null){
            // Cached on the first call, and stays null if there is no socket yet.
            remoteAddress = ((IPEndPoint)socket.RemoteEndPoint).ToString();
        }
        return remoteAddress;
    }

    public string RemoteIp(){
        // Takes the text before the first ':' of the cached address, so RemoteAddress must have
        // cached a value first.
        return remoteAddress.Substring(0, remoteAddress.IndexOf(':'));
    }

    /// <summary>
    /// Expects an already framed buffer such as ConvertJsonToByteArray produces, and drops it
    /// silently when not connected.
    /// </summary>
    public void SendData(byte[] data){
        if(socket != null && socket.Connected){
            lock(sendingQueue){
                sendingQueue.Enqueue(data);
            }
            DoSend();
        }
    }

    void DoSend(){
        lock(sendingQueue){
            // Starts a send only when none is in flight; SendCallback calls DoSend again after
            // each frame finishes.
            if(sendingData == null && sendingQueue.Count > 0){
                sendingData = sendingQueue.Dequeue();
                sentBytes = 0;
                socket.BeginSend(sendingData, sentBytes, sendingData.Length - sentBytes, SocketFlags.None, new AsyncCallback(SendCallback), this);
            }
        }
    }

    void SendCallback(IAsyncResult ar){
        try{
            if(socket == null) return;
            int count = socket.EndSend(ar);
            if(count >= 0){
                sentBytes += count;
            }
            // A partial send continues from sentBytes until the whole frame is out, and only then
            // is the next frame dequeued.
            if(sentBytes == sendingData.Length){
                totalSent += sentBytes;
                sentBytes = 0;
                sendingData = null;
            }else{
                socket.BeginSend(sendingData, sentBytes, sendingData.Length - sentBytes, SocketFlags.None, new AsyncCallback(SendCallback), this);
            }
            DoSend();
        }catch(Exception e){
            if(enableNetworkDebug) Console.WriteLine(e.Message);
            if(logError != null) logError(string.Format("SendCallback Exception {0}", e.Message));
            Shutdown();
        }
    }

    public void Shutdown(){
        // A second call finds socket null and does nothing, so OnDisconnect is invoked once per
        // attached socket.
        if(socket != null){
            try{
                socket.Shutdown(SocketShutdown.Both);
            }catch(Exception e){
                if(enableNetworkDebug) Console.WriteLine("{0}\n{1}", e.Message, e.StackTrace);
            }
            socket.Close();
            socket = null;
            if(OnDisconnect != null){
                OnDisconnect(this);
            }
        }
    }

    public int IdleSeconds(){
        // Seconds since the last complete packet or since AttachSocket, rounded by
        // Convert.ToInt32.
        return Convert.ToInt32((DateTime.Now - dtLastReceivePacket).TotalSeconds);
    }

    static int Idx = 0;
    /// <summary>
    /// The stamp is laid out in hex as: one digit giving r's length, n (the UTC time as DateTime
    /// binary), the counter, r = n % 98765 * (counter + 73), and one digit giving the counter's
    /// length.
    /// </summary>
    public static string GenSign(){
        long n = DateTime.UtcNow.ToBinary();
        Connection.Idx++;
        string pn = n.ToString("X");
        string pi = Connection.Idx.ToString("X");
        string r = (n % 98765 *(Connection.Idx+73)).ToString("X");
        string pr = r.Length.ToString("X");
        string pp = pi.Length.ToString("X");
        return pr+pn+pi+r+pp;
    }

    /// <summary>
    /// Returns 0 when PkgSign is absent, -2 when the check value does not match, -3 when parsing
    /// throws, and otherwise the counter, after writing PkgIdx and PkgDt into json.
    /// </summary>
    public static int CheckSign(JsonData json){
        try{
            if(!json.Keys.Contains("PkgSign")){
                return 0;
            }
            string sign = (string)json["PkgSign"];
            string prLen = sign.Substring(0, 1);
            int rLen = Convert.ToInt32("0x"+prLen);
            int pLen = Convert.ToInt32("0x"+sign.Substring(sign.Length -1));
            // The length of n is the total minus the two length digits, the counter and r.
            string pn = sign.Substring(1, sign.Length - 2 - rLen - pLen);
            int index = Convert.ToInt32("0x"+sign.Substring(1+pn.Length, pLen));
            string pr = sign.Substring(1+pn.Length+pLen, rLen);
            long n = Convert.ToInt64("0x"+pn);
            long r = Convert.ToInt64("0x"+pr);
            if(r != n % 98765 * (index + 73)){
                return -2;
            }
            json["PkgIdx"] = index;
            json["PkgDt"] = DateTime.FromBinary(n).ToString("yyyy-MM-dd HH:mm:ss");
            return index;
        }catch(Exception e){
            Console.WriteLine("CheckSignException.{0}\n{1}", e.Message, e.StackTrace);
        }
        return -3;
    }

    public static byte[] ConvertJsonToByteArray(JsonData json){
        byte[] buff = System.Text.Encoding.UTF8.GetBytes(json.ToJson());
        buff = GZipCompress(buff);
        byte[] dataLength = BitConverter.GetBytes(buff.Length);
        // The frame is the 4-byte length of the compressed body followed by the body.
        byte[] rawdata = dataLength.Concat(buff).ToArray();
        return rawdata;
    }

    public static byte[] GZipCompress(byte[] rawData){
        MemoryStream ms = new MemoryStream();
        GZipOutputStream compressedzipStream = new GZipOutputStream(ms);
        compressedzipStream.Write(rawData, 0, rawData.Length);
        compressedzipStream.Close();
        return ms.ToArray();
    }

    /// <summary>
    /// This public overload is limited only by int.MaxValue.
    /// </summary>
    public static byte[] GZipUncompress(byte[] byteArray){
        return GZipUncompress(byteArray, int.MaxValue);
    }

    static byte[] GZipUncompress(byte[] byteArray, int maxLength){
        GZipInputStream gZipIn = new GZipInputStream(new MemoryStream(byteArray));
        // Initial capacity is 16 times the compressed size, at least 64 KB and at most maxLength;
        // e.g. a 10 KB body starts at 160 KB.
        int bufferSize = (int)Math.Min((long)maxLength, Math.Max(16L * byteArray.Length, 64L * 1024));
        byte[] buff = new byte[64*1024];
        MemoryStream ms = new MemoryStream(bufferSize);
        int nBytes;
        while((nBytes = gZipIn.Read(buff, 0, buff.Length)) != 0){
            // The check runs before writing, so the output never grows past maxLength.
            if(nBytes > maxLength - ms.Length){
                throw new InvalidDataException("uncompressed packet exceeds " + maxLength + " bytes");
            }
            ms.Write(buff, 0, nBytes);
        }
        byte[] uncompressedBuff = ms.ToArray();
        return uncompressedBuff;
    }

    public void SendJson(JsonData json){
        SendData(ConvertJsonToByteArray(json));
    }

    public void ProcessJsonPackets(){
        // Runs on the caller's thread and is fed only while OnJsonIn is unset; packets are
        // dequeued and discarded when OnJsonHandler is null.
        while(recvPackets.Count > 0){
            JsonData json = null;
            lock(recvPackets){
                json = recvPackets.Dequeue();
            }
            if(OnJsonHandler != null){
                OnJsonHandler(this, json);
            }
        }
    }
}

}
