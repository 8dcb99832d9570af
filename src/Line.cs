using UnityEngine;
[ExecuteInEditMode]
public class Line : MonoBehaviour
{
    public Transform Target;
    public Transform Mesh;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        Mesh.LookAt(Target);
        Mesh.localScale= new Vector3(0.1f,0.1f,(Mesh.position - Target.position).magnitude);
    }
}
