// Stand-in for UnityEngine.LayerMask: layer names and numbers, and a bit mask of layers.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers; a user layer name gets the next free slot from 8 on its first lookup,
        // standing in for the project's layer settings, which are not part of the scripts.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        static readonly List<string> layers = new List<string>(names);

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (layers)
            {
                int i = layers.IndexOf(layerName);
                if (i >= 0) return i;
                if (layers.Count >= 32) return -1;
                layers.Add(layerName);
                return layers.Count - 1;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (layers) return layer >= 0 && layer < layers.Count ? layers[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
