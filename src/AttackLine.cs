using UnityEngine;

public class AttackLine : MonoBehaviour
{
    private RaycastHit info;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Debug.DrawRay(transform.position, -transform.up * 25, Color.red);
        // Beam reaches 25 m straight down from the drone and hurts the player every frame it
        // touches.
        if (Physics.Raycast(transform.position, -transform.up, out info, 25))
        {
            if (info.transform.tag == "Player")
            {
                info.transform.GetComponentInParent<CharacterCtr>().getHit();
            }
        }
    }
}
