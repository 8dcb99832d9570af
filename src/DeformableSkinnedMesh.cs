/*
 * Dents a skinned mesh where it is hit and marks the hit on its material through shader decal
 * slots, then passes the hit on to the base damage handling. Start copies the shared mesh and,
 * through ConfigureDamageMesh, builds target positions that sit slightly inward along each vertex
 * normal. Each TakeDamageDeform then moves the vertices near the impact toward those targets and
 * assigns the edited copy back to the renderer. Deformation happens only when rInnerModel is set,
 * and it relies on Start having run first.
 */
using UnityEngine;

public class DeformableSkinnedMesh : DamageManager {

    [SerializeField]
    private float fDeformRadius = 0.02f;
    [SerializeField]
    private float fDeformStrength = 0.01f;

    [SerializeField]
    private GameObject rInnerModel;
    private Mesh modifiedMesh;
    private SkinnedMeshRenderer meshRenderer;
    private SkinnedMeshRenderer DamagedMeshRenderer;

    [SerializeField]
    private Mesh pushedMesh;
    Vector3[] pushedVerts;


    /// <summary>
    /// Decal UV positions already sent to the material; slot i matches the shader property _Decal
    /// followed by i.
    /// </summary>
    private Vector2[] ShaderDecalPositions = new Vector2[8]; 
    int ShaderDecalIndex = 0;

    
    void Start()
    {
        meshRenderer = GetComponent<SkinnedMeshRenderer>();

        if (rInnerModel != null) {
            rInnerModel.SetActive(false);
        }

        if(GetComponent<Renderer>())
        {
            mat = GetComponent<Renderer>().material;
            modifiedMesh = Instantiate(meshRenderer.sharedMesh);
            ConfigureDamageMesh();
        }
    }

    void AddShaderDecal(Vector4 _data) {
        // Only slots 0 to 6 are ever filled, because the check stops at Length - 1; later hits add
        // no decal.
        if (ShaderDecalIndex >= ShaderDecalPositions.Length - 1) return;
        ShaderDecalPositions[ShaderDecalIndex]= new Vector2(_data.x, _data.y);

        // A new hit within 0.05 UV of an earlier decal enlarges that decal instead of using a
        // slot: w grows by half and z doubles, so 0.2 becomes 0.4.
        for (int i =0; i < ShaderDecalIndex; i++)
        {
            if (Vector2.Distance(ShaderDecalPositions[ShaderDecalIndex], ShaderDecalPositions[i]) < 0.05f)
            {
                _data = mat.GetVector("_Decal"+i);
                _data.w *= 1.5f;
                _data.z *= 2;
                mat.SetVector("_Decal" + i, _data);
                return;
            }
        }


        mat.SetVector("_Decal"+ ShaderDecalIndex, _data);
        ShaderDecalIndex++;
      
    }


    public override void TakeDamageDeform(int _damage, float DeformMultipler, Vector3 _impact, Vector3 _direction, float _bleed = 1, bool _byPlayer = false)
    {
        if(rInnerModel != null)
        {
            rInnerModel.SetActive(true);
            Debug.DrawLine(_impact, _impact + _direction, Color.green, 1.0f);
            // The impact is moved into local space so it can be compared with the baked vertex
            // positions; the base still gets it in world space.
            Vector3 localImpact = this.transform.InverseTransformPoint(_impact);
            Mesh m = new Mesh();
            meshRenderer.BakeMesh(m);
            Vector3 [] verts = modifiedMesh.vertices;
            Vector3[] nverts = m.vertices;

            float distance = 0;
            float dentRadius = 0;
            // With the default radius of 0.02 and a multiplier of 2, every vertex within 0.04 of
            // the impact is dented.
            dentRadius = DeformMultipler * fDeformRadius;
            int index = 0;
            // Tracks the baked vertex nearest the impact so its UV can place the decal; if no
            // vertex is nearer than 99, index stays 0.
            float close = 99;
            for (int i = 0; i < nverts.Length; i++)
            {

                distance = Vector3.Distance(localImpact, nverts[i]);
                if (distance < close)
                {
                    close = distance;
                    index = i;
                }
                if (distance < dentRadius)
                {
                    // Each hit moves a vertex a quarter of the way per unit multiplier toward its
                    // pushed position (pushedVerts is filled at Start).
                    verts[i] += (pushedVerts[i] - verts[i]) * DeformMultipler *  0.25F * 1;
                }

            }
            Vector2 v = modifiedMesh.uv[index];
            if (DeformMultipler != 0)
            {
                AddShaderDecal(new Vector4(v.x, v.y, 0.2f, DeformMultipler * 0.01f));
            }
            modifiedMesh.vertices = verts;

            modifiedMesh.RecalculateBounds();
            modifiedMesh.RecalculateNormals();
            // The edited copy is assigned back so the renderer skins it instead of the original
            // shared mesh.
            meshRenderer.sharedMesh = modifiedMesh;

           
                } 
        base.TakeDamageDeform(_damage, DeformMultipler,_impact, _direction, _bleed, _byPlayer);

    }

    void ConfigureDamageMesh()
    {
        pushedMesh = Instantiate(meshRenderer.sharedMesh);
        pushedVerts = pushedMesh.vertices;
        Vector3[] normals = pushedMesh.normals;

        for (int i = 0; i < pushedVerts.Length; i++)
        {
            // Targets sit fDeformStrength * 0.5 inside the surface, which is 0.005 with the
            // default; while the multiplier is at most 4, repeated hits approach that depth
            // without passing it.
            pushedVerts[i] -= normals[i] * fDeformStrength * 0.5f;

            
        }
    }

    public void UpdateBound()
    {
        Bounds b = meshRenderer.localBounds;
        // Moves the bounds centre to the local position of RagdollRoot and keeps their size.
        b.center = RagdollRoot.transform.localPosition;
        meshRenderer.localBounds = b;
    }

    public override bool AllowSave()
    {
        return false;
    }
}
