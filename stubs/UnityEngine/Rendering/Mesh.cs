// Stand-in for the Unity engine's mesh and mesh filter (UnityEngine.Mesh, MeshFilter): they keep the data set.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set => _triangles = value == null ? new int[0] : (int[])value.Clone();
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh mesh { get => _mesh; set => _mesh = value; }
    }
}
