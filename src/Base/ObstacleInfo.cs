/*
 * Builds an obstacle's saved state from server JSON.
 */
namespace Base
{
    public class ObstacleInfo : MapWidgetInfo
    {
        /// <summary>
        ///     后端id
        ///     配置id
        ///     坐标(x,y,z)
        ///     分组id
        /// </summary>
        public ObstacleInfo(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            ConfigId = json.Get("obstacleId").GetInt();
            float x = json.Get("posX").GetFloat();
            float z = json.Get("posZ").GetFloat();
            // Height comes from the obstacle's map node group, not from the JSON. The group id
            // must exist in MapNodeGroup.
            float y = MapNodeGroup.Instance.GetGroupItemById(json.Get("group").GetInt()).Height;
            Position = new UnityEngine.Vector3(x, y, z);
        }
    }
}
