// Stand-in for the card/QR payment gateway: serves its API on 127.0.0.1 until stopped.
// Usage: PosGateway [port [appId appKey]]; the defaults match the sample row of db/POS_INTERFACE.sql.
using System;
using System.Threading;

namespace PosGateway
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            string appId = args.Length > 2 ? args[1] : GatewayServer.DefaultAppId;
            string appKey = args.Length > 2 ? args[2] : GatewayServer.DefaultAppKey;
            GatewayServer server = new GatewayServer(port, appId, appKey);
            server.Start();
            Console.WriteLine("PosGateway listening on http://127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
