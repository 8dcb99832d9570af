using UnityEngine;

public class TimeScaler : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.mouseScrollDelta.y != 0)
        {
            // Each scroll notch changes time scale by 0.1, with no limits.
            Time.timeScale += Input.mouseScrollDelta.y * 0.1f;
        }
    }
}
