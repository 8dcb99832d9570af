// Stand-in for UnityEngine.Rendering.PostProcessing (Post Processing Stack v2 package): volumes, profiles and the layer as plain data, no image effects.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Carries no parameters here; in the package every effect has an enabled parameter.
    /// </summary>
    public class PostProcessEffectSettings : Object
    {
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
    }

    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>
        /// Adding a type already listed adds a second entry here; the package throws
        /// InvalidOperationException instead.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            T effect = new T();
            effect.name = typeof(T).Name;
            settings.Add(effect);
            return effect;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings effect in settings)
            {
                if (effect is T found)
                {
                    outSetting = found;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;

        [System.NonSerialized] private PostProcessProfile ownProfile;

        // As the package does: the first read gives this volume its own profile, a copy of the shared one if set.
        public PostProcessProfile profile
        {
            get
            {
                if (ownProfile == null)
                {
                    ownProfile = new PostProcessProfile();
                    if (sharedProfile == null) return ownProfile;
                    ownProfile.name = sharedProfile.name + " (Instance)";
                    foreach (PostProcessEffectSettings effect in sharedProfile.settings)
                    {
                        PostProcessEffectSettings copy = (PostProcessEffectSettings)System.Activator.CreateInstance(effect.GetType());
                        copy.name = effect.name;
                        ownProfile.settings.Add(copy);
                    }
                }
                return ownProfile;
            }
            set => ownProfile = value;
        }
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing,
            TemporalAntialiasing
        }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }
}
