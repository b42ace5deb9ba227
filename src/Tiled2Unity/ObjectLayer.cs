using System;
using UnityEngine;

namespace Tiled2Unity
{
    /// <summary>
    /// Marker for an imported object layer, carrying its editor color.
    /// </summary>
    public class ObjectLayer : Layer
    {
        /// <summary>
        /// Gets the color of the Object Layer in the Editor.
        /// Useful for debugging or tagging.
        /// </summary>
        public Color Color;
    }
}
