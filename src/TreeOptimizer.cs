/*
 * Converts the terrain's tree instances into scene objects, groups them into a grid of static
 * cells with one LOD group each, and stops the terrain from drawing its own trees and foliage.
 * ExtractTrees first undoes any earlier extraction, so repeated calls replace the objects.
 * ResetTerrain deletes the extracted hierarchy and turns terrain tree drawing back on. The grid
 * divides the terrain's x and z size into GridSize cells.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(Terrain))]
public class TreeOptimizer : MonoBehaviour
{

	[SerializeField] private Terrain terrain;
	/// <summary>
	/// Root of the extracted trees; serialized so that a later extraction or ResetTerrain can still
	/// find it.
	/// </summary>
	[SerializeField] [HideInInspector] private Transform extractedTreeParent;

	public Vector2Int GridSize = new Vector2Int(10, 10);

	private void OnEnable()
	{
		terrain = GetComponent<Terrain>();
	}

	public void ExtractTrees()
	{
		if (extractedTreeParent != null)
		{
			ResetTerrain();
		}
		extractedTreeParent = new GameObject("TREES").transform;
		extractedTreeParent.transform.SetPositionAndRotation(this.transform.position, this.transform.rotation);
		terrain.drawTreesAndFoliage = false;
		var cells = new System.Collections.Generic.List<GameObject>[GridSize.x, GridSize.y];
		for (int x = 0; x < GridSize.x; x++)
		{
			for (int z = 0; z < GridSize.y; z++)
			{
				cells[x, z] = new System.Collections.Generic.List<GameObject>();
			}
		}
		TreeInstance[] instances = terrain.terrainData.treeInstances;
		for (int i = 0; i < instances.Length; i++)
		{
			TreeInstance instance = instances[i];
			// Instance positions are normalised to 0..1 across the terrain, so scaling by terrain
			// size gives a local point (0.5 on a 1000-unit terrain is 500); the rotation is in
			// radians and is converted to degrees.
			var newTree = GameObject.Instantiate(
				terrain.terrainData.treePrototypes[instance.prototypeIndex].prefab,
				transform.TransformPoint(Vector3.Scale(instance.position, terrain.terrainData.size)),
				Quaternion.Euler(transform.TransformDirection(0, instance.rotation * Mathf.Rad2Deg, 0)),
				extractedTreeParent);
			// Width scale is applied to both x and z.
			newTree.transform.localScale = new Vector3(instance.widthScale, instance.heightScale, instance.widthScale);
			// Maps the local position onto the grid. On a 10x10 grid over 1000 units, x=250 gives
			// cell 2. A tree at the far edge (x = size) gives index 10 and goes in the last cell.
			var gridpos = Vector2Int.FloorToInt(new Vector2(newTree.transform.localPosition.x * GridSize.x / terrain.terrainData.size.x, newTree.transform.localPosition.z * GridSize.y / terrain.terrainData.size.z));
			cells[Mathf.Min(gridpos.x, GridSize.x - 1), Mathf.Min(gridpos.y, GridSize.y - 1)].Add(newTree);
		}
		foreach (var cell in cells)
		{
			if (cell.Count != 0)
			{
				Transform cellParent = new GameObject("Cell").transform;
				cellParent.SetParent(extractedTreeParent);
				cellParent.gameObject.isStatic = true;
				var lodgroup = cellParent.gameObject.AddComponent<LODGroup>();

				// A freshly added LODGroup comes with Unity's default levels; their count sets how
				// many renderer lists are made, and levels 0 to 2 are set below.
				var lodRenderers = new System.Collections.Generic.List<Renderer>[lodgroup.GetLODs().Length];
				for (int i = 0; i < lodRenderers.Length; i++)
				{
					lodRenderers[i] = new System.Collections.Generic.List<Renderer>();
				}
				foreach (var tree in cell)
				{
					tree.transform.SetParent(cellParent);
					var treelod = tree.GetComponent<LODGroup>();
					if (treelod)
					{
						for (int i = 0; i < treelod.GetLODs().Length; i++)
						{
							var index = i;
							// Tree LOD levels beyond the cell's last level merge into that last
							// level: with three cell levels, a tree's level 4 renderers join level
							// 2.
							index = Mathf.Min(index, lodgroup.GetLODs().Length - 1);
							for (int j = 0; j < treelod.GetLODs()[i].renderers.Length; j++)
							{
								lodRenderers[index].Add(treelod.GetLODs()[i].renderers[j]);
							}
						}
					}
					// Removes each tree's own LOD group so only the cell group controls its
					// renderers.
					DestroyImmediate(treelod);
				}
				var lods = lodgroup.GetLODs();
				for (int i = 0; i < lods.Length; i++)
				{
					lods[i].renderers = lodRenderers[i].ToArray();
				}
				// Transition heights must fall from level to level; below the last level's 0.3 of
				// screen height the cell is culled.
				lods[0].screenRelativeTransitionHeight = 1;
				lods[1].screenRelativeTransitionHeight = 0.9f;
				lods[2].screenRelativeTransitionHeight = 0.3f;
				lodgroup.SetLODs(lods);
				lodgroup.animateCrossFading = true;
			}
		}
	}

	/// <summary>
	/// Requires an existing extraction root; with none, the dereference below throws.
	/// </summary>
	public void ResetTerrain()
	{
		terrain.drawTreesAndFoliage = true;
		DestroyImmediate(extractedTreeParent.gameObject);
	}

	public void MassPlaceTrees()
	{

	}
}
