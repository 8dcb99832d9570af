/*
 * Spawns impact effects and one-shot audio. Effects are either instantiated at once from a given
 * container, or queued by container index through a static list that a coroutine empties once a
 * frame. Start first instantiates every effect prefab, then publishes the inspector containers
 * statically and starts the draining loop, so calls by index need Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued spawn request: the surface selects a prefab from the container, which is then placed
/// at pos and rot under parent.
/// </summary>
public struct ImpactEffect
{
    public PhysicMaterial surface;
    public EffectsContainer effects;
    public Vector3 pos;
    public Quaternion rot;
    public Transform parent;

    public ImpactEffect(PhysicMaterial _surface, EffectsContainer _effects, Vector3 _pos, Quaternion _rot, Transform _parent)
    {
        surface = _surface;
        effects = _effects;
        pos = _pos;
        rot = _rot;
        parent = _parent;
    }
}

public class Spawner : MonoBehaviour
{
    /// <summary>
    /// Static and shared by all callers; filled by the index overload and replaced after each
    /// drain.
    /// </summary>
    static List<ImpactEffect> effectsToSpawn = new List<ImpactEffect>();

    public EffectsContainer[] effects;

    private static EffectsContainer[] staticEffects;

    public void Start()
    {
        // Creates one instance of every effect prefab at its default pose.
        PrespawnAll();
        staticEffects = effects;
        startSpawning();
    }

    void PrespawnAll()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            foreach (GameObject G in effects[i].getAllEffects())
            {
                Instantiate(G);
            }
        }
    }

    public static void SpawnEffect(PhysicMaterial _surface, int _effectIdx, Vector3 _pos, Quaternion _rot, Transform _parent = null)
    {
        // Only queues the request; the prefab is picked later, when the list is drained.
        effectsToSpawn.Add(new ImpactEffect(_surface, staticEffects[_effectIdx], _pos, _rot, _parent));
    }

    public static void SpawnEffect(PhysicMaterial _surface, EffectsContainer _effects, Vector3 _pos, Quaternion _rot, Transform _parent = null)
    {
        if (_effects.getEffect(_surface) != null)
        {
            // Parenting keeps the world pose given by pos and rot; a null parent leaves the effect
            // at the scene root.
            Instantiate(_effects.getEffect(_surface), _pos, _rot).transform.SetParent(_parent, true);
        }
        else
        {
            print("no Effect Found " + _effects);
        }
    }

    public static void SpawnEffect(MaterialImpactContainer container, Vector3 _pos, Quaternion _rot, Transform _parent = null)
    {
        float rand = Random.value;
        // Scales a random value to an index: with 4 effects, 0.6 gives (int)2.4, which is 2.
        GameObject effect = container.ImpactEffects[(int)(rand * container.ImpactEffects.Length)];
        if (effect != null)
        {
            effect = Instantiate(effect, _pos, _rot);
            effect.transform.SetParent(_parent);
        }
        else
        {
            print("no Effect Found ");
        }
    }

    private void startSpawning()
    {
        StartCoroutine(SpawnList());
    }

    /// <summary>
    /// Drains the queue on the main thread, once a frame.
    /// </summary>
    private IEnumerator SpawnList()
    {
        while (true)
        {
            if (effectsToSpawn.Count != 0)
            {
                foreach (ImpactEffect E in effectsToSpawn)
                {
                    if (E.effects.getEffect(E.surface) != null)
                    {
                        // Each queued request picks its prefab here, on the coroutine's frame.
                        Instantiate(E.effects.getEffect(E.surface), E.pos, E.rot).transform.SetParent(E.parent);
                    }
                    else
                    {
                        print("no Effect Found " + E.effects);
                    }
                }
                // Every request queued so far is handled in one frame, then the queue starts
                // empty.
                effectsToSpawn = new List<ImpactEffect>();
            }
            yield return null;
        }
    }

    public static void SpawnAudio(AudioClip newClip)
    {
        // Makes a new GameObject named after the clip, holding an AudioSource and a SmartAudio
        // that is given that source; this method does not call Play itself.
        AudioSource source = new GameObject(newClip.name).AddComponent<AudioSource>();
        source.clip = newClip;
        var smartA = source.gameObject.AddComponent<SmartAudio>();
        smartA.audioSource = source;
    }
}
