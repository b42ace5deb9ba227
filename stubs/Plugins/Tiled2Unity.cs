// Stand-in for Tiled2Unity's runtime types that src/Tiled2Unity lacks: TmxObject and TiledMap.
using UnityEngine;

namespace Tiled2Unity
{
    // Base of the shapes imported from a Tiled map; position and size in map pixels.
    public class TmxObject : MonoBehaviour
    {
        public Vector2 TmxPosition;
        public Vector2 TmxSize;
    }

    public class TiledMap : MonoBehaviour
    {
        public int MapWidthInPixels;
        public int MapHeightInPixels;
    }
}
