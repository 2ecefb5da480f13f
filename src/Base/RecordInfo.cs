/*
 * Player record entry parsed from JSON. It keeps the raw time for saving and a converted DateTime
 * for display. ToJson writes the same keys back, so an entry can be stored and read again. IsNew
 * is true unless the caller passes false.
 */
using System;

namespace Base
{
    public class RecordInfo : BasePlayerInfo
    {
        #region Fields

        public bool IsNew;

        #endregion Fields

        #region Constructors

        public RecordInfo(JsonValue json, bool isNew = true)
        {
            SaveTime = json.Get("time").GetLong();
            // The raw time is divided by 1000 before conversion, so 1435861200000 becomes
            // 1435861200.
            Time = Timer.ConvertIntDateTime(json.Get("time").GetLong() / 1000);
            Type = (RecordType)json.Get("type").GetInt();
            GpId = json.Get("gpId").GetString();
            Name = json.Get("name").GetString();
            Icon = json.Get("icon").GetString();
            Level = json.Get("level").GetInt();
            IsNew = isNew;
        }

        #endregion Constructors

        #region Properties

        public DateTime Time { get; private set; }

        public RecordType Type { get; private set; }

        public long SaveTime { get; private set; }

        #endregion Properties

        #region Methods

        public JsonValue ToJson()
        {
            JsonValue json = new JsonValue();

            json.Add("gpId", GpId);
            json.Add("name", Name);
            json.Add("icon", Icon);
            json.Add("level", Level);
            // Writes SaveTime, the undivided value, so rebuilding through the constructor gives
            // the same Time.
            json.Add("time", SaveTime);
            json.Add("type", (int)Type);

            return json;
        }

        #endregion Methods
    }
}
