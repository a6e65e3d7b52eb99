// Stand-in for the payment platform that GlobalParams' HttpUtil talks to; the real platform cannot be had here.
// Usage: PlatformStub.exe PORT   (listens on http://127.0.0.1:PORT/ until stopped)
using System;
using System.Threading;

namespace PlatformStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18650;
            using (var server = new PlatformServer(AppDomain.CurrentDomain.BaseDirectory))
            {
                server.Start(port);
                Console.WriteLine("platform stand-in listening on http://127.0.0.1:" + port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
