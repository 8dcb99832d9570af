// Stand-in for UnityEngine.Shader (Unity engine): a named shader handle, nothing is compiled.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
