/*
 * Returns the GameObject's existing component of type T or attaches a new one, so repeated calls
 * reuse a single component instead of adding another.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// http://answers.unity3d.com/questions/619065/tiled2unity-and-sprite-depth.html#answer-661243
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T found = gameObject.GetComponent<T>();
            if (found != null)
            {
                return found;
            }

            // Not found. Add as a new component
            return gameObject.AddComponent<T>();
        }
    }
}
