// Stand-in for the game's server: listens on 127.0.0.1 (--port, 7000 by default), keeps users, gauntlets
// and stones in memory and answers each request with the packet the client's handler reads.
// --seed N makes its random draws repeat from run to run.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 7000;
            int seed = 0;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                if (args[i] == "--seed")
                    seed = int.Parse(args[i + 1]);
            }

            World world = new World(seed);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ClientSession session = new ClientSession(world, client);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
