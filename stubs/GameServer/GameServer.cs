// Stand-in of the account web server and of the game server: shared state and the API the console and the tests use.
using System.Net;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn;

/// <summary>An account, in memory only. Serial doubles as the role's serial.</summary>
public class Account
{
    public string Acc, Pwd, Phone;
    public int Serial;
    public string LoginToken = "", UserToken = "", GameKey = "";
    public bool HasRole;
    public string RoleName = "";
    /// <summary>The role's RoleVisualData object (the client's field names).</summary>
    public JsonNode Visual = JsonNode.Parse(
        "{\"body\":0,\"wing\":0,\"hair\":0,\"hair_color\":0,\"hat\":0,\"cloth\":0,\"sex\":0,\"ride\":0,\"tag\":0,\"title\":0,\"bubble\":0}");
}

public partial class GameServer
{
    public int HttpPort { get; private set; }
    public int TcpPort { get; private set; }
    public string DataFolder { get; private set; }
    /// <summary>server_list.php game_ver; the client asks for a new package when it compares greater than Application.version.</summary>
    public string GameVer = "0.1.3";
    /// <summary>File of the text of load_news.php and server_list.php "news", read at each request;
    /// missing or empty shows no news.</summary>
    public string NewsFile = Path.Combine(AppContext.BaseDirectory, "news.txt");
    /// <summary>Text of load_dlglogin_title.php (the login dialog's notice label).</summary>
    public string Title = "local stand-in server";
    /// <summary>JSON array of the packets sent for a role (see role.json).</summary>
    public string RoleFile = Path.Combine(AppContext.BaseDirectory, "role.json");
    /// <summary>Where every received packet and HTTP request is printed, one line each.</summary>
    public TextWriter Log = Console.Out;

    internal static readonly JsonSerializerOptions JsonOpts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly Dictionary<string, Account> accounts = new(StringComparer.OrdinalIgnoreCase);
    readonly List<string> received = new();
    int nextSerial = 10001;
    string verData, verRes;
    List<(string proto, string json)> rolePackets;
    HttpListener http;
    /// <summary>One TCP listener a channel: the given port is channel 1's, the others follow it.</summary>
    public int Channels = 2;
    readonly List<TcpListener> tcp = new();
    volatile bool running;

    public void Start(int httpPort, int tcpPort, string dataFolder)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        // Read verbatim, as ResMgr reads them; the defaults are ResMgr's own when the files are missing.
        verData = ReadOr(Path.Combine(DataFolder, "ver_data.txt"), "20181024");
        verRes = ReadOr(Path.Combine(DataFolder, "ver_res.txt"), "20161102");
        rolePackets = JsonNode.Parse(File.ReadAllText(RoleFile)).AsArray()
            .Select(n => ((string)n["proto"], n.ToJsonString(JsonOpts))).ToList();
        running = true;

        for (int i = 0; i < Channels; i++)
        {
            // The client takes a channel from its port's last two digits, so no two may share them.
            var l = new TcpListener(IPAddress.Loopback, tcpPort == 0 ? 0 : tcpPort + i);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            if (tcp.Any(o => ((IPEndPoint)o.LocalEndpoint).Port % 100 == port % 100)) { l.Stop(); i--; continue; }
            tcp.Add(l);
            new Thread(() => AcceptLoop(l)) { IsBackground = true, Name = "tcp-accept" }.Start();
        }
        TcpPort = ((IPEndPoint)tcp[0].LocalEndpoint).Port;

        if (httpPort == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        HttpPort = httpPort;
        http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{HttpPort}/");
        http.Start();
        new Thread(HttpLoop) { IsBackground = true, Name = "http" }.Start();
    }

    public void Stop()
    {
        running = false;
        try { http?.Close(); } catch { }
        foreach (var l in tcp) try { l.Stop(); } catch { }
        lock (sessions) { foreach (var s in sessions.ToList()) s.Close(); }
    }

    static string ReadOr(string path, string dflt) => File.Exists(path) ? File.ReadAllText(path) : dflt;

    /// <summary>The channels as list_channel.php gives them: the number the client reads off the port, and the address.</summary>
    public object[] ChannelList() => tcp.Select(l => ((IPEndPoint)l.LocalEndpoint).Port)
        .Select(port => (object)new { channel = port % 100, service = $"127.0.0.1:{port}" }).ToArray();

    /// <summary>Adds an account, as reg=1 does.</summary>
    public Account AddAccount(string acc, string pwdMd5, string phone)
    {
        lock (accounts)
        {
            var a = new Account { Acc = acc, Pwd = pwdMd5, Phone = phone, Serial = nextSerial++, };
            accounts[acc] = a;
            return a;
        }
    }

    public Account FindAccount(string acc) { lock (accounts) return acc != null && accounts.TryGetValue(acc, out var a) ? a : null; }

    public Account FindBySerial(string serial)
    {
        lock (accounts) return accounts.Values.FirstOrDefault(a => a.Serial.ToString() == serial);
    }

    /// <summary>Every packet received so far (JSON text), in order.</summary>
    public IReadOnlyList<string> Received { get { lock (received) return received.ToList(); } }

    /// <summary>Waits for the first packet with this proto at index >= from of Received; null on timeout.</summary>
    public string WaitFor(string proto, int timeoutMs = 5000, int from = 0)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        lock (received)
        {
            while (true)
            {
                for (int i = from; i < received.Count; i++)
                    if (ProtoOf(received[i]) == proto) return received[i];
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return null;
                Monitor.Wait(received, left);
            }
        }
    }

    /// <summary>Sends one JSON text as it is to every connected client; returns how many got it.</summary>
    public int Send(string json)
    {
        JsonNode.Parse(json); // refuse what the client could not parse: it would drop the connection
        List<Session> all;
        lock (sessions) all = sessions.ToList();
        foreach (var s in all) s.SendText(json.Trim());
        return all.Count;
    }

    internal void OnPacket(string json)
    {
        Print("recv " + json);
        lock (received) { received.Add(json); Monitor.PulseAll(received); }
    }

    internal void RemoveSession(Session s) { lock (sessions) sessions.Remove(s); }

    internal void Print(string line) { lock (Log) { Log.WriteLine(line); Log.Flush(); } }

    internal static string ProtoOf(string json)
    {
        try { return (string)JsonNode.Parse(json)?["proto"]; } catch { return null; }
    }

    internal static string NewKey() => Guid.NewGuid().ToString("N").Substring(0, 16);
}
