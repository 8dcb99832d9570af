/*
 * Picks a random impact effect prefab by matching a physic material's name against per-material
 * containers, and lists every prefab so that Spawner can instantiate them all up front.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsContainer : MonoBehaviour
{
    [SerializeField]
    private MaterialImpactContainer[] EffectsByMaterial;

    public GameObject getEffect(PhysicMaterial _surface)
    {
        for (int i = 0; i < EffectsByMaterial.Length; i++)
        {
            // Matching is by substring and the first match wins, so container order matters: a
            // surface named "Metal (Instance)" matches a container named Metal.
            if (_surface && _surface.name.Contains(EffectsByMaterial[i].getMaterialName()))
            {
                return EffectsByMaterial[i].ImpactEffects[Random.Range(0, EffectsByMaterial[i].ImpactEffects.Length)];
            }
        }
        // A null or unmatched surface falls back to the first container, which must exist and hold
        // at least one effect.
        return EffectsByMaterial[0].ImpactEffects[Random.Range(0, EffectsByMaterial[0].ImpactEffects.Length)];

    }

    public List<GameObject> getAllEffects()
    {
        List<GameObject> allEffects = new List<GameObject>();
        for (int i = 0; i < EffectsByMaterial.Length; i++)
        {
            for (int u = 0; u < EffectsByMaterial[i].ImpactEffects.Length; u++)
            {
                allEffects.Add(EffectsByMaterial[i].ImpactEffects[u]);
            }
        }
        return allEffects;
    }
}
