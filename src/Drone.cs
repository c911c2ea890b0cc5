using UnityEngine;

public class Drone : MonoBehaviour
{
    public Transform gunequip;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    public float gunshipSpeed;

    // Update is called once per frame
    void Update()
    {
        transform.position += transform.forward * gunshipSpeed * Time.deltaTime;
    }
}
