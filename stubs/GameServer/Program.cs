// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// dotnet run --project stubs/GameServer [port [tables folder [bundles folder]]]: listens on
// http://127.0.0.1:<port>/ (8080 by default) until killed. A line "clock <hours>" on its standard input,
// when that is a pipe, moves the server's clock forward by that many hours (e.g. "clock 24": the next day).
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [port [tables folder [bundles folder]]]");
                return 2;
            }
            Server server = args.Length > 1 ? new Server(args[1]) : new Server();
            if (args.Length > 2)
            {
                server.BundlesFolder = args[2];
            }
            server.Log = Console.Out;
            server.Start(port);
            Console.WriteLine("GameServer listening on " + server.Url);
            // Only a piped input is read: a server started in the background of a terminal must not read it.
            string line;
            while (Console.IsInputRedirected && (line = Console.In.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(' ');
                double hours;
                if (parts.Length == 2 && parts[0] == "clock" && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out hours))
                {
                    Wire.ClockShift += TimeSpan.FromHours(hours);
                    Console.WriteLine("GameServer clock now " + Wire.Iso(Wire.UtcNow()));
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
