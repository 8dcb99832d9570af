// Stand-in for UnityEngine.UI.Graphic (Unity UI): a color and a cross-fade of the renderer's alpha, nothing drawn.
using System;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        [NonSerialized] private bool m_Fading;
        [NonSerialized] private float m_FadeFrom, m_FadeTo, m_FadeDuration, m_FadeElapsed;
        [NonSerialized] private bool m_FadeIgnoreTimeScale;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        // The CanvasRenderer on this object (added when missing); it holds the faded alpha.
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        // Fades the renderer's alpha (not color) to alpha over duration seconds; 0 s or an inactive graphic sets it now.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            m_Fading = false;
            if (duration <= 0f || !isActiveAndEnabled)
            {
                r.SetAlpha(alpha);
                return;
            }
            m_FadeFrom = r.GetAlpha();
            m_FadeTo = alpha;
            m_FadeDuration = duration;
            m_FadeElapsed = 0f;
            m_FadeIgnoreTimeScale = ignoreTimeScale;
            m_Fading = true;
        }

        internal override void EngineUpdate()
        {
            if (!m_Fading) return;
            m_FadeElapsed += m_FadeIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = m_FadeElapsed >= m_FadeDuration ? 1f : m_FadeElapsed / m_FadeDuration;
            canvasRenderer.SetAlpha(m_FadeFrom + (m_FadeTo - m_FadeFrom) * t);
            if (t >= 1f) m_Fading = false;
        }
    }
}
