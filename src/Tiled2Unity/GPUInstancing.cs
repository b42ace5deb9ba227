/*
 * Sets the opacity of this object's MeshRenderer through a MaterialPropertyBlock, writing _Color
 * as white with the chosen alpha so the shared material is not modified. It reapplies on Awake and
 * whenever the inspector value changes, edit mode included.
 */
using System;
using UnityEngine;

namespace Tiled2Unity
{
    [ExecuteInEditMode]
    public class GPUInstancing : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float Opacity = 1f;
        private void Awake ()
        {
            this.SetPropertyBlock();
        }

        private void OnValidate()
        {
            this.SetPropertyBlock();
        }

        void SetPropertyBlock ()
        {
            var meshRenderer = base.gameObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null) {
                // A fresh block replaces any block set on this renderer earlier.
                MaterialPropertyBlock block = new MaterialPropertyBlock();
                block.SetColor("_Color", new Color(1, 1, 1, this.Opacity) );
                meshRenderer.SetPropertyBlock(block);
            }
        }
    }
}
