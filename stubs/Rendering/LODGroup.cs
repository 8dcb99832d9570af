// Stand-in for UnityEngine.LODGroup / LOD (Unity engine): the detail levels as plain data, nothing culled.
namespace UnityEngine
{
    [System.Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public sealed class LODGroup : Component
    {
        public bool animateCrossFading;

        // Kept as classes (not LOD structs) so Instantiate re-points the renderers into the copy.
        [System.Serializable]
        private sealed class Level
        {
            public float height;
            public Renderer[] renderers;
        }

        // A new group has three empty levels, as Unity's does.
        private Level[] levels =
        {
            new Level { height = 0.6f, renderers = new Renderer[0] },
            new Level { height = 0.3f, renderers = new Renderer[0] },
            new Level { height = 0.1f, renderers = new Renderer[0] },
        };

        public LOD[] GetLODs()
        {
            LOD[] result = new LOD[levels.Length];
            for (int i = 0; i < levels.Length; i++)
                result[i] = new LOD(levels[i].height, (Renderer[])levels[i].renderers.Clone());
            return result;
        }

        public void SetLODs(LOD[] lods)
        {
            levels = new Level[lods.Length];
            for (int i = 0; i < lods.Length; i++)
            {
                Renderer[] renderers = lods[i].renderers != null ? (Renderer[])lods[i].renderers.Clone() : new Renderer[0];
                levels[i] = new Level { height = lods[i].screenRelativeTransitionHeight, renderers = renderers };
            }
        }
    }
}
