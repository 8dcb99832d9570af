/*
 * An editor-time tool that copies collider, rigidbody and damage-joint setup from one character
 * hierarchy to another by matching child object names. CopyHitbox walks each collider under Source
 * and finds the same-named object under CopyTo. Where one is missing, it adds a scaled collider, a
 * rigidbody with the same mass and a new DamageableJoint. It then pairs each old joint with its
 * new one so the settings are copied with a re-resolved parent. The remaining methods act on the
 * CopyTo side only: they estimate joint masses from collider bounds, sum them, scale them, or
 * strip colliders together with their rigidbodies and joints.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class HitboxCopier : MonoBehaviour
{
    public Transform Source;
    public Transform CopyTo;

    /// <summary>
    /// Scales box sizes and all centres per axis; capsule and sphere radii and capsule heights use
    /// only the x component.
    /// </summary>
    public Vector3 Scale = Vector3.one;

    /// <summary>
    /// Filled in by MeasureWeight with the sum of fmass over CopyTo's joints.
    /// </summary>
    public float WeightOutput;
    /// <summary>
    /// Factor that MultiplyWeight applies to every joint's fmass under CopyTo.
    /// </summary>
    public float fMultiplyWeight = 1;

    public void EstimateWeights()
    {
        DamageableJoint[] ToJoints = CopyTo.GetComponentsInChildren<DamageableJoint>();

        foreach(var ToJoint in ToJoints)
        { 
            // Bounds are in world space, so the estimate follows the collider's scale, and extents
            // are half sizes: a 2x2x2 box gives 1x1x1 = 1.
            Vector3 extents = ToJoint.GetComponent<Collider>().bounds.extents;

            ToJoint.fmass = extents.x * extents.y * extents.z;
        }
    }

    public void MeasureWeight()
    {
        DamageableJoint[] ToJoints = CopyTo.GetComponentsInChildren<DamageableJoint>();

        float weight = 0;

        foreach (var ToJoint in ToJoints)
        {
            weight += ToJoint.fmass;
        }

        WeightOutput = weight;

        print("weight: "  + WeightOutput);
    }

    public void MultiplyWeight()
    {
        DamageableJoint[] ToJoints = CopyTo.GetComponentsInChildren<DamageableJoint>();

        foreach (var ToJoint in ToJoints)
        {
            ToJoint.fmass *= fMultiplyWeight;
        }
    }

    public void ClearAll()
    {
        Collider[] ToColliders = CopyTo.GetComponentsInChildren<Collider>();

        for (int i = 0; i < ToColliders.Length; i++)
        {
            // The transform is read before DestroyImmediate, because the destroyed collider can no
            // longer supply it.
            Transform ToT = ToColliders[i].transform;
            DestroyImmediate(ToColliders[i]);

            if (ToT.GetComponent<Rigidbody>())
            {
                DestroyImmediate(ToT.GetComponent<Rigidbody>());
            }
            if (ToT.GetComponent<DamageableJoint>())
            {
                DestroyImmediate(ToT.GetComponent<DamageableJoint>());
            }
        }
    }

    public void CopyHitbox()
    {
        Collider[] FromColliders = Source.GetComponentsInChildren<Collider>();

        List<DamageableJoint> ToJoints = new List<DamageableJoint>();
        List<DamageableJoint> FromJoints = new List<DamageableJoint>();

        for (int i = 0; i < FromColliders.Length; i++)
        {
            Transform FromT = FromColliders[i].transform;
            string name = FromT.gameObject.name;

            // Matching is by name alone and depth-first, so with duplicate names under CopyTo the
            // first match takes every copy.
            Transform To = SearchForGO(CopyTo, name);
            
            if (To == null)
            {
                print("not Found " + name);
                continue;
            }

            // A collider already on the target is left unchanged; only missing ones are created.
            if (To.GetComponent<Collider>() == null)
            {
                if (FromColliders[i] is BoxCollider)
                {
                    BoxCollider TooBC = To.gameObject.AddComponent<BoxCollider>();

                    BoxCollider BC = ((BoxCollider)FromColliders[i]);

                    TooBC.size = Vector3.Scale(BC.size, Scale);
                    TooBC.center = Vector3.Scale(BC.center, Scale);
                }
                if (FromColliders[i] is CapsuleCollider)
                {
                    CapsuleCollider TooBC = To.gameObject.AddComponent<CapsuleCollider>();

                    CapsuleCollider BC = ((CapsuleCollider)FromColliders[i]);

                    // Only Scale.x applies here; for example, radius 0.1 with Scale.x 2 gives 0.2.
                    TooBC.radius = BC.radius * Scale.x;
                    TooBC.center = Vector3.Scale(BC.center, Scale);
                    TooBC.height = BC.height * Scale.x;
                    TooBC.direction = BC.direction;

                }
                if (FromColliders[i] is SphereCollider)
                {
                    SphereCollider TooBC = To.gameObject.AddComponent<SphereCollider>();

                    SphereCollider BC = ((SphereCollider)FromColliders[i]);

                    TooBC.radius = BC.radius * Scale.x;
                    TooBC.center = Vector3.Scale(BC.center, Scale);
                }
            }
            // Only the mass is copied; the new rigidbody keeps Unity's defaults for everything
            // else.
            if (FromT.gameObject.GetComponent<Rigidbody>() && To.gameObject.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rigidbody = To.gameObject.AddComponent<Rigidbody>();

                Rigidbody rb = FromT.gameObject.GetComponent<Rigidbody>();

                rigidbody.mass = rb.mass;
            }
            // Only joints created here are paired and configured; a DamageableJoint already on the
            // target is not updated.
            if (FromT.gameObject.GetComponent<DamageableJoint>() && To.gameObject.GetComponent<DamageableJoint>() == null)
            {
                DamageableJoint newDj = To.gameObject.AddComponent<DamageableJoint>();

                DamageableJoint dj = FromT.gameObject.GetComponent<DamageableJoint>();

                // Both lists grow together, so index i pairs a new joint with its source joint.
                ToJoints.Add(newDj);
                FromJoints.Add(dj);
            }

        }

        DamageManager newDm = CopyTo.GetComponentInChildren<DamageManager>();
        Character newC = CopyTo.GetComponentInChildren<Character>();

        // The pairing step needs both components under CopyTo. Without them, the colliders and
        // rigidbodies added above remain, but no joint settings are copied.
        if (newDm == null || newC == null)
        {
            Debug.LogError("Add DeformableMeshManager or ParentCharacter");
            return;
        }

        print("OldJ " + FromJoints.Count + "NewJ " + ToJoints.Count);
        for (int i = 0; i < FromJoints.Count; i++)
        {
            DamageableJoint ToJoint = ToJoints[i];
            DamageableJoint dj = FromJoints[i];

            DamageableJoint dj_parent = null;

            if (FromJoints[i].parentJoint)
            {
                string parentName = FromJoints[i].parentJoint.gameObject.name;
                // The parent is looked up by name under CopyTo; a missing object or one without a
                // DamageableJoint yields null.
                dj_parent = SearchForGO(CopyTo, parentName)?.GetComponent<DamageableJoint>();
            }

            // Called on the source joint, with the new joint as the target of the copy.
            dj.CopyVarsToJoint(newDm, newC, dj_parent, ToJoint, Scale);
        }
    }

    /// <summary>
    /// Points every DamageableJoint under CopyTo at the DeformableSkinnedMesh found there.
    /// </summary>
    private void ConfigureRig()
    {
        DeformableSkinnedMesh newDm = CopyTo.GetComponentInChildren<DeformableSkinnedMesh>();

        DamageableJoint[] damageableJoints = CopyTo.GetComponentsInChildren<DamageableJoint>();

        foreach (var dj in damageableJoints)
        {
            dj.parentDamageMangager = newDm;
        }
    }

    /// <summary>
    /// Depth-first, pre-order search of descendants only, so parent itself is never compared.
    /// Returns null when nothing matches.
    /// </summary>
    public static Transform SearchForGO(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform t = parent.GetChild(i);

            if (name.Equals(t.name))
            {
                return t;
            }

            Transform found = SearchForGO(t, name);

            if (found)
            {
                return found;
            }
        }

        return null;
    }
    public static T[] SearchForComponent<T>(Transform parent)
    {
        return parent.GetComponentsInChildren<T>();
    }

    private void Create()
    {
    }
}
