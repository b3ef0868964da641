// Stand-in for the game's login and game (town) servers: the command line.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // dotnet run --project stubs/GameServer -- [--port 6666] [--town-port 6667]
        public static void Main(string[] args)
        {
            int loginPort = 6666;
            int townPort = 6667;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    loginPort = int.Parse(args[++i]);
                else if (args[i] == "--town-port")
                    townPort = int.Parse(args[++i]);
            }

            Server server = new Server(loginPort, townPort);
            server.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:" + server.LoginPort + " (login) and 127.0.0.1:" + server.TownPort + " (town)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
