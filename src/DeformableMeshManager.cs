/*
 * Declares a subclass of DeformableSkinnedMesh with no members of its own.
 */
using UnityEngine;

public class DeformableMeshManager : DeformableSkinnedMesh
 {
    

}
