// Stand-in of the game server: frames of src/MMONetworkFrame/Connection.cs and the login handshake up to entering the map.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStandIn;

public partial class GameServer
{
    /// <summary>EntityIdData "t" of a role: assumes EntityType.Role = 0 (first of Role, Npc, MapArea, MapObj, FollowPet).</summary>
    public const int RoleEntityType = 0;
    readonly List<Session> sessions = new();

    void AcceptLoop(TcpListener listener)
    {
        while (running)
        {
            TcpClient c;
            try { c = listener.AcceptTcpClient(); } catch { break; }
            var s = new Session(this, c);
            lock (sessions) sessions.Add(s);
            Print("tcp connected " + c.Client.RemoteEndPoint);
            new Thread(s.ReadLoop) { IsBackground = true, Name = "tcp-session" }.Start();
        }
    }

    internal void Handle(Session s, string json)
    {
        JsonNode p = JsonNode.Parse(json);
        // Only these five protos get an answer. Any other packet gets none, including those sent
        // after entering the map: it reaches OnPacket, and Handle then does nothing with it. The
        // game server this stands in for goes past entering the map.
        switch ((string)p["proto"])
        {
            case "EnterGame":
                Account a = FindBySerial(p["serial"]?.ToString());
                if (a == null || a.GameKey != (string)p["game_key"])
                {
                    s.Send(new JsonObject { ["proto"] = "LoginRes", ["msg"] = "登录验证失败，请重新登录" });
                    return;
                }
                s.Account = a;
                // dt: DateTime ticks of the server clock, which the client takes as UTC+8.
                s.Send(new JsonObject { ["proto"] = "EnterGameOK", ["s"] = a.Serial, ["t"] = RoleEntityType, ["n"] = a.RoleName, ["dt"] = DateTime.UtcNow.AddHours(8).Ticks });
                if (a.HasRole) SendRolePackets(s, enterMap: false);
                else s.Send(new JsonObject { ["proto"] = "InitRole" });
                break;
            case "InitRole":
                if (s.Account == null) return;
                string name = ((string)p["name"] ?? "").Trim();
                if (name.Length == 0) { s.Send(new JsonObject { ["proto"] = "InitRoleRes", ["res"] = 1, ["error"] = "名字不能为空" }); return; }
                s.Account.RoleName = name;
                if (p["visual"] is JsonObject v) s.Account.Visual = v.DeepClone();
                s.Send(new JsonObject { ["proto"] = "InitRoleRes", ["res"] = 0 });
                break;
            case "InitRoleOK":
                if (s.Account == null || s.Account.RoleName == "") return;
                s.Account.HasRole = true;
                SendRolePackets(s, enterMap: false);
                break;
            case "MapLoaded":
                if (s.Account != null && s.Account.HasRole) SendRolePackets(s, enterMap: true);
                break;
            case "Ping":
                s.Send(new JsonObject { ["proto"] = "Ping", ["t"] = p["t"]?.DeepClone() });
                break;
        }
    }

    /// <summary>The packets of role.json in order: all but EnterMap at login (the last being MapSaveData),
    /// the EnterMap ones after MapLoaded, on the map (and at the center) of the last MapSaveData sent.
    /// "$serial", "$name" and "$visual" become the role's values.</summary>
    void SendRolePackets(Session s, bool enterMap)
    {
        foreach (var (proto, json) in rolePackets)
            if ((proto == "EnterMap") == enterMap) s.SendText(enterMap ? EnterAt(Fill(json, s.Account), s.MapSave) : Fill(json, s.Account));
    }

    static string EnterAt(string json, JsonNode save)
    {
        JsonNode p = JsonNode.Parse(json), map = save?["map"], center = save?["center"];
        if (map == null) return json;
        p["pos"]["m"] = map["mid"]?.DeepClone();
        p["pos"]["i"] = map["iid"]?.DeepClone();
        if (center != null)
            foreach (var at in new[] { p["pos"], p["move"] })
            {
                at["x"] = center["x"]?.DeepClone();
                at["y"] = center["y"]?.DeepClone();
            }
        return p.ToJsonString(JsonOpts);
    }

    static string Fill(string json, Account a) => json
        .Replace("\"$serial\"", a.Serial.ToString())
        .Replace("\"$name\"", JsonValue.Create(a.RoleName).ToJsonString(JsonOpts))
        .Replace("\"$visual\"", a.Visual.ToJsonString(JsonOpts));
}

/// <summary>One client connection. Frame: 4-byte little-endian length, then that many bytes of gzip-compressed UTF-8 JSON.</summary>
class Session
{
    readonly GameServer server;
    readonly TcpClient client;
    readonly NetworkStream stream;
    public Account Account;
    /// <summary>The last MapSaveData sent: the map the role enters after MapLoaded.</summary>
    public JsonNode MapSave;

    public Session(GameServer server, TcpClient client)
    {
        this.server = server;
        this.client = client;
        client.NoDelay = true;
        stream = client.GetStream();
    }

    public void ReadLoop()
    {
        try
        {
            var head = new byte[4];
            while (true)
            {
                stream.ReadExactly(head);
                int len = BinaryPrimitives.ReadInt32LittleEndian(head);
                if (len < 0 || len > 4 * 1024 * 1024) break;
                var body = new byte[len];
                stream.ReadExactly(body);
                using var gz = new GZipStream(new MemoryStream(body), CompressionMode.Decompress);
                using var ms = new MemoryStream();
                gz.CopyTo(ms);
                string json = Encoding.UTF8.GetString(ms.ToArray());
                server.OnPacket(json);
                try { server.Handle(this, json); }
                catch (Exception e) { server.Print("handle error " + e.Message); }
            }
        }
        catch (Exception) { }
        server.Print("tcp closed");
        Close();
    }

    public void Send(JsonNode packet) => SendText(packet.ToJsonString(GameServer.JsonOpts));

    public void SendText(string json)
    {
        if (GameServer.ProtoOf(json) == "MapSaveData") MapSave = JsonNode.Parse(json);
        var ms = new MemoryStream();
        using (var gz = new GZipStream(ms, CompressionLevel.Fastest, leaveOpen: true))
            gz.Write(Encoding.UTF8.GetBytes(json));
        var frame = new byte[4 + ms.Length];
        BinaryPrimitives.WriteInt32LittleEndian(frame, (int)ms.Length);
        ms.ToArray().CopyTo(frame, 4);
        try { lock (this) stream.Write(frame); }
        catch (Exception) { Close(); }
    }

    public void Close()
    {
        server.RemoveSession(this);
        try { client.Close(); } catch { }
    }
}
