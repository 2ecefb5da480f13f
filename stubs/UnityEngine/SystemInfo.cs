// Stand-in for UnityEngine.SystemInfo: facts about this machine (no graphics device here).
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int processorCount { get { return Environment.ProcessorCount; } }

        // Megabytes of memory this process can use.
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        // Megabytes of video memory: none without a graphics device.
        public static int graphicsMemorySize { get { return 0; } }
    }
}
