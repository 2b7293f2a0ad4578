// Stand-in for UnityEngine's LayerMask (Unity engine is not part of this project): the project's fixed
// table of layer names and numbers.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, then the game's own layers from 8 up.
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Symbols", 8 },
            { "OffScreenSymbols", 9 },
        };

        /// <summary>The layer number of a name in the table, or -1 for a name that is not in it.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
