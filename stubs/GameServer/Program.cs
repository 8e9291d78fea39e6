// Stand-in for the game's server: console host. Arguments: port (default 5080), then optional comma-separated weekly mission ids.
using System;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            if (args.Length > 1)
                server.WeeklyMissionIds = args[1].Split(',').Select(int.Parse).ToArray();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine("Game server listening on " + server.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
