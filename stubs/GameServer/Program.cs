// Stand-in for the game's servers (load balancer and area server), 127.0.0.1 only: run with `dotnet run --project stubs/GameServer -- <port>`.
using System;

class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : GameServer.DefaultPort;
        GameServer server = new GameServer();
        server.Start(port);
        Console.WriteLine("Stand-in game server listening on 127.0.0.1:" + server.Port + " (Enter or Ctrl+C stops it)");
        if (Console.ReadLine() == null)
        {
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
        server.Stop();
    }
}
