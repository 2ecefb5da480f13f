// Stand-in for UnityEngine.Sprite: a named piece of art (none is here).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
