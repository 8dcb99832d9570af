/*
 * Builds a breakable beam out of a segment renderer and optional end caps held as children, both
 * in the editor and at play time, and splits it in two when a projectile hits it. EditorSetup
 * wipes and rebuilds the children from the serialized Length, radius, offset and bBreaks values.
 * Start runs it again, places the segment at offset and, if flagged, adds a Rigidbody. A hit turns
 * the impact point into a position along the beam, shortens this beam to the part below it and
 * clones the beam for the part above, both getting a cap at the break.
 */
using UnityEngine;
[ExecuteInEditMode]
public class DestructibleBeam : MonoBehaviour, IDamageable<int>
{

    [SerializeField]
    Renderer pr_Segment;
    [SerializeField]
    Renderer[] pr_EndCaps;
    [SerializeField]
    float Length = 1;
    [SerializeField]
    float radius = 1;

    [SerializeField]
    float minLength = 0.5f;
    [SerializeField]
    float WeightScale = 1f;
    /// <summary>
    /// Index 0 asks for a cap at the lower end (offset) and index 1 for one at the upper end
    /// (offset + Length); AddBreakCaps reads them.
    /// </summary>
    public bool[] bBreaks = new bool[2];
    Renderer[] rBreaks = new Renderer[2];
    Renderer r_Segment;
    [SerializeField]
    public float offset = 0;
    public bool bHasRigidBody = false;
    [SerializeField]
       float BreakGap;


    [SerializeField]
    float[] fixedPoints;

    [SerializeField]
    Rigidbody rbody;
    public float lastBreak;
    //* Spawn Objects for editor Preview
    private void OnEnable()
    {
        EditorSetup();

    }

    void EditorSetup()
    {
        // Removes every child (previous segment and caps) before rebuilding, so re-enabling in the
        // editor never stacks duplicates. Backwards, as each removal shifts the later children down.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        if (pr_Segment == null) { return; }
        r_Segment = Instantiate(pr_Segment, transform.position, transform.rotation, transform);

    
        r_Segment.transform.localScale = new Vector3(radius, Length, radius);

        r_Segment.gameObject.AddComponent<DamagebleSubObject>().parent = this;
         AddBreakCaps();


    }

    void Start()
    {
        EditorSetup();
        SetOffset(offset);
        if (bHasRigidBody)
        {
            AddRigidBody();
        }
        // In play mode the segment's x and z scale are replaced by the beam transform's own scale,
        // and its texture is rescaled to Length.
        if (Application.isPlaying)
        {
            SetLength();
            print("inEdit");
        }
    }

    void AddBreakCaps()
    {
        if(bBreaks[0])
        {
            if (rBreaks[0] != null)
            {
                Destroy(rBreaks[0].gameObject);
            }
            rBreaks[0] = SpawnEndCap(offset);
            // The lower cap is turned half a turn so it points the opposite way to the upper cap.
            rBreaks[0].transform.Rotate(transform.right, 180);
          
        }
        if (bBreaks[1])
        {
            if (rBreaks[1] != null)
            {
                Destroy(rBreaks[1].gameObject);
            }
            rBreaks[1] = SpawnEndCap(offset + Length);
        }

    }

    Renderer SpawnEndCap(float _pos)
    {
        // Picks one cap prefab at random (the int Random.Range excludes its upper bound) and
        // places it _pos units along the beam's up axis in world space.
        return Instantiate(pr_EndCaps[Random.Range(0, pr_EndCaps.Length)], transform.position + transform.up * _pos, transform.rotation, transform);
    }

    void SetLength()
    {
        SetLength(Length);
    }

    void SetLength(float _length)
    {
        Length = _length;
        r_Segment.transform.localScale = new Vector3(transform.localScale.x, _length, transform.localScale.z);
        r_Segment.material.mainTextureScale = new Vector2(r_Segment.material.mainTextureScale.y, _length);

    }

    void SetOffset(float _val)
    {
        offset = _val;
        // Offset is in scaled units, so it is multiplied by the transform's y scale to place the
        // segment.
        r_Segment.transform.localPosition = Vector3.zero + Vector3.up * offset*transform.localScale.y;
    }

    void BreakBeam(float breakPoint)
    {
        print(breakPoint);
        lastBreak = Time.time;
        // Instantiate copies the whole object with its serialized fields; the clone's Start runs
        // after this method and rebuilds its children from the values set below.
        DestructibleBeam _b = Instantiate(this);
        // The upper part runs from the gap to this part's top (offset + Length). Example: offset 0,
        // Length 4, breakPoint 2.5, BreakGap 0.1 gives the clone Length 1.4 at offset 2.6.
        _b.Length = offset + Length - breakPoint - BreakGap;
        _b.offset = breakPoint + BreakGap;
        _b.bHasRigidBody = true;
        _b.bBreaks[0] = true;

        // This part keeps the lower piece: with the numbers above it gets Length 2.4 (2.5 - 0.1 -
        // 0), leaving a 0.2 gap between the two parts.
        SetLength(breakPoint - BreakGap - offset);
        bBreaks[1] = true;


        AddBreakCaps();
    }

    void AddRigidBody()
    {
        if (rbody != null) { return; }

        rbody = gameObject.AddComponent<Rigidbody>();
        // Mass scales with the transform's y scale; an rbody already set means no second Rigidbody
        // is added.
        rbody.mass = transform.localScale.y * WeightScale;

    }

    public void TakeDamage(int _damage, int _force = 0)
    {
    }

    public void TakeDamage(ProjectileHit _hit)
    {
        // Allows at most one break per 0.2 seconds, however many hits arrive.
        if (Time.time- lastBreak>0.2f)
        {
            // The hit's local y times the y scale gives the break position in the same scaled
            // units as offset and Length.
            BreakBeam(transform.InverseTransformPoint(_hit.vPoint).y*transform.localScale.y);
        }
        Spawner.SpawnEffect(null, 0, _hit.vPoint,Quaternion.LookRotation(_hit.vNormal));
        TakeDamage(_hit.iDamage);
    }

    public Character GetParentCharacter()
    {
        return null;
    }

 

    public Transform GetTransform()
    {
        return transform;
    }
}
