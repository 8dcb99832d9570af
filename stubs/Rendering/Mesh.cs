// Stand-in for UnityEngine.Mesh (Unity engine): vertex data arrays with real bounds and normal maths.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        // The arrays are never changed in place; the getters and setters copy, as Unity does.
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Mesh()
        {
            name = "";
        }

        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = (Vector3[])value.Clone();
                // Other vertex attributes follow the new vertex count.
                if (m_Normals.Length != 0) m_Normals = Resized(m_Normals, m_Vertices.Length);
                if (m_Uv.Length != 0) m_Uv = Resized(m_Uv, m_Vertices.Length);
            }
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            set => m_Normals = CheckedAttribute(value, m_Normals, "normals");
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_Uv.Clone();
            set => m_Uv = CheckedAttribute(value, m_Uv, "uv");
        }

        // Setting the triangles also recalculates the bounds, as Unity does.
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                foreach (int index in value)
                {
                    if (index < 0 || index >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                m_Triangles = (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public Bounds bounds
        {
            get => m_Bounds;
            set => m_Bounds = value;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Triangles = new int[0];
            m_Bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = default(Bounds);
                return;
            }
            Vector3 min = m_Vertices[0];
            Vector3 max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Each vertex gets the normalized sum of its triangles' area-weighted face normals.
        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                result[a] += face;
                result[b] += face;
                result[c] += face;
            }
            for (int i = 0; i < result.Length; i++) result[i] = result[i].normalized;
            m_Normals = result;
        }

        // Copies every array and the bounds into another mesh (arrays are shared safely: never changed in place).
        internal void CopyTo(Mesh target)
        {
            target.m_Vertices = m_Vertices;
            target.m_Normals = m_Normals;
            target.m_Uv = m_Uv;
            target.m_Triangles = m_Triangles;
            target.m_Bounds = m_Bounds;
        }

        // A vertex attribute must be empty or match the vertex count; otherwise Unity logs and keeps the old one.
        private T[] CheckedAttribute<T>(T[] value, T[] current, string what)
        {
            if (value.Length != 0 && value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return current;
            }
            return (T[])value.Clone();
        }

        private static T[] Resized<T>(T[] array, int length)
        {
            T[] result = new T[length];
            System.Array.Copy(array, result, System.Math.Min(array.Length, length));
            return result;
        }
    }
}
