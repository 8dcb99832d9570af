/*
 * Runs in the editor as well, placing the outgoing line each frame as the reflection of the
 * incoming line off the wall line.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LineManager : MonoBehaviour
{

    [SerializeField]
    private Line ReflectIn, ReflectWall, ReflectOut;

    private Vector3 InVector, Wall, OutVector;

    void Start()
    {

    }

    void Update()
    {
        Wall = ReflectWall.Mesh.position - ReflectWall.Target.position;
        InVector = ReflectIn.Target.position - ReflectIn.Mesh.position;
        // The wall vector serves as the reflection normal, so the outgoing line bounces off a
        // plane perpendicular to it.
        OutVector = Vector3.Reflect(InVector, Wall.normalized);
        // The outgoing line starts where the incoming line ends.
        ReflectOut.Mesh.position = ReflectIn.Target.position;
        ReflectOut.Target.position = ReflectOut.Mesh.position + OutVector;
    }
}
