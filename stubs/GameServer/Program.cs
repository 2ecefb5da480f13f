// Stand-in for the game's servers (load balancer and area server), 127.0.0.1 only: run with `dotnet run --project stubs/GameServer -- <port>`.
// Its console gives what the game's server would send: `reply CODE {json}`, `push {json}`; `quit` stops it.
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

class Program
{
    // The push that reports an order paid (the client's SocketProtocols.SHOP_DO_BUY): billing answers unpaid.
    const short PaidMessage = 16;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : GameServer.DefaultPort;
        GameServer server = new GameServer();
        server.Start(port);
        Console.WriteLine("Stand-in game server listening on 127.0.0.1:" + server.Port + " (lines: reply CODE {json}, push {json}, quit; Ctrl+C stops it)");
        string line;
        while ((line = Console.ReadLine()?.Trim()) != "quit")
        {
            if (line == null)
            {
                // no more input: serve on until Ctrl+C
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            if (line.Length > 0)
            {
                Console.WriteLine(Command(server, line));
            }
        }
        server.Stop();
    }

    /// <summary>
    /// `reply CODE {json}`: that code's replies get these fields from then on (`reply CODE` alone: none
    /// again). `push {json}`: one server message with the next reply to any client.
    /// </summary>
    static string Command(GameServer server, string line)
    {
        string[] words = line.Split(' ', 2);
        try
        {
            if (words[0] == "reply" && words.Length == 2)
            {
                string[] rest = words[1].Split(' ', 2);
                JsonObject fields = rest.Length == 2 ? JsonNode.Parse(rest[1]).AsObject() : null;
                if (fields != null && fields.ContainsKey("msg"))
                {
                    return "refused: messages go through push";
                }
                server.SetReply(short.Parse(rest[0]), fields);
                return "reply " + rest[0] + (fields == null ? ": none" : ": set");
            }
            if (words[0] == "push" && words.Length == 2)
            {
                JsonObject msg = JsonNode.Parse(words[1]).AsObject();
                if (Type(msg) == PaidMessage)
                {
                    return "refused: type " + PaidMessage + " (an order paid) comes from no console; billing answers unpaid";
                }
                server.Push(msg);
                return "pushed: goes with the next reply";
            }
        }
        catch (Exception e)
        {
            return "not read: " + e.Message;
        }
        return "lines: reply CODE {json}, push {json}, quit";
    }

    /// <summary>The message's type as the client reads it (JsonValue.GetInt, cast to short).</summary>
    static short Type(JsonObject msg)
    {
        JsonNode type = msg["type"];
        string text = type != null && type.GetValueKind() == JsonValueKind.String ? (string)type : type?.ToJsonString();
        long value;
        double d;
        if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            value = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0;
        }
        return (short)value;
    }
}
