/*
 * Reads a task icon's type and id from a small parsed JSON object.
 */
using UnityEngine;

namespace Base
{
    public class MainTaskIcon
    {
        public MainTaskIcon(JsonValue json)
        {
            IconType = (MainTaskIconType)json.Get("type").GetInt();
            IconID = json.Get("id").GetInt();
        }

        /// <summary>
        /// 图标类型
        /// </summary>
        public MainTaskIconType IconType { get; private set; }
        /// <summary>
        /// 图标ID
        /// </summary>
        public int IconID { get; private set; }
    }
}
