// Stand-in for UnityEngine.Material (Unity engine): named shader properties kept as plain values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader;
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
            textureScales = new Dictionary<string, Vector2>(source.textureScales);
        }

        public Color color
        {
            get { Vector4 v = GetVector("_Color"); return new Color(v.x, v.y, v.z, v.w); }
            set { SetVector("_Color", new Vector4(value.r, value.g, value.b, value.a)); }
        }

        public Vector4 GetVector(string name)
        {
            return vectors.TryGetValue(name, out Vector4 v) ? v : default(Vector4);
        }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale("_MainTex");
            set => SetTextureScale("_MainTex", value);
        }

        public Vector2 GetTextureScale(string name)
        {
            return textureScales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
        }

        public void SetTextureScale(string name, Vector2 value) { textureScales[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            return textureOffsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string name, Vector2 value) { textureOffsets[name] = value; }
    }
}
