/*
 * Does nothing: its Start and Update are empty.
 */
using UnityEngine;

public class HintsManager : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
