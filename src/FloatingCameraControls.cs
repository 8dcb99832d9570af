/*
 * Free-fly camera. Each frame it moves along the root's right axis and the first child's forward
 * axis at 50 units per second, yaws the root and pitches the child from the mouse, reloads the
 * scene on R, and adds scroll input to the global time scale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FloatingCameraControls : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        transform.position += transform.right * Input.GetAxis("MoveHorizontal") * 50 * Time.deltaTime;
        // Moving along the pitched child's forward axis lets vertical input climb or dive toward
        // where the view points.
        transform.position += transform.GetChild(0).forward * Input.GetAxis("MoveVertical") * 50 * Time.deltaTime;

        transform.GetChild(0).Rotate(Vector3.right, -Input.GetAxis("Mouse Y"));
        transform.Rotate(Vector3.up, Input.GetAxis("Mouse X"));

        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        { 
            Time.timeScale += Input.GetAxis("Mouse ScrollWheel");
        }
    }
}
