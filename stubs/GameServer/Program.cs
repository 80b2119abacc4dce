// Starts the game-server stand-in; it runs until Enter is pressed (or, with input redirected, until killed).
//   dotnet run --project stubs/GameServer [-- --phone-port N] [--tv-port N] [--http-port N]
//                                         [--settings DIR] [--files DIR]
// A port of 0 takes a free port; the ports taken are printed on the first line.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Server server = new Server();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--phone-port": server.PhonePort = int.Parse(v); break;
                    case "--tv-port": server.ScreenPort = int.Parse(v); break;
                    case "--http-port": server.HttpPort = int.Parse(v); break;
                    case "--settings": server.SettingsFolder = v; break;
                    case "--files": server.FilesFolder = v; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            server.Start();
            if (Console.IsInputRedirected)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.ReadLine();
            server.Dispose();
            return 0;
        }
    }
}
