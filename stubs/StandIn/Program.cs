// Stand-in, not the real device or service: starts the station and the cloud stand-ins on
// 127.0.0.1 until the process is ended.
using System;
using System.Threading;

namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 6)
            {
                Console.WriteLine("usage: StandIn.exe <station port> <cloud port> <name> <mac> <user> <password>");
                Environment.Exit(2);
            }
            var station = new Station(int.Parse(args[0]), args[2], args[3], args[4], args[5]);
            var cloud = new Cloud(int.Parse(args[1]), station);
            station.Start();
            cloud.Start();
            Console.WriteLine("Station: http://127.0.0.1:" + args[0] + "  Cloud: http://127.0.0.1:" + args[1] + "  (Ctrl+C ends)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
