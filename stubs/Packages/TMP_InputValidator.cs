// Stand-in for TMPro.TMP_InputValidator (TextMesh Pro package): base of a custom input validator.
namespace TMPro
{
    public abstract class TMP_InputValidator : UnityEngine.Object
    {
        // Returns the accepted character (0 rejects it); may rewrite text and the caret position.
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
