/*
 * Keeps this object 0.98 units above its parent and turns its forward axis away from the main
 * camera, redoing this on Awake, on enable and every frame.
 */
using UnityEngine;

public class LookToCam : MonoBehaviour
{
    Quaternion rot;
    private void Awake()
    {
        transform.position = transform.parent.position + Vector3.up * 0.98f;
        // Looking at the point mirrored through this position aims forward along the
        // camera-to-object direction.
        transform.LookAt(transform.position + transform.position - Camera.main.transform.position);
    }
    // Update is called once per frame
    void Update()
    {
        transform.position = transform.parent.position + Vector3.up * 0.98f;
        transform.LookAt(transform.position + transform.position - Camera.main.transform.position);
    }

    private void OnEnable()
    {
        transform.position = transform.parent.position + Vector3.up * 0.98f;
        transform.LookAt(transform.position + transform.position - Camera.main.transform.position);
    }
}
