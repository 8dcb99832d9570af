// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's ambient and fog values as plain statics.
namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        public static Color ambientLight;
        public static Color fogColor;
        public static float fogStartDistance;
        public static float fogEndDistance;

        static RenderSettings() { ResetState(); }

        // Unity's defaults for a new scene; StandIn.Reset calls this.
        internal static void ResetState()
        {
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }
}
