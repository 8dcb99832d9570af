/*
 * Replaces a spawned copy of a prefab with a fresh one at a recorded offset and rotation.
 */
using UnityEngine;

public class Respawner : MonoBehaviour {
    public GameObject m_prefab;
    public GameObject r_spawnedPrefab;

    public Vector3 v_SpawnOffset = Vector3.zero;
    public Quaternion q_Rotation = Quaternion.identity;

    void OnValidate()
    {
        if (!r_spawnedPrefab)
            return;

        // The position is kept relative to the respawner, while the rotation is stored in world
        // space.
        v_SpawnOffset = this.transform.InverseTransformPoint(r_spawnedPrefab.transform.position);
        q_Rotation = r_spawnedPrefab.transform.rotation;
    }

    public void Respawn()
    {
        // The previous copy is destroyed first, so each call replaces it.
        if (r_spawnedPrefab)
            Destroy(r_spawnedPrefab);
        r_spawnedPrefab = Instantiate<GameObject>(m_prefab, this.transform.TransformPoint(v_SpawnOffset), q_Rotation);
    }
}
