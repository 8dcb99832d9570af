// Stand-in for TMPro.TextMeshPro (TextMesh Pro package): 3D text holding a string, nothing drawn.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] private string m_text = "";

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }
    }
}
