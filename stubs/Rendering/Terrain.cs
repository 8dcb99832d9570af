// Stand-in for UnityEngine.Terrain / TerrainData and their prototypes (Unity engine): terrain data as plain arrays, nothing drawn.
namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public bool drawTreesAndFoliage = true;
    }

    public sealed class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);

        private int m_AlphamapResolution = 512;
        private TerrainLayer[] m_TerrainLayers = new TerrainLayer[0];
        private TreePrototype[] m_TreePrototypes = new TreePrototype[0];
        private TreeInstance[] m_TreeInstances = new TreeInstance[0];
        private DetailPrototype[] m_DetailPrototypes = new DetailPrototype[0];
        // Splat weights indexed [y, x, layer]; made on first use and kept in step with the layers.
        private float[,,] m_Alphamaps;

        public int alphamapResolution
        {
            get => m_AlphamapResolution;
            // Any value is stored as given here, and painted weights are dropped; Unity clamps the
            // resolution to 16..2048.
            set { m_AlphamapResolution = value; m_Alphamaps = null; }
        }

        public int alphamapWidth => m_AlphamapResolution;
        public int alphamapHeight => m_AlphamapResolution;
        public int alphamapLayers => m_TerrainLayers.Length;

        public TerrainLayer[] terrainLayers
        {
            get => (TerrainLayer[])m_TerrainLayers.Clone();
            set => m_TerrainLayers = (TerrainLayer[])value.Clone();
        }

        // The old splat API reads and writes the terrain layers.
        public SplatPrototype[] splatPrototypes
        {
            get
            {
                SplatPrototype[] result = new SplatPrototype[m_TerrainLayers.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    TerrainLayer layer = m_TerrainLayers[i];
                    result[i] = new SplatPrototype();
                    if (layer == null) continue;
                    result[i].texture = layer.diffuseTexture;
                    result[i].normalMap = layer.normalMapTexture;
                    result[i].tileSize = layer.tileSize;
                }
                return result;
            }
            set
            {
                TerrainLayer[] layers = new TerrainLayer[value.Length];
                for (int i = 0; i < layers.Length; i++)
                {
                    layers[i] = new TerrainLayer();
                    layers[i].diffuseTexture = value[i].texture;
                    layers[i].normalMapTexture = value[i].normalMap;
                    layers[i].tileSize = value[i].tileSize;
                }
                m_TerrainLayers = layers;
            }
        }

        public TreePrototype[] treePrototypes
        {
            get => (TreePrototype[])m_TreePrototypes.Clone();
            set => m_TreePrototypes = (TreePrototype[])value.Clone();
        }

        public TreeInstance[] treeInstances
        {
            get => (TreeInstance[])m_TreeInstances.Clone();
            set => m_TreeInstances = (TreeInstance[])value.Clone();
        }

        public DetailPrototype[] detailPrototypes
        {
            get => (DetailPrototype[])m_DetailPrototypes.Clone();
            set => m_DetailPrototypes = (DetailPrototype[])value.Clone();
        }

        // Nothing is cached for drawing, so there is nothing to refresh.
        public void RefreshPrototypes() { }

        // Returns [height, width, layers] weights starting at alphamap texel (x, y).
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            CheckArea(x, y, width, height);
            float[,,] maps = Alphamaps();
            int layers = maps.GetLength(2);
            float[,,] result = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++)
                        result[j, i, l] = maps[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            CheckArea(x, y, map.GetLength(1), map.GetLength(0));
            float[,,] maps = Alphamaps();
            // A map with a different layer count is written for the shared layers only here; Unity
            // throws when map.GetLength(2) differs from alphamapLayers.
            int layers = System.Math.Min(maps.GetLength(2), map.GetLength(2));
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < layers; l++)
                        maps[y + j, x + i, l] = map[j, i, l];
        }

        private void CheckArea(int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > alphamapWidth || y + height > alphamapHeight)
                throw new System.ArgumentException("Trying to access out-of-bounds terrain alphamap information.");
        }

        // Keeps the weights sized to the resolution and layer count; the first layer starts fully painted.
        private float[,,] Alphamaps()
        {
            int res = m_AlphamapResolution, layers = m_TerrainLayers.Length;
            float[,,] old = m_Alphamaps;
            if (old != null && old.GetLength(2) == layers) return old;
            float[,,] maps = new float[res, res, layers];
            int oldLayers = old != null ? old.GetLength(2) : 0;
            for (int j = 0; j < res; j++)
                for (int i = 0; i < res; i++)
                {
                    for (int l = 0; l < System.Math.Min(oldLayers, layers); l++) maps[j, i, l] = old[j, i, l];
                    if (oldLayers == 0 && layers > 0) maps[j, i, 0] = 1f;
                }
            m_Alphamaps = maps;
            return maps;
        }
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture;
        public Texture2D normalMapTexture;
        public Vector2 tileSize = new Vector2(15f, 15f);
    }

    // The old form of a terrain layer, still read and written by TerrainSetup.
    public sealed class SplatPrototype
    {
        public Texture2D texture;
        public Texture2D normalMap;
        public Vector2 tileSize = new Vector2(15f, 15f);
    }

    [System.Serializable]
    public sealed class TreePrototype
    {
        public GameObject prefab;
        public float bendFactor;
    }

    /// <summary>
    /// Holds fewer fields than Unity's TreeInstance, which also has a color and a lightmap color.
    /// </summary>
    public struct TreeInstance
    {
        // Normalised 0..1 across the terrain.
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public int prototypeIndex;
    }

    [System.Serializable]
    public sealed class DetailPrototype
    {
        public GameObject prototype;
    }
}
