// Stand-in for UnityEngine.RectTransform (Unity UI): a Transform of a UI element; no layout.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
    }
}
