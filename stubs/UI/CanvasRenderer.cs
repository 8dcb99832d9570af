// Stand-in for UnityEngine.CanvasRenderer (Unity UI): holds the alpha a Graphic's cross-fade changes.
using System;

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        [NonSerialized] private float m_Alpha = 1f;

        public float GetAlpha() => m_Alpha;
        public void SetAlpha(float alpha) => m_Alpha = alpha;
    }
}
