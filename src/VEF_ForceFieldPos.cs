using UnityEngine;


public class VEF_ForceFieldPos : MonoBehaviour
{
    public RectTransform trackPoint;

    // Start is called before the first frame update
    void Start()
    {
        RaycastHit hit;
        // Puts the effect on the first collider under the UI point, using its position as screen
        // coordinates; if the ray hits nothing it stays put.
        if(Physics.Raycast(Camera.main.ScreenPointToRay(trackPoint.position),out hit))
        {
            transform.position = hit.point;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
