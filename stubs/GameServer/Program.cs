// Stand-in of the account web server and the game server: the console start. A JSON line typed here goes to the client as it is.
using GameServerStandIn;

int httpPort = 8080, tcpPort = 9101;
string data = "data";
var server = new GameServer();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    string v = args[i + 1];
    switch (args[i])
    {
        case "--http-port": httpPort = int.Parse(v); break;
        case "--tcp-port": tcpPort = int.Parse(v); break;
        case "--data": data = v; break;
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 1;
    }
}
server.Start(httpPort, tcpPort, data);
Console.WriteLine($"http 127.0.0.1:{server.HttpPort} tcp 127.0.0.1:{server.TcpPort}");
Console.CancelKeyPress += (_, e) => { server.Stop(); };

string line;
while ((line = Console.ReadLine()) != null)
{
    if (string.IsNullOrWhiteSpace(line)) continue;
    try { Console.WriteLine($"sent to {server.Send(line)} client(s)"); }
    catch (Exception e) { Console.WriteLine("not sent, not JSON: " + e.Message); }
}
Thread.Sleep(Timeout.Infinite); // stdin closed: keep serving until killed
return 0;
