/*
 * Dents the object's mesh where it is hit. TakeDamage moves the hit point into local space and
 * pulls every vertex within a damage-scaled radius part of the way toward it. It then writes the
 * vertices back and recomputes bounds and normals. Reading MeshFilter.mesh gives this object its
 * own mesh copy, so other objects sharing the asset stay unchanged.
 */
using System;
using UnityEngine;

public class DeformableObject : DestructibleObject,IDamageable<int>
{
    //just some basic deform example

    [SerializeField] float fDeformRadius = 0.02f;
    [SerializeField] float fDeformStrength = 0.01f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void TakeDamage(int _damage, Vector3 _impact){
        //convert to local space
        _impact = transform.InverseTransformPoint(_impact);

        //copy
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] v = mesh.vertices;
        int[] iTris = new int[mesh.vertices.Length];

        //affected vertexes
        float fDist =  0;
        float fRadius = 0;
        // Every vertex is checked on each hit, so the cost grows with vertex count.
        for (int i = 0; i < v.Length; i++)
        {
            fDist = Vector3.Distance(_impact, v[i]);
            // Dividing by scale.x keeps the radius in world units under uniform scale: damage 10,
            // fDeformRadius 0.02 and scale 2 give 0.1 local, which is 0.2 in the world.
            fRadius = _damage * fDeformRadius * 1 /  transform.lossyScale.x;

            if(fDist < fRadius){
                // Each affected vertex moves a fixed fraction of its gap to the impact; with
                // fDeformStrength 0.01 and scale 2, a vertex 0.08 away moves 0.0004.
                v[i] = v[i] + (_impact - v[i]) * fDeformStrength * 1 / transform.lossyScale.x;
            }
        }

        //save back
        mesh.vertices = v;
        
        
        // Without these, culling and lighting would still use the undented shape.
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    void CutMesh (int _damage, Vector3 _impact) {
        //convert to local space
        _impact = transform.InverseTransformPoint(_impact);

        //copy
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] v = mesh.vertices;
        Vector3[] n = mesh.normals;
        int[] tris = mesh.triangles;
        print(v.Length + "norm: " + n.Length + "tri: "+ tris.Length);


        int[] iTris = new int[mesh.vertices.Length];


        //affected vertexes
        float fDist =  0;
        float fRadius = 0;
        int vertCut = -1;

        for (int i = 0; i < v.Length; i++)
        {
            fDist = Vector3.Distance(_impact, v[i]);
            fRadius = _damage * fDeformRadius * 1 /  transform.lossyScale.x;
            if(fDist < fRadius && UnityEngine.Random.value < fRadius/fDist*0.7f-0.05f ){
                vertCut = i;
                break;
            }
        }

        // remove vertices from the mesh
        Vector3[] verts = new Vector3[v.Length-10];
        Vector3[] norms = new Vector3[v.Length-10];
        int[] trisNew = new int[tris.Length];
        for (int j = 0 ; j < v.Length-vertCut ; j++) {
            verts[j] = v[j];
            norms[j] = n[j];
        }
        for (int j = v.Length - vertCut ; j < verts.Length ; j++) {
            verts[j] = v[j+10];
            norms[j] = n[j+10];
        }
        trisNew = tris;

        //save back
        mesh.vertices = verts;
        mesh.normals = norms;
        mesh.triangles = trisNew;
        
        
        
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();
    }

    public override Transform GetTransform () {
        return transform;
    }
}
