/*
 * Turns the object once, at start, toward the main camera's position.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        Vector3 cameraPos = Camera.main.transform.position;
        transform.LookAt(cameraPos);
    }
}
