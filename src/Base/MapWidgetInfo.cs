/*
 * Base record for a saved map object: id, config id, position and rotation, plus the JSON it came
 * from. Subclasses fill these fields in Load, which the JSON constructor calls.
 */
using BJFramework;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// 游戏地图对象信息
    /// </summary>
    public abstract class MapWidgetInfo
    {
        public int Id { get; protected set; }
        public int ConfigId { get; protected set; }
        public Vector3 Position;
        public int Euler;
        public JsonValue InfoJson { get; protected set; }
        public MapWidgetInfo(){}
        public MapWidgetInfo(JsonValue json)
        {
            // Load runs before any subclass constructor body.
            Load(json);
        }

        public MapWidgetInfo(MapWidgetInfo info)
        {
            Id = info.Id;
            ConfigId = info.ConfigId;
            Position = info.Position;
            Euler = info.Euler;
            InfoJson = info.InfoJson;
        }

        public virtual void Load(JsonValue json)
        {
        }
    }
}
