using UnityEngine;

public class TrackPos : MonoBehaviour
{
    public Transform target;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Copies position only, not rotation. target must be assigned.
        transform.position = target.position;
    }
}
