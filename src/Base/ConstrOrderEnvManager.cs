/*
 * Loads the order environment table on Manager_Init and keeps it sorted by CoinMax from high to
 * low. GetEnvByCoin maps a coin amount to an environment bonus from that table. Manager_Clear
 * drops the data and both listeners.
 */
using System.Collections.Generic;

namespace Base
{
    public class ConstrOrderEnvManager : LMonoBehaviour
    {
        private const string Config_Path = "GameConfigOrderEnv";

        public static ConstrOrderEnvManager Instance ;

        public ConstrOrderEnvManager(LSharpBehavior behavior) : base(behavior)
        {
            Instance = this;

            EventNotificationCenter.GetInstance().AddListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().AddListener("Manager_Clear", Clear);
        }


        private List<ConstrOrderEnvConfig> configList = new List<ConstrOrderEnvConfig>();

        private void Init()
        {
            JsonValue json = BJUtility.LoadJsonConfig(Config_Path).Get("root");
            for (int i = 0; i < json.GetLength(); i++)
            {
                ConstrOrderEnvConfig config = new ConstrOrderEnvConfig(json.Get(i));
                configList.Add(config);
            }

            // Descending order is what lets GetEnvByCoin end on the smallest CoinMax above the
            // coin amount.
            configList.Sort((x, y) =>
            {
                return y.CoinMax - x.CoinMax;
            });
        }

        private void Clear()
        {
            Instance = null;
            configList.Clear();

            EventNotificationCenter.GetInstance().RemoveListener("Manager_Init", Init);
            EventNotificationCenter.GetInstance().RemoveListener("Manager_Clear", Clear);
        }

        public int GetEnvByCoin(int coin)
        {
            // The result starts from the largest band, so a coin amount at or above every CoinMax
            // gets that row's EnvAdd. An empty list throws here, so Init must have loaded rows.
            // Example: with CoinMax 1000, 500 and 100, EnvAdd 30, 20 and 10, and coin 300, the
            // loop matches 1000 and then 500 and returns 20.
            int env = configList[0].EnvAdd;
            for (int i = 0; i < configList.Count; i++)
            {
                if (coin < configList[i].CoinMax)
                {
                    env = configList[i].EnvAdd;
                }
            }

            return env;
        }
      
    }
}
