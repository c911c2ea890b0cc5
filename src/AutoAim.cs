using UnityEngine;
/// <summary>
/// The Collider is required on this object; the aiming only needs BaseAI on a parent.
/// </summary>
[RequireComponent(typeof(Collider))]
public class AutoAim : MonoBehaviour
{
    BaseAI baseAI;
    // Start is called before the first frame update
    void Start()
    {
        // Found once, so the BaseAI must already be in the parents at Start; otherwise Update
        // throws.
        baseAI = GetComponentInParent<BaseAI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (baseAI.isInitTarget && baseAI.followTarget)
        {
            var dir = baseAI.target.transform.position - transform.position;
            // Flattening the direction turns the object only around the vertical axis, never
            // tilting it up or down.
            dir.y = 0;
            transform.forward = dir;
        }
    }
}
