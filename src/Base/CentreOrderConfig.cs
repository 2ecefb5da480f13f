/*
 * One construction-order row: a resource with its quantity range and the player level range it
 * applies to.
 */
namespace Base
{
    public class CentreOrderConfig : RollBase
    {
        public CentreOrderConfig(JsonValue json)
        {
            ID = json.Get("id").GetInt();
            ResourceID = json.Get("resource").GetInt();
            // Weight is inherited from RollBase and travels with these rows into RollHelper.Roll
            // in ConstrOrderManager.
            Weight = json.Get("weight").GetFloat(); ;
            MinNum = json.Get("minNum").GetInt();
            MaxNum = json.Get("maxNum").GetInt();

            // These come from the keys levelMin and levelMax, and ConstrOrderManager treats both
            // bounds as inclusive.
            MinLv = json.Get("levelMin").GetInt();
            MaxLv = json.Get("levelMax").GetInt();
        }

        public int ID { get; private set; }

        public int ResourceID { get; private set; }

        public int MinNum { get; private set; }

        public int MaxNum { get; private set; }

        public int MinLv { get; private set; }

        public int MaxLv { get; private set; }
    }
}
