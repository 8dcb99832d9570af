/*
 * An edit-mode tool that either copies a terrain's prototypes into serialized lists or writes
 * those lists back. It runs once each time the component is enabled while Activated is set and a
 * terrain is assigned. With bRead on, Read fills the tree prefabs, detail prototype objects and
 * texture layers from the terrain data. With it off, Setup rebuilds the tree and splat prototypes
 * from the lists and refreshes the terrain. Detail objects are only read and never written back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;


[ExecuteInEditMode]
public class TerrainSetup : MonoBehaviour
{
    [SerializeField] private bool Activated;
    [SerializeField] private Terrain terrain;
    /// <summary>
    /// Chooses the direction: true reads from the terrain, false writes to it.
    /// </summary>
    [SerializeField] bool bRead = true;

    [SerializeField] private List<GameObject> Trees = new List<GameObject>();

    [SerializeField] private List<GameObject> DetailObjects = new List<GameObject>();

    /// <summary>
    /// Overwritten by both Read and Setup.
    /// </summary>
    [SerializeField] public TreePrototype[] TreePrototypes;

    [SerializeField] public Texture2D[] textures;
    public Texture2D[] normalMaps;
    /// <summary>
    /// textures, normalMaps and tileSizes are parallel arrays with one entry per terrain texture
    /// layer.
    /// </summary>
    [SerializeField] public Vector2[] tileSizes;
    private void OnEnable()
    {
        if (Activated && terrain)
        {
            if (bRead)
            {
                Read();
            }
            else
            {
                Setup();
            }
        }
    }

    private void Read()
    {
        TreePrototypes = terrain.terrainData.treePrototypes;
        // Detail prototypes go to their own list, DetailObjects.
        Trees.Clear();
        for (int i = 0; i < TreePrototypes.Length; i++)
        {
            Trees.Add(TreePrototypes[i].prefab);
        }

        DetailPrototype[] detailProtoTypes = terrain.terrainData.detailPrototypes;
        print(detailProtoTypes.Length);
        DetailObjects.Clear();
        for (int i = 0; i < detailProtoTypes.Length; i++)
        {
            DetailObjects.Add(detailProtoTypes[i].prototype);
        }

        SplatPrototype [] splatProtoTypes = terrain.terrainData.splatPrototypes;

        textures = new Texture2D[splatProtoTypes.Length];
        normalMaps = new Texture2D[splatProtoTypes.Length];
        tileSizes = new Vector2[splatProtoTypes.Length];

        for (int i = 0; i < splatProtoTypes.Length; i++)
        {
            textures[i] = splatProtoTypes[i].texture;
            normalMaps[i] = splatProtoTypes[i].normalMap;
            tileSizes[i] = splatProtoTypes[i].tileSize;
        }
    }

    private void Setup()
    {
        print("Setup");
        // Prototypes built here carry only the prefab and a bend factor of 1; other tree settings
        // read earlier are not carried over.
        TreePrototypes = new TreePrototype[Trees.Count];

        for (int i = 0; i < Trees.Count; i++)
        {
            TreePrototype TP = new TreePrototype();
            TP.bendFactor = 1;
            TP.prefab = Trees[i];

            TreePrototypes[i] = TP;
        }

        terrain.terrainData.treePrototypes = TreePrototypes;

        // The array is sized by textures, so normalMaps and tileSizes need at least as many
        // entries or the loop throws.
        SplatPrototype[] splatPrototypes = new SplatPrototype[textures.Length];

        for(int i = 0; i < textures.Length; i++)
        {
            SplatPrototype sp = new SplatPrototype();
            sp.texture = textures[i];
            sp.normalMap = normalMaps[i];
            sp.tileSize = tileSizes[i];
            splatPrototypes[i] = sp;
        }

        terrain.terrainData.splatPrototypes = splatPrototypes;

        // Runs after both arrays are assigned, so the terrain picks up the new prototypes.
        terrain.terrainData.RefreshPrototypes();
    }
}
