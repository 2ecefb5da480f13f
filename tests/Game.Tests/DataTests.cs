/*
 * Checks that BuildingInfo reads a building's JSON fields and that its copy constructor carries
 * every one of them over.
 */
using Base;
using BJFramework;
using LitJson;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        [Fact]
        public void BuildingInfoReadsTheBuildingJsonAndSurvivesTheCopyBuildingDataMakes()
        {
            JsonValue json = JsonUtility.ToObject("{\"id\":7,\"configId\":8000,\"position\":{\"x\":3,\"y\":1,\"z\":5},"
                + "\"euler\":90,\"createFlag\":false,\"buildEndTime\":1200,\"info\":{\"level\":2}}");
            // The outer constructor copies the inner instance, so each assert also tests the copy.
            BuildingInfo info = new BuildingInfo(new BuildingInfo(json));

            Assert.Equal(7, info.Id);
            Assert.Equal(8000, info.ConfigId);
            // The position object's x, y and z become a Vector3.
            Assert.Equal(new UnityEngine.Vector3(3, 1, 5), info.Position);
            Assert.Equal(90, info.Euler);
            Assert.False(info.CreateFlag);
            Assert.Equal(1200, info.BuildEndTime);
            Assert.Equal(2, info.InfoJson.Get("level").GetInt());
        }
    }
}
