// Stand-in for UnityEngine.Gizmos, GUI and Event (Unity engine): nothing is drawn; Event.current reports this frame's key.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        public static string TextArea(Rect position, string text) => text;
    }

    public class Event
    {
        internal static Event s_Current;

        internal Event(bool isKey, KeyCode keyCode) { this.isKey = isKey; this.keyCode = keyCode; }

        // Set during OnGUI only.
        public static Event current => s_Current;
        public bool isKey { get; }
        public KeyCode keyCode { get; }
    }
}
