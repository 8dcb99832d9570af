using UnityEngine;
using UnityEngine.AI;

public class animTester : MonoBehaviour
{
    #region Unity Functions
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Having OnAnimatorMove makes Unity hand root motion to this script, so the animator does not
    /// move the object.
    /// </summary>
    void OnAnimatorMove()
    {
        print("move");




    }
    #endregion

    #region Functions

  
    #endregion
}
