// Stand-in for UnityEngine.Light (Unity engine): light settings as plain state, nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float range = 10f;
        public float intensity = 1f;
        public Color color = Color.white;
    }
}
