// Stand-in for the Unity engine's physics layer names (UnityEngine.LayerMask).
namespace UnityEngine
{
    public struct LayerMask
    {
        // The project's layers: Default 0 and Ground 8.
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "Ground": return 8;
                default: return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
