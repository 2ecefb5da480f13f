/*
 * Reads one ocean's settings from JSON: its id as an OceanType, the opening level, the grid size
 * and a flat node list unpacked into a two-dimensional grid.
 */
using UnityEngine;

namespace Base
{
    public class OceanConfig
    {
        public OceanType Ocean { get; private set; }
        public int OpenLevel { get; private set; }
        public Vector2 Size { get; private set; }
        public int[,] Node { get; private set; }

        public OceanConfig(JsonValue json)
        {
            Ocean = (OceanType)json.Get("id").GetInt();
            OpenLevel = json.Get("openLevel").GetInt();
            JsonValue size = json.Get("size");
            Size = new Vector2(
                size.Get("x").GetInt(),
                size.Get("y").GetInt());
            JsonValue node = json.Get("node");
            // A wrong node count is only logged; construction goes on and fills the grid anyway.
            if (node.GetLength() != (int)(Size.x * Size.y))
            {
                BJDebug.LogError(string.Format("Error : Ocean {0} Node Count Error", Ocean));
            }
            //二维数组存储地图节点
            Node = new int[(int)Size.x, (int)Size.y];
            for (int i = 0; i < Size.x; i++)
            {
                for (int j = 0; j < Size.y; j++)
                {
                    // The flat list is row-major by x: Node[i, j] comes from index i*y+j. Example
                    // with Size (3,4): Node[1,2] reads element 6.
                    Node[i, j] = node.Get(i * (int)Size.y + j).GetInt();
                }
            }
        }
    }
}
