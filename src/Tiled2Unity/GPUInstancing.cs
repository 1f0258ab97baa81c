/*
 * Gives this object's MeshRenderer a per-renderer _Color of white with Opacity as the alpha, set
 * through a MaterialPropertyBlock so the shared material stays unchanged. It runs on Awake and
 * again after every inspector edit, in edit mode as well. If there is no MeshRenderer, nothing
 * happens.
 */
using System;
using UnityEngine;

namespace Tiled2Unity
{
    [ExecuteInEditMode]
    public class GPUInstancing : MonoBehaviour
    {
        [Range(0, 1)]
        public float Opacity = 1.0f;

        void Awake()
        {
            this.SetPropertyBlock();
        }

        void OnValidate()
        {
            this.SetPropertyBlock();
        }

        private void SetPropertyBlock()
        {
            var renderer = this.gameObject.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                var propertyBlock = new MaterialPropertyBlock();
                propertyBlock.SetColor("_Color", new Color(1, 1, 1, this.Opacity));
                renderer.SetPropertyBlock(propertyBlock);
            }
        }
    }
}
