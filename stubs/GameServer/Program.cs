// Stand-in for the game's login and game (town) servers: the command line.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // dotnet run --project stubs/GameServer -- [--port 6666] [--town-port 6667] [--version 1.0.0] [--force-update]
        public static void Main(string[] args)
        {
            int loginPort = 6666;
            int townPort = 6667;
            string version = null;
            bool force = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    loginPort = int.Parse(args[++i]);
                else if (args[i] == "--town-port" && i + 1 < args.Length)
                    townPort = int.Parse(args[++i]);
                else if (args[i] == "--version" && i + 1 < args.Length)
                    version = args[++i];
                else if (args[i] == "--force-update")
                    force = true;
            }

            Server server = new Server(loginPort, townPort, null, Path.Combine(AppContext.BaseDirectory, "players.json"));
            server.Version = version ?? server.Version;
            server.ForceUpdate = force;
            server.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:" + server.LoginPort + " (login) and 127.0.0.1:" + server.TownPort + " (town)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
