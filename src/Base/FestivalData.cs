/*
 * Holds one festival's server-sent schedule (event id, begin time and end time). It resolves the
 * event's static config from FestivalManager on first access of Config and caches it once found.
 */
namespace Base
{
    /// <summary>
    /// 节日活动信息
    /// </summary>
    public class FestivalData
    {

        private FestivalConfig config;

        public FestivalData()
        {

        }

        public void Load(JsonValue json)
        {
            ID = json.Get("eventId").GetInt();
            BeginTime = json.Get("beginTime").GetLong();
            EndTime = json.Get("endTime").GetLong();
        }

        public int ID { get; private set; }

        public long BeginTime { get; private set; }

        public FestivalConfig Config
        {
            get
            {
                if (config == null)
                {
                    // Lazy lookup. If GetConfig finds no entry it returns null, so config stays
                    // null and the lookup is tried again on the next access.
                    config = FestivalManager.Instance.GetConfig(ID);
                }
                return config;
            }
        }

        public long EndTime { get; private set; }

        public bool Enable
        {
            get
            {
                long toTime = GameManager.GetInstance().GetCurrentTime();
                // Inclusive on both ends: a current time equal to EndTime still counts as enabled.
                return toTime >= BeginTime && toTime <= EndTime;
            }
        }
    }
}
