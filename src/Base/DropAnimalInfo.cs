/*
 * Parses one stored animal drop from JSON: its string id, the time it becomes due, its config id
 * and its map position.
 */
using UnityEngine; 

namespace Base
{ 
    //动物掉落的信息，动物在玩家内保存时的静态信息
    public class DropAnimalInfo : MapWidgetInfo
    {
        public DropAnimalInfo(JsonValue json)
        {
            StrID = json.Get("id").GetString();
            Time = json.Get("time").GetLong();
            ConfigId = json.Get("configId").GetInt();
            Position = new Vector3(json.Get("positionX").GetFloat(), json.Get("positionY").GetFloat(), json.Get("positionZ").GetFloat());
            // Every parsed instance starts inactive, so replacing an entry in DropAnimalManager
            // lets that animal be spawned again.
            isActive = false;
        }

        public string StrID { get; private set; }
        public long Time { get; private set; }
        public bool isActive { get; set; }
    }
}
