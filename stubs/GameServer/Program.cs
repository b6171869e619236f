// Game server stand-in: runs the server on its own, on the port from GAME_SERVER_PORT (0 or unset takes a free one).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port;
            int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port);
            using (Server server = Server.Start(port))
            {
                System.Console.WriteLine(server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
