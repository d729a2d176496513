// Stand-in for the game's servers, on this machine only (127.0.0.1):
// - the center (URRestClient.CenterAPI, http://127.0.0.1:<port>/URCenterServer/): "auth" signs a passport in and
//   answers the session token and the addresses of the other servers; "sdk" is billing, which answers unpaid;
// - the game's REST API (URRestClient, http://127.0.0.1:<port>/RalbeTia/api/...): the requests of the way from
//   sign-in to the main menu (Api.cs); each needs the session token in the "token" header (URRestRequest), else
//   401;
// - the TCP social server (URTCPClient): friends, mails, the pushes (Social.cs).
// One player record per passport, kept in memory and made at the first sign-in from the config tables (Players.cs).
// Answers are JSON with the member names of the client's models (RestSharp matches them by name).
// Start it in-process with Server.Start, or as a program (Program.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;
using RalbeTia.Models;

namespace GameServer
{
    public partial class Server
    {
        public string CenterUrl { get; private set; }
        public string ApiUrl { get; private set; }
        public int TcpPort { get; private set; }

        private delegate object Handler(Call call);

        // one HTTP request: its parameters (query and form) and, on the API, the signed-in player
        private class Call
        {
            public NameValueCollection Args;
            // a JSON body (AddJsonBody), else null
            public string Body;
            public Player Player;
            public string Token;
        }

        // the center's answer to "auth", as SparkSDK.CenterLoginResult reads it
        private class CenterLoginResult
        {
            public bool Success { get; set; }
            public string Passport { get; set; }
            public string Message { get; set; }
            public string Lobby { get; set; }
            public string API { get; set; }
            public string TCP { get; set; }
            public string Token { get; set; }
        }

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IgnoreReadOnlyProperties = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        // every player state below is used under this lock
        private readonly object sync = new object();
        private readonly Tables tables;
        private readonly Dictionary<string, Handler> center = new Dictionary<string, Handler>();
        private readonly Dictionary<string, Handler> api = new Dictionary<string, Handler>();
        private HttpListener http;

        private Server(string dataFolder)
        {
            tables = new Tables(dataFolder);
            center["auth"] = Auth;
            center["sdk"] = OrderData;
            AddApiHandlers();
        }

        // httpPort, tcpPort: 0 = a free port; dataFolder: the config tables (null = the Config folder beside the
        // program, else the repository's src/Config); lobbyPort: the lobby's (Lobby.cs), 0 = a free port
        public static Server Start(int httpPort = 0, int tcpPort = 0, string dataFolder = null, int lobbyPort = 0)
        {
            Server server = new Server(dataFolder ?? Tables.DefaultFolder());
            server.StartHttp(httpPort != 0 ? httpPort : FreePort());
            server.StartSocial(tcpPort);
            server.StartLobby(lobbyPort);
            return server;
        }

        public void Stop()
        {
            http.Close();
            StopSocial();
            lobbyListener.Stop();
        }

        // a loopback port nothing listens on yet
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void StartHttp(int port)
        {
            string root = "http://127.0.0.1:" + port + "/";
            CenterUrl = root + "URCenterServer/";
            ApiUrl = root + "RalbeTia/";
            http = new HttpListener();
            http.Prefixes.Add(root);
            http.Start();
            new Thread(HttpLoop) { IsBackground = true, Name = "GameServer HTTP" }.Start();
        }

        private void HttpLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[server] " + context.Request.Url.AbsolutePath + ": " + e);
                    Reply(context, 500, null);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');
            Call call = new Call { Args = HttpUtility.ParseQueryString(request.Url.Query) };
            if (request.HasEntityBody && (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    call.Args.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }
            else if (request.HasEntityBody && (request.ContentType ?? "").StartsWith("application/json"))
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    call.Body = reader.ReadToEnd();
                }
            }

            Handler handler = null;
            if (path.StartsWith("URCenterServer/"))
            {
                center.TryGetValue(path.Substring("URCenterServer/".Length), out handler);
            }
            else if (path.StartsWith("RalbeTia/"))
            {
                api.TryGetValue(path.Substring("RalbeTia/".Length), out handler);
            }

            object result = null;
            int status = 404;
            if (handler != null)
            {
                lock (sync)
                {
                    call.Token = request.Headers["token"];
                    call.Player = PlayerOfToken(call.Token);
                    if (path.StartsWith("RalbeTia/") && call.Player == null && !raceServerApi.Contains(path))
                    {
                        status = 401;
                    }
                    else
                    {
                        result = handler(call);
                        status = result != null ? 200 : 404;
                    }
                }
            }
            Console.WriteLine("[server] " + request.HttpMethod + " " + path + request.Url.Query + " -> " + status);
            Reply(context, status, result);
        }

        private static void Reply(HttpListenerContext context, int status, object result)
        {
            byte[] body = Encoding.UTF8.GetBytes(result != null ? ToJson(result) : "");
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static string ToJson(object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), Json);
        }

        // center "auth" (SparkSDK.checkLoginWithServer: channelId, passport, token, ver): a passport that is empty or
        // not one word is refused with a message (the SDK shows it); any other signs in, its record made the first
        // time.
        private object Auth(Call call)
        {
            string passport = (call.Args["passport"] ?? "").Trim();
            if (passport.Length == 0)
            {
                return new CenterLoginResult { Success = false, Passport = passport, Message = "账号不能为空" };
            }
            if (passport.Length > 64 || passport.IndexOfAny(new[] { ' ', '\t', '\r', '\n' }) >= 0)
            {
                return new CenterLoginResult { Success = false, Passport = passport, Message = "账号格式不正确" };
            }

            Player player = SignIn(passport);
            string token = Guid.NewGuid().ToString();
            tokens[token] = player;
            return new CenterLoginResult
            {
                Success = true,
                Passport = passport,
                Message = string.Empty,
                API = ApiUrl,
                TCP = "127.0.0.1",
                Lobby = "127.0.0.1",
                Token = token,
            };
        }

        // center "sdk" (SparkSDK.getOrderData: channelId, token, goodType): billing, which never takes a payment: the
        // order is empty and the TCP server tells the player it is unpaid.
        private object OrderData(Call call)
        {
            Player player = PlayerOfToken(call.Args["token"]);
            if (player != null)
            {
                Push(player, CMD_ChargeResult, new ChargeResult { success = false, message = "未支付" });
            }
            return new OrderData();
        }
    }
}
