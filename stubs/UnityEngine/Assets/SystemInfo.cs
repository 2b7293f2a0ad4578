// Stand-in for UnityEngine's SystemInfo (Unity engine is not part of this project): facts about this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        /// <summary>This machine's memory in megabytes (MemTotal of /proc/meminfo, else what .NET sees).</summary>
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadLines("/proc/meminfo"))
                    {
                        if (!line.StartsWith("MemTotal:")) continue;
                        string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        return (int)(long.Parse(parts[1]) / 1024);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
            }
        }

        /// <summary>Image effects are supported: their passes run (and draw nothing, as there is no renderer).</summary>
        public static bool supportsImageEffects { get { return true; } }

        /// <summary>Render textures are supported: they are made and hold their settings.</summary>
        public static bool supportsRenderTextures { get { return true; } }
    }
}
