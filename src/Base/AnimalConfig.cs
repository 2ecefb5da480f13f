/*
 * Reads an animal type's numeric id and name from one JSON object.
 */
namespace Base
{
    //动物种类
    public class AnimalConfig
    {
        public AnimalConfig(JsonValue json)
        {
            Id = json.Get("id").GetInt();
            Name = json.Get("name").GetString();
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }
}
