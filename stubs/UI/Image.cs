// Stand-in for UnityEngine.UI.Image (Unity UI): color and cross-fade come from Graphic; nothing drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
    }
}
