using UnityEngine;

namespace Tiled2Unity
{
    /// <summary>
    /// Base for imported map layers, holding the Tiled layer offset.
    /// </summary>
    public abstract class Layer : MonoBehaviour
    {
        /// <summary>
        /// Layer offset that has nothing to do  with Unity object offset (Unity object
        /// offset is dictated by the object's local space transform)
        /// </summary>
        public Vector2 Offset;
    }
}
