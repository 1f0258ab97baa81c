// Stand-in for the Unity engine's renderer base class (UnityEngine.Renderer): nothing is drawn; it keeps what is set.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private int _sortingOrder;
        private string _sortingLayerName = "Default";
        private Material _sharedMaterial;
        private bool _ownsMaterial;
        private MaterialPropertyBlock _propertyBlock;

        public bool enabled { get => _enabled; set => _enabled = value; }

        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }

        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value ?? "Default"; }

        public Material sharedMaterial
        {
            get => _sharedMaterial;
            set { _sharedMaterial = value; _ownsMaterial = false; }
        }

        // As in Unity, reading it gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (_sharedMaterial != null && !_ownsMaterial)
                {
                    _sharedMaterial = new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" };
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set { _sharedMaterial = value; _ownsMaterial = true; }
        }

        public Bounds bounds => GetWorldBounds();

        /// <summary>
        /// A zero-size box at the transform's position, where Unity bounds what is actually drawn;
        /// subclasses such as the sprite renderer override it.
        /// </summary>
        internal virtual Bounds GetWorldBounds() => new Bounds(transform.position, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                _propertyBlock = null;
                return;
            }
            _propertyBlock = new MaterialPropertyBlock();
            _propertyBlock.CopyFrom(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (dest != null) dest.CopyFrom(_propertyBlock);
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
