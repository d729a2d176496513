// Stand-in for the game's servers, as a program: dotnet run --project stubs/Server -- +HTTPPORT:8080 +TCPPORT:8081
// +LOBBYPORT:45000 [+DATA:<folder>] (the settings in the game's own +NAME:value style; those ports are the defaults,
// +DATA defaults to the Config tables beside the program). Prints the center URL and runs until it is killed or its
// input ends.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = int.Parse(Setting(args, "HTTPPORT") ?? "8080");
            int tcpPort = int.Parse(Setting(args, "TCPPORT") ?? "8081");
            int lobbyPort = int.Parse(Setting(args, "LOBBYPORT") ?? "45000");
            Server server = Server.Start(httpPort, tcpPort, Setting(args, "DATA"), lobbyPort);
            Console.WriteLine("center: " + server.CenterUrl);
            Console.WriteLine("api: " + server.ApiUrl + "  tcp: 127.0.0.1:" + server.TcpPort + "  lobby: 127.0.0.1:" + server.LobbyPort);
            while (Console.In.ReadLine() != null)
            {
            }
            server.Stop();
            return 0;
        }

        private static string Setting(string[] args, string name)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith("+" + name + ":", StringComparison.OrdinalIgnoreCase))
                {
                    return arg.Substring(name.Length + 2);
                }
            }
            return null;
        }
    }
}
