/*
 * Keeps a pool of spawn positions for other players' ships on the world map, each marked free or
 * taken. InitPort clears the pool and loads the positions and the player count for one ocean from
 * config. GetInitPos hands out the first free position and marks it taken. GetFreePort picks any
 * position at random and ignores the flags. CreateShip spawns and places a ship but does not touch
 * the pool. A Manager_Clear event empties the pool, drops Instance and unregisters the listener.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Base
{
    public class FakePlayerPortInfo
    {
        public int oceanId { get; protected set; }
        public Vector3 Position;

        public FakePlayerPortInfo(JsonValue json)
        {
            // Each position comes from separate positionX, positionY and positionZ float fields.
            Position = new Vector3(json.Get("positionX").GetFloat(), json.Get("positionY").GetFloat(), json.Get("positionZ").GetFloat());
        }
    }

    public class FakePlayerManager : LMonoBehaviour
    {
        public static FakePlayerManager Instance;
        private const string CONFIG_WORLD_MAP_FAKE_PLAYER_PATH = "GameConfigWorldMapPlayer";

        /// <summary>
        /// Maps each position to its taken flag; a position that appears twice in config is stored
        /// once.
        /// </summary>
        private Dictionary<Vector3, bool> portDic = new Dictionary<Vector3, bool>();
        private List<Vector3> RandomPortList = new List<Vector3>();
        private int randomIndex;
        public int fakeplayerCount;

        public FakePlayerManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }

        public void InitPort(OceanType OceanId)
        {
            portDic.Clear();
            JsonValue json = BJUtility.LoadJsonConfig(CONFIG_WORLD_MAP_FAKE_PLAYER_PATH).Get("root");
            int length = json.GetLength();
            for (int i = 0; i < length; i++)
            {
                // Every entry with a matching id adds its positions, and fakeplayerCount ends up
                // with the count of the last matching entry.
                if (json.Get(i).Get("id").GetInt() == (int)OceanId)
                {
                    // The pos field holds JSON text, so it is parsed into a JsonValue before its
                    // array is read.
                    InitPos(JsonUtility.ToObjectFromJS(json.Get(i).Get("pos").GetString()));
                    fakeplayerCount = json.Get(i).Get("count").GetInt();
                }
            }
        }

        public void InitPos(JsonValue json)
        {
            // A null or JSON-null position list leaves the pool unchanged.
            if (null != json && !json.IsNull())
            {
                var length = json.GetLength();
                for (int i = 0; i < length; i++)
                {
                    FakePlayerPortInfo info = new FakePlayerPortInfo(json.Get(i));
                    if (!portDic.ContainsKey(info.Position))
                    {
                        portDic.Add(info.Position, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns null when the object cannot be created; otherwise it is renamed to the asset
        /// name, given the info and placed at pos.
        /// </summary>
        public static GameObject CreateShip(Vector3 pos, string ObjName, FakePlayerInfo info)
        {
            GameObject obj = AssetBundleLoad.Instance.CreateGameObject(ObjName);

            if (obj != null)
            {
                obj.name = ObjName;
                obj.GetLSharp<FakePlayer>().Refresh(info);
                obj.transform.localPosition = pos;
            }
            return obj;
        }

        /// <summary>
        /// Returns the first free position in dictionary enumeration order and marks it taken. It
        /// returns Vector3.zero when every position is taken or the pool is empty, which looks the
        /// same as a real position at the origin.
        /// </summary>
        public Vector3 GetInitPos()
        {
            foreach (Vector3 key in portDic.Keys)
            {
                if (!portDic[key])
                {
                    SetPort(key, true);
                    return key;
                }
            }
            return Vector3.zero;
        }

        public Vector3 GetFreePort()
        {
            // The list is rebuilt on every call from all keys, so taken positions can be returned
            // too.
            RandomPortList.Clear();
            foreach (Vector3 key in portDic.Keys)
            {
                RandomPortList.Add(key);
            }

            if (RandomPortList.Count > 0)
            {
                // Random.Range with ints excludes the upper bound: with 5 positions the index is 0
                // to 4.
                randomIndex = UnityEngine.Random.Range(0, RandomPortList.Count);//[0,count)
                return RandomPortList[randomIndex];
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Positions not in the pool are ignored, not added.
        /// </summary>
        public void SetPort(Vector3 port, bool value)
        {
            if (portDic.ContainsKey(port))
            {
                portDic[port] = value;
            }
        }

        public void ClearInfo()
        {
            portDic.Clear();
        }

        private void Clear()
        {
            portDic.Clear();
            RandomPortList.Clear();
            Instance = null;
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

    }
}
