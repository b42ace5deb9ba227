/*
 * Logs an error every frame while present, naming the source XML path and the object, so a
 * leftover import helper object is noticed and removed.
 */
using System;
using UnityEngine;

namespace Tiled2Unity
{
    public class ImportBehaviour : MonoBehaviour
    {
        public string Tiled2UnityXmlPath = string.Empty;
        public string ExporterTiled2UnityVersion = "tiled2unity.version.not.set";

        private void Update()
        {
            Debug.LogError(String.Format("ImportBehaviour based on '{0}' left in scene after importing. Check if import was successful and remove this object from scene {1}", Tiled2UnityXmlPath, this.gameObject.name));
        }
    }
}
