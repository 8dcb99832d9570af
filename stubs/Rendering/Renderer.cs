// Stand-in for UnityEngine.Renderer / MeshRenderer / SkinnedMeshRenderer / MeshFilter (Unity engine): material and mesh state, nothing drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // The copy this renderer made of its shared material (made again for an instantiated copy).
        [System.NonSerialized] private Material ownMaterial;

        // As Unity: the first read clones the shared material ("<name> (Instance)") for this renderer alone.
        public Material material
        {
            get
            {
                if (sharedMaterial == null) return null;
                if (!ReferenceEquals(ownMaterial, sharedMaterial))
                {
                    ownMaterial = new Material(sharedMaterial);
                    ownMaterial.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = null;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        private bool hasLocalBounds;
        private Bounds ownLocalBounds;

        // The mesh's bounds until set.
        public Bounds localBounds
        {
            get
            {
                if (hasLocalBounds) return ownLocalBounds;
                return sharedMesh != null ? sharedMesh.bounds : default(Bounds);
            }
            set
            {
                ownLocalBounds = value;
                hasLocalBounds = true;
            }
        }

        // No skinning here: the baked pose is the shared mesh itself.
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null) sharedMesh.CopyTo(mesh);
            else mesh.Clear();
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;

        [System.NonSerialized] private Mesh ownMesh;

        // As Unity: the first read gives this filter its own copy of the shared mesh ("<name> Instance").
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                    ownMesh = sharedMesh;
                }
                if (!ReferenceEquals(ownMesh, sharedMesh))
                {
                    ownMesh = new Mesh();
                    sharedMesh.CopyTo(ownMesh);
                    ownMesh.name = sharedMesh.name + " Instance";
                    sharedMesh = ownMesh;
                }
                return ownMesh;
            }
            set
            {
                sharedMesh = value;
                ownMesh = null;
            }
        }
    }
}
