// Stand-in for the game's servers (load balancer and area server): answers on 127.0.0.1 from the request and a small in-memory store.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// One request per connection. Request: code (Int16), flags (byte: 1 body zipped, 2 zip the reply),
/// body length (Int32), body (UTF-8 JSON). Reply: flags (byte: 1 zipped), length (Int32), body.
/// Integers little-endian; zipped bodies are gzip.
/// </summary>
public class GameServer
{
    public const int DefaultPort = 10716;
    public const int AreaId = 1;

    private TcpListener listener_;
    private Thread acceptThread_;

    // account -> uid, password; "uid:areaId" -> role; uid -> areas with a role
    private readonly Dictionary<string, string[]> accounts_ = new Dictionary<string, string[]>();
    private readonly Dictionary<string, JsonObject> roles_ = new Dictionary<string, JsonObject>();
    private readonly Dictionary<string, List<int>> userAreas_ = new Dictionary<string, List<int>>();
    private int nextId_ = 10000;
    // the role whose request is being answered (its gpId, beside the batch)
    private string gpId_;
    // code -> fields given its replies (by a test or the console); every request's code and fields, in order
    private readonly Dictionary<short, JsonObject> replies_ = new Dictionary<short, JsonObject>();
    private readonly List<KeyValuePair<short, JsonObject>> received_ = new List<KeyValuePair<short, JsonObject>>();
    // server messages waiting for the next reply
    private JsonArray msg_ = new JsonArray();

    public int Port { get; private set; }

    /// <summary>Port 0 takes any free port; Port tells which.</summary>
    public void Start(int port)
    {
        listener_ = new TcpListener(IPAddress.Loopback, port);
        listener_.Start();
        Port = ((IPEndPoint)listener_.LocalEndpoint).Port;
        acceptThread_ = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" };
        acceptThread_.Start();
    }

    /// <summary>
    /// Gives the replies to code these fields, over the stand-in's own (an object over an object field
    /// by field; null: none again): the data the real server would send.
    /// </summary>
    public void SetReply(short code, JsonObject fields)
    {
        lock (accounts_)
        {
            replies_.Remove(code);
            if (fields != null)
            {
                replies_[code] = fields;
            }
        }
    }

    /// <summary>Sends a server message (a "msg" entry) with the next reply to any client.</summary>
    public void Push(JsonObject msg)
    {
        lock (accounts_)
        {
            msg_.Add(msg);
        }
    }

    /// <summary>The fields of the requests received with code (a batch's commands one by one), oldest first.</summary>
    public List<JsonObject> Received(short code)
    {
        lock (accounts_)
        {
            return received_.FindAll(r => r.Key == code).ConvertAll(r => r.Value);
        }
    }

    public void Stop()
    {
        if (listener_ == null)
        {
            return;
        }
        listener_.Stop();
        acceptThread_.Join();
        listener_ = null;
    }

    private void AcceptLoop()
    {
        TcpListener listener = listener_;
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                BinaryReader reader = new BinaryReader(stream);
                short code = reader.ReadInt16();
                byte flags = reader.ReadByte();
                byte[] body = reader.ReadBytes(reader.ReadInt32());
                if ((flags & 1) != 0)
                {
                    body = Unzip(body);
                }
                JsonObject reply;
                lock (accounts_)
                {
                    reply = Answer(code, JsonNode.Parse(body.Length == 0 ? "{}" : Encoding.UTF8.GetString(body)).AsObject());
                    if (msg_.Count > 0)
                    {
                        reply["msg"] = msg_;
                        msg_ = new JsonArray();
                    }
                }
                reply["tc"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // The server's clock is on UTC; its weekday counts from Sunday = 1.
                reply["timeZone"] = 0;
                reply["dayOfWeek"] = (int)DateTime.UtcNow.DayOfWeek + 1;
                byte[] data = Encoding.UTF8.GetBytes(reply.ToJsonString());
                bool zip = (flags & 2) != 0;
                if (zip)
                {
                    data = Zip(data);
                }
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write((byte)(zip ? 1 : 0));
                writer.Write(data.Length);
                writer.Write(data);
                writer.Flush();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[GameServer] " + e.Message);
            }
        }
    }

    /// <summary>Codes from 0 up carry their fields in "root"; a "root" array is a batch.</summary>
    private JsonObject Answer(short code, JsonObject body)
    {
        gpId_ = Str(body, "gpId");
        JsonNode root = code >= 0 ? body["root"] : body;
        if (root is JsonArray batch)
        {
            JsonArray rsp = new JsonArray();
            foreach (JsonNode item in batch)
            {
                short command = (short)Int(item.AsObject(), "command");
                JsonObject one = Handle(command, item.AsObject());
                one["command"] = command;
                rsp.Add(one);
            }
            return new JsonObject { ["sc"] = 0, ["rsp"] = rsp };
        }
        return Handle(code, root as JsonObject ?? new JsonObject());
    }

    private JsonObject Handle(short code, JsonObject req)
    {
        received_.Add(new KeyValuePair<short, JsonObject>(code, (JsonObject)req.DeepClone()));
        JsonObject reply = new JsonObject { ["sc"] = 0 };
        JsonObject fields;
        replies_.TryGetValue(code, out fields);
        switch (code)
        {
            case 304: // version check: the client's own version, so no update is offered
                reply["versionCode"] = Int(req, "versionCode");
                reply["version"] = Int(req, "versionCode").ToString();
                reply["openSocial"] = 0;
                reply["force"] = 0;
                break;
            case 300: // server list: this server is the one area, no notices
                reply["notices"] = new JsonArray();
                reply["areaList"] = new JsonArray(new JsonObject
                {
                    ["areaId"] = AreaId, ["areaName"] = "127.0.0.1", ["status"] = 1, ["host"] = "127.0.0.1", ["port"] = Port
                });
                break;
            case 460: // register (a quick account logs in again when it exists)
            case 461: // log in
                return Account(code == 460, Str(req, "account"), Str(req, "password"), Int(req, "accountType"));
            case 453: // a role was created in areaId
                AddArea(Str(req, "uid"), Int(req, "areaId"));
                break;
            case 454: // areas where the user has a role
                reply["areaList"] = Areas(Str(req, "uid"));
                break;
            case 455: // uid of a third-party account
                string[] found;
                string uid = accounts_.TryGetValue(Str(req, "account"), out found) ? found[0] : string.Empty;
                reply["uid"] = uid;
                reply["areaList"] = Areas(uid);
                break;
            case 20006: // config sync: nothing newer than the bundled configs
                reply["downloadUrl"] = "http://127.0.0.1:" + Port + "/config/";
                reply["configs"] = new JsonArray();
                break;
            case 20002: // role log-in
                JsonObject role;
                reply["exist"] = roles_.TryGetValue(Str(req, "loginId") + ":" + Int(req, "areaId"), out role) ? 1 : 0;
                if (role != null)
                {
                    reply["token"] = (string)role["token"];
                    reply["gameProfile"] = role["gameProfile"].DeepClone();
                }
                break;
            case 20003: // role creation: a plain starting profile
                string loginId = Str(req, "loginId");
                string gpId = (nextId_++).ToString();
                role = new JsonObject
                {
                    ["token"] = Guid.NewGuid().ToString("N"),
                    ["gameProfile"] = new JsonObject
                    {
                        ["gpId"] = gpId, ["name"] = "Player" + gpId, ["level"] = 1, ["vipLevel"] = 0,
                        ["icon"] = Str(req, "icon"), ["sign"] = string.Empty, ["lang"] = Str(req, "lang"),
                        ["activeInfo"] = new JsonObject
                        {
                            ["onlineRewardInfo"] = new JsonObject { ["nextId"] = 1 },
                            // the first day of the seven-day log-in rewards
                            ["loginInfo"] = new JsonArray(new JsonObject { ["activeId"] = 1, ["weekLoginDay"] = 1, ["data"] = new JsonArray(), ["groupId"] = 1 })
                        },
                        // a plain starting island: coins, diamonds, a factory, the crop warehouse, a factory
                        // an hour from built, a trade port still to buy, another with a ship of three trips
                        // and an order of two crops, the exchange with two open columns, the construction
                        // centre with an order of two crops, the chef with no job yet, the salvage trader
                        // offering coins for three crops, and beside it area 2, unlocked, with two stones
                        // still to clear
                        ["bag"] = new JsonArray(Item(101, 500), Item(102, 50), Item(1001, 10)),
                        ["buildingInfo"] = new JsonArray(
                            Building(1, 1000, 0, 0, new JsonObject { ["queueCount"] = 1, ["queue"] = new JsonArray() }),
                            Building(2, 8000, 4, 0, new JsonObject { ["level"] = 1 }),
                            Building(3, 1000, 2, 6, new JsonObject { ["queueCount"] = 1, ["queue"] = new JsonArray() },
                                DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600),
                            Building(10, 10000, 12, 4, new JsonObject { ["isBuy"] = 0 }),
                            Building(12, 10000, 12, 12, new JsonObject { ["isBuy"] = 1, ["shipInfo"] = new JsonObject
                            {
                                ["shipId"] = 1, ["isCreate"] = 1, ["count"] = 3, ["buildEndTime"] = 0,
                                ["refreshTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600,
                                ["tradeInfo"] = new JsonObject { ["resources"] = new JsonArray(Item(1001, 2)), ["gainMoney"] = 6, ["gainExp"] = 3, ["gainTool"] = 102, ["gainToolNum"] = 1 }
                            } }),
                            Building(11, 12000, 2, 4, new JsonObject { ["column"] = new JsonArray(Column(1), Column(2)) }),
                            Building(14, 10001, 0, 16, new JsonObject { ["addEnv"] = 0, ["taskInfo"] = new JsonArray(new JsonObject
                            {
                                ["id"] = 1, ["dstId"] = 1, ["addEnv"] = 0, ["times"] = 0, ["refreshTime"] = 0,
                                ["costInfo"] = new JsonArray(Item(1001, 2)), ["rewardInfo"] = new JsonArray(Item(101, 20), Item(100003, 5))
                            }) }),
                            Building(15, 4005, 10, 20, new JsonObject { ["roleLevel"] = 1, ["taskInfo"] = new JsonArray() }),
                            Building(16, 4008, 18, 20, new JsonObject()),
                            // the rankings, the activity centre and the task board
                            Building(19, 15000, 6, 15, new JsonObject()),
                            Building(20, 16000, 2, 12, new JsonObject()),
                            Building(21, 17000, 5, 12, new JsonObject()),
                            // two airships, no challenge started, three restarts left
                            Building(17, 13000, 16, 4, new JsonObject { ["resumeTimes"] = 3, ["superReward"] = new JsonArray(), ["challenge"] = new JsonArray() }),
                            Building(18, 13000, 16, 8, new JsonObject { ["resumeTimes"] = 3, ["superReward"] = new JsonArray(), ["challenge"] = new JsonArray() })),
                        ["recoverInfo"] = new JsonObject
                        {
                            ["nextTime"] = 0, ["status"] = 1, ["costInfo"] = new JsonArray(Item(1001, 3)), ["rewardInfo"] = new JsonArray(Item(101, 6))
                        },
                        // the world map's ship in the Pacific, three explorations and none under way, and the trade
                        // island 1 with an order of two crops for 30 coins and 4 experience
                        ["shipInfo"] = new JsonObject { ["shipId"] = 1, ["shipPosX"] = 0, ["shipPosY"] = 0, ["shipMapType"] = 1 },
                        ["exploreInfo"] = new JsonObject { ["eventInfo"] = new JsonObject { ["eventType"] = 0 }, ["pirateInfo"] = new JsonArray(), ["remainExploreTimes"] = 3, ["lastRecoverExploreTime"] = 0 },
                        ["islandTradeInfo"] = new JsonArray(new JsonObject
                        {
                            ["id"] = 1, ["favorExp"] = 0, ["resCdList"] = new JsonArray(), ["treasureCdList"] = new JsonArray(),
                            ["taskInfo"] = new JsonArray(new JsonObject { ["coin"] = 30, ["exp"] = 4, ["refreshTime"] = 0, ["costInfo"] = new JsonArray(Item(1001, 2)) })
                        }),
                        ["collectInfo"] = new JsonArray(),
                        // nothing bought or recharged yet
                        ["mallInfo"] = new JsonObject
                        {
                            ["limitBuy"] = new JsonArray(), ["dayLimitBuy"] = new JsonObject { ["limitInfo"] = new JsonArray() },
                            ["rechargeTotalMoney"] = 0, ["rechargeReward"] = new JsonArray()
                        },
                        ["areaInfo"] = new JsonArray(new JsonObject { ["areaId"] = 2, ["obstacleArray"] = new JsonArray(1, 2) })
                    }
                };
                // the profile's fields given (the console's reply 20003) are the role's own from then on
                if (fields != null && fields["gameProfile"] is JsonObject given)
                {
                    Over(role["gameProfile"].AsObject(), given);
                }
                roles_[loginId + ":" + Int(req, "areaId")] = role;
                reply["token"] = (string)role["token"];
                reply["gameProfile"] = role["gameProfile"].DeepClone();
                break;
            case 20011: // a guide done, kept in the role's profile for its next log-in
                JsonObject profile = Profile();
                (profile["guideInfo"] ??= new JsonArray()).AsArray().Add(new JsonObject
                {
                    ["guideId"] = Int(req, "guideId"), ["guideStep"] = Int(req, "guideStep"), ["guideIsEnd"] = Int(req, "guideIsEnd")
                });
                break;
            case 20010: // the role's icon, kept for its next log-in
                Profile()["icon"] = Str(req, "icon");
                break;
            case 20012: // the role's name, unless the reply given refuses it
                if (fields == null || Int(fields, "sc") == 0)
                {
                    Profile()["name"] = Str(req, "name");
                }
                break;
        }
        if (fields != null)
        {
            Over(reply, fields);
        }
        return reply;
    }

    /// <summary>The fields given stand over the reply's own; an object given over an object, field by field.</summary>
    private static void Over(JsonObject own, JsonObject fields)
    {
        foreach (KeyValuePair<string, JsonNode> field in fields)
        {
            if (field.Value is JsonObject given && own[field.Key] is JsonObject under)
            {
                Over(under, given);
            }
            else
            {
                own[field.Key] = field.Value == null ? null : field.Value.DeepClone();
            }
        }
    }

    /// <summary>
    /// Error codes as the client maps them: 1061 a space in the account, 1066 a password shorter
    /// than 6, 1065 the account exists, 1062 wrong password or no such account. A quick account
    /// (type 100, no password) registering again logs in.
    /// </summary>
    private JsonObject Account(bool register, string account, string password, int accountType)
    {
        string[] found;
        bool exists = accounts_.TryGetValue(account, out found);
        bool quick = accountType == 100;
        int sc = 0;
        if (register && account.Contains(" "))
        {
            sc = 1061;
        }
        else if (register && !quick && password.Length < 6)
        {
            sc = 1066;
        }
        else if (register && exists && !quick)
        {
            sc = 1065;
        }
        else if (!register && (!exists || found[1] != password))
        {
            sc = 1062;
        }
        else if (!exists)
        {
            found = new[] { (nextId_++).ToString(), password, accountType.ToString() };
            accounts_[account] = found;
        }
        JsonObject reply = new JsonObject { ["sc"] = sc };
        if (sc == 0)
        {
            reply["uid"] = found[0];
            reply["loginAccounts"] = new JsonArray(new JsonObject { ["accountType"] = int.Parse(found[2]), ["account"] = account });
        }
        return reply;
    }

    /// <summary>The profile of the role whose request is answered (a new one, kept nowhere, if none).</summary>
    private JsonObject Profile()
    {
        foreach (JsonObject role in roles_.Values)
        {
            if ((string)role["gameProfile"]["gpId"] == gpId_)
            {
                return role["gameProfile"].AsObject();
            }
        }
        return new JsonObject();
    }

    private void AddArea(string uid, int areaId)
    {
        List<int> areas;
        if (!userAreas_.TryGetValue(uid, out areas))
        {
            userAreas_[uid] = areas = new List<int>();
        }
        if (!areas.Contains(areaId))
        {
            areas.Add(areaId);
        }
    }

    private JsonArray Areas(string uid)
    {
        JsonArray list = new JsonArray();
        List<int> areas;
        if (userAreas_.TryGetValue(uid, out areas))
        {
            areas.ForEach(a => list.Add(a));
        }
        return list;
    }

    private static JsonObject Item(int type, int num)
    {
        return new JsonObject { ["type"] = type, ["num"] = num };
    }

    /// <summary>A building of the starting island at cell (x, z), built or being built until endTime.</summary>
    private static JsonObject Building(int id, int configId, int x, int z, JsonObject info, long endTime = 0)
    {
        return new JsonObject
        {
            ["id"] = id, ["configId"] = configId, ["position"] = new JsonObject { ["x"] = x, ["y"] = 0, ["z"] = z },
            ["euler"] = 0, ["createFlag"] = endTime == 0, ["buildEndTime"] = endTime, ["info"] = info
        };
    }

    /// <summary>An open, empty sale column of the exchange.</summary>
    private static JsonObject Column(int id)
    {
        return new JsonObject { ["id"] = id, ["waitSellInfo"] = new JsonObject() };
    }

    private static string Str(JsonObject req, string key)
    {
        JsonNode v = req[key];
        return v == null ? string.Empty : v.ToString();
    }

    private static int Int(JsonObject req, string key)
    {
        int v;
        return int.TryParse(Str(req, key), out v) ? v : 0;
    }

    private static byte[] Zip(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
        {
            gzip.Write(data, 0, data.Length);
        }
        return output.ToArray();
    }

    private static byte[] Unzip(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        {
            gzip.CopyTo(output);
        }
        return output.ToArray();
    }
}
