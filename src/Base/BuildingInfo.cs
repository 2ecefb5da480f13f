using UnityEngine;

namespace Base
{
    /// <summary>
    /// A placed building as the server sends it: id, configId, position {x, y, z}, euler,
    /// createFlag (construction done), buildEndTime and the type's own "info" block as InfoJson.
    /// </summary>
    public class BuildingInfo : MapWidgetInfo
    {
        public bool CreateFlag;
        public long BuildEndTime;

        public BuildingInfo(JsonValue json) : base(json)
        {
        }

        public BuildingInfo(BuildingInfo info) : base(info)
        {
            CreateFlag = info.CreateFlag;
            BuildEndTime = info.BuildEndTime;
        }

        public override void Load(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            ConfigId = json.Get("configId").GetInt();
            JsonValue position = json.Get("position");
            Position = new Vector3(position.Get("x").GetFloat(), position.Get("y").GetFloat(), position.Get("z").GetFloat());
            Euler = json.Get("euler").GetInt();
            CreateFlag = json.Get("createFlag").GetBoolean();
            BuildEndTime = json.Get("buildEndTime").GetLong();
            InfoJson = json.Get("info");
        }
    }
}
