/*
 * Tracks one fund activity for the player: whether it is bought and which reward levels have been
 * claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Base
{
    /// <summary>
    /// 基金信息
    /// </summary>
    public class FundData
    {
        /// <summary>
        /// Claimed config levels. Add skips ids already present.
        /// </summary>
        private readonly List<int> getList = new List<int>();
        /* 是否已购买基金 */
        public bool IsBuy;

        public FundData()
        {
        }

        /// <summary>
        /// Used for a fund bought or claimed during the session, starting with no claimed levels.
        /// </summary>
        public FundData(int activeId)
        {
            ActiveID = activeId;
        }

        public void Load(JsonValue json)
        {
            ActiveID = json.Get("activeId").GetInt();
            JsonUtility.CopyJsonToIntList(json.Get("data"), getList);

            //判断是否已购买金融；json.HasKey("isBuy")为空默认为已购买，否则为isBuy字段值
            IsBuy = true;
            // IsBuy is false only when the key exists and is false. A missing key counts as
            // bought.
            if (json.HasKey("isBuy") && !json.Get("isBuy").GetBoolean())
            {
                IsBuy = false;
            }
        }

        public int ActiveID { get; private set; }

        public bool Contains(int configID)
        {
            return getList.Contains(configID);
        }

        public void Add(int configID)
        {
            if (!Contains(configID))
            {
                getList.Add(configID);
            }
        }
    }
}
