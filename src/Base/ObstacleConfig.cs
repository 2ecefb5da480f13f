/*
 * Holds one obstacle type from the clear-obstacle table: id, name, clear cost, reward and size.
 * The costInfo, reward and size fields are JSON text, so each is parsed a second time before being
 * read.
 */
namespace Base
{
	public class ObstacleConfig
	{
		public ObstacleConfig(JsonValue json)
		{
			ID = json.Get("obstacleId").GetInt();
			Name = json.Get("name").GetString();
            Cost = new CostInfo();
            Cost.InitInfo(JsonUtility.ToObjectFromJS(json.Get("costInfo").GetString()));
            Reward = new RewardInfo();
            Reward.InitInfo(JsonUtility.ToObjectFromJS(json.Get("reward").GetString()));
            JsonValue sizeJson = JsonUtility.ToObjectFromJS(json.Get("size").GetString());
            Size = new UnityEngine.Vector3(sizeJson.Get("x").GetFloat(), sizeJson.Get("y").GetFloat(), sizeJson.Get("z").GetFloat());
		}

		public int ID { get; private set; }
		public string Name { get; private set; }
        public CostInfo Cost { get; private set; }
        public RewardInfo Reward { get; private set; }
        public UnityEngine.Vector3 Size { get; private set; }        
    }
}
