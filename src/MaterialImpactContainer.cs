/*
 * Holds impact effect prefabs for one physic material; its name is the key EffectsContainer
 * matches surfaces against.
 */
using UnityEngine;

public class MaterialImpactContainer : MonoBehaviour
{
    public PhysicMaterial ImpactMaterial;

    [HideInInspector]
    public string MaterialName;

    [SerializeField]
    public GameObject[] ImpactEffects;

    public string getMaterialName()
    {
        if (ImpactMaterial != null)
            return ImpactMaterial.name;
        // With no material assigned, the key is Default.
        return "Default";
    }

    public PhysicMaterial getMaterial() { return ImpactMaterial; }
}
