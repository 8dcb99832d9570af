// Stand-in for UnityEngine.QualitySettings (Unity engine): the quality levels and vSync count as plain state.
namespace UnityEngine
{
    public sealed class QualitySettings : Object
    {
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static string[] names => (string[])levelNames.Clone();

        private static int level;
        public static int vSyncCount;

        static QualitySettings() { ResetState(); }

        public static int GetQualityLevel() => level;

        // Out-of-range levels are clamped to the defined ones.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, levelNames.Length - 1);
        }

        // The project's starting values; StandIn.Reset calls this.
        internal static void ResetState()
        {
            level = levelNames.Length - 1;
            vSyncCount = 1;
        }
    }
}
