// Stand-in of the account web server: the .php endpoints the login path calls, answering in the shapes the client's parsers read.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStandIn;

public partial class GameServer
{
    void HttpLoop()
    {
        while (running)
        {
            HttpListenerContext ctx;
            try { ctx = http.GetContext(); } catch { break; }
            ThreadPool.QueueUserWorkItem(_ => HandleHttp(ctx));
        }
    }

    void HandleHttp(HttpListenerContext ctx)
    {
        try
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = ctx.Request.Url.AbsolutePath;
            Print($"http {path} {body}");
            var f = ParseForm(ctx.Request.Url.Query.TrimStart('?'));
            foreach (var kv in ParseForm(body)) f[kv.Key] = kv.Value;

            string name = path.Substring(path.LastIndexOf('/') + 1);
            object reply = name switch
            {
                "login.php" => Login(f),
                "check_login.php" => CheckLogin(f),
                "server_list.php" => ServerList(),
                "enter_game.php" => EnterGame(f),
                "list_channel.php" => ChannelList(),
                "load_dlglogin_title.php" => Title,
                "load_news.php" => ReadOr(NewsFile, ""),
                "reset_password.php" => ResetPassword(f),
                "reset_phone.php" => ResetPhone(f),
                "forget_acc.php" => new { res = "ShowMsg", msg = "stand-in server: accounts live in memory only", sec = 3 },
                "forget_password.php" => "stand-in server: use the reset dialog",
                "want_sel_platform.php" => "",
                _ => null,
            };
            if (reply == null) { Answer(ctx, 404, "not found", "text/plain"); return; }
            if (reply is string text) Answer(ctx, 200, text, "text/plain; charset=utf-8");
            else Answer(ctx, 200, JsonSerializer.Serialize(reply, JsonOpts), "application/json; charset=utf-8");
        }
        catch (Exception e)
        {
            Print("http error " + e.Message);
            try { Answer(ctx, 500, e.Message, "text/plain"); } catch { }
        }
    }

    static void Answer(HttpListenerContext ctx, int status, string text, string type)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
        ctx.Response.Close();
    }

    static Dictionary<string, string> ParseForm(string s)
    {
        var d = new Dictionary<string, string>();
        foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            string k = WebUtility.UrlDecode(i < 0 ? pair : pair[..i]);
            d[k] = i < 0 ? "" : WebUtility.UrlDecode(pair[(i + 1)..]);
        }
        return d;
    }

    static string Md5(string s) => Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s)));

    static string Get(Dictionary<string, string> f, string key) => f.TryGetValue(key, out var v) ? v : "";

    /// <summary>/{pt}/login.php: reg=1 registers with pwd = md5(lower-case account + password);
    /// reg=0 checks pwd = md5("&lt;sign-salt&gt;" + that + dt), as GameStart.DoLogin hashes it.</summary>
    object Login(Dictionary<string, string> f)
    {
        string acc = Get(f, "acc").Trim();
        Account a = FindAccount(acc);
        if (Get(f, "reg") == "1")
        {
            if (acc.Length == 0) return new { res = "账号不能为空" };
            if (a != null) return new { res = "账号已存在" };
            a = AddAccount(acc, Get(f, "pwd"), Get(f, "pn"));
        }
        else if (a == null) return new { res = "账号不存在" };
        else if (Get(f, "pwd") != Md5("<sign-salt>" + a.Pwd + Get(f, "dt"))) return new { res = "密码错误" };
        a.LoginToken = NewKey();
        // data "A_B": the client posts A + "_" + md5(A + B) and uid to check_login.php.
        return new { res = "OK", data = a.Serial + "_" + a.LoginToken, uid = a.Serial.ToString() };
    }

    object CheckLogin(Dictionary<string, string> f)
    {
        Account a = FindBySerial(Get(f, "uid"));
        if (a == null) return new { res = "账号不存在" };
        a.UserToken = NewKey();
        if (a.GameKey == "") a.GameKey = NewKey();
        string pt = Get(f, "pt") == "" ? "pfo" : Get(f, "pt");
        return new
        {
            res = "OK", user_serial = a.Serial.ToString(), user_token = a.UserToken, last_server = "1",
            account = a.Acc, pt, ptData = "", game_key = a.GameKey, sel_server = 1,
        };
    }

    object ServerList() => new
    {
        res = "OK", game_ver = GameVer, res_ver = verRes, data_ver = verData, news = ReadOr(NewsFile, ""),
        update_url = $"http://127.0.0.1:{HttpPort}/dl/", pkg_url = $"http://127.0.0.1:{HttpPort}/pkg",
        server_list = new[] { new { name = "stand-in server", id = "1", state = "1" }, new { name = "stand-in server 2", id = "2", state = "1" } },
    };

    /// <summary>service is the TCP address; the client takes its channel from the port's last two digits.</summary>
    object EnterGame(Dictionary<string, string> f)
    {
        Account a = FindBySerial(Get(f, "user_serial"));
        if (a == null) return new { res = "账号不存在" };
        a.GameKey = NewKey();
        return new { res = "OK", game_key = a.GameKey, service = $"127.0.0.1:{TcpPort}" };
    }

    object ResetPassword(Dictionary<string, string> f)
    {
        Account a = FindAccount(Get(f, "acc"));
        if (a == null || (a.Phone != "" && a.Phone != Get(f, "pn")))
            return new { res = "ShowMsg", msg = "账号或手机号不正确", sec = 5 };
        a.Pwd = Get(f, "pwd");
        return new { res = "ShowMsg", msg = "密码已重置", sec = 5 };
    }

    object ResetPhone(Dictionary<string, string> f)
    {
        Account a = FindAccount(Get(f, "acc"));
        if (a == null || (a.Phone != "" && a.Phone != Get(f, "pn")))
            return new { res = "ShowMsg", msg = "账号或手机号不正确", sec = 5 };
        a.Phone = Get(f, "newpn");
        return new { res = "ShowMsg", msg = "手机号已修改", sec = 5 };
    }
}
