/*
 * Client that sends and receives JSON packets over TcpClient. After a successful Connect it routes
 * every incoming packet into its own locked queue and turns the first disconnect into a synthetic
 * packet whose proto is "Disconnect". ProcessReceivedPackets, called from the caller's thread,
 * dispatches each packet to the handler registered for its "proto" field and then to the common
 * handler, logging handler exceptions to ResMgr.sw instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using LitJson;
using ICSharpCode.SharpZipLib.GZip;

namespace MMONetworkFrame{
public class MMOClient:TcpClient{
    public delegate void ClientProtocolHandler(JsonData protocolData);

    bool bConnected = false;
    Dictionary<string, ClientProtocolHandler> protocolHanderTable = new Dictionary<string, ClientProtocolHandler>();
    Queue<JsonData> recvPackets = new Queue<JsonData>();

    public MMOClient(){}

    public override bool Connect(){
        bool bOk = base.Connect();
        if(bOk){
            this.OnDisconnect = OnConnectionShutdown;
            this.OnJsonIn = OnPacketIn;
            bConnected = true;
        }
        return bOk;
    }

    void OnConnectionShutdown(Connection conn){
        // net shutdown first time
        if(bConnected){
            bConnected = false;
            JsonData json = new JsonData();
            json["proto"] = "Disconnect";
            OnPacketIn(conn, json);
        }
    }

    void OnPacketIn(Connection conn, JsonData data){
        lock(recvPackets){
            recvPackets.Enqueue(data);
        }
    }

    public void RegisterProtocol(string proto, ClientProtocolHandler handler){
        if(handler != null){
            // Dictionary.Add throws on a duplicate proto, and null handlers are ignored.
            protocolHanderTable.Add(proto, handler);
        }
    }

    public void ProcessReceivedPackets(ClientProtocolHandler commonHander){
        while(recvPackets.Count > 0){
            JsonData jsonData = null;
            lock(recvPackets){
                jsonData = recvPackets.Dequeue();
            }
            // Every packet needs a string "proto" field, including the synthetic Disconnect one.
            string proto = (string)jsonData["proto"];
            if(protocolHanderTable.ContainsKey(proto)){
                ClientProtocolHandler hander = protocolHanderTable[proto];
                try{
                if(hander != null){
                    hander.Invoke(jsonData);
                }
                }catch(Exception e){
                    if(ResMgr.sw != null) ResMgr.sw.WriteLine("Handle {0} {1}\n{2}", proto,e.Message,e.StackTrace);
                    if(ResMgr.sw != null) ResMgr.sw.Flush();
                }
            }
            else{
                Console.WriteLine("UnregisterProto {0}", proto);
            }
            // The common handler runs for every packet, registered or not, after any specific
            // handler.
            if(commonHander != null){
                try{
                    commonHander.Invoke(jsonData);
                }catch(Exception e){
                    if(ResMgr.sw != null) ResMgr.sw.WriteLine("commonHandle {0} {1}\n{2}", proto,e.Message,e.StackTrace);
                    if(ResMgr.sw != null) ResMgr.sw.Flush();
                }                
           }

        }
    }


}

}
