/*
 * Component whose Start and Update are empty, so adding it gives no behaviour of its own.
 */
using UnityEngine;

public class InventoryItem : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
