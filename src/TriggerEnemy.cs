/*
 * Sits under an enemy and gives it the player as target on entering or staying in its trigger,
 * setting the flags BaseAI checks before chasing. With StaySetPlace it holds its start pose each
 * frame, so the trigger does not move with the enemy.
 */
using UnityEngine;

public class TriggerEnemy : MonoBehaviour
{
    public bool StaySetPlace;
    private Vector3 startPos;
    private Quaternion startRot;
    void Start()
    {
        startPos = transform.position;
        startRot = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (StaySetPlace)
        {
            transform.position = startPos;
            transform.rotation = startRot;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GetComponentInParent<BaseAI>().target = other.GetComponentInParent<CharacterCtr>();
            GetComponentInParent<BaseAI>().isInitTarget = true;
            GetComponentInParent<BaseAI>().followTarget = true;
        }
    }

    /// <summary>
    /// Sets followTarget again on each physics step the player stays inside, even after BaseAI has
    /// cleared it.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            GetComponentInParent<BaseAI>().target = other.GetComponentInParent<CharacterCtr>();
            GetComponentInParent<BaseAI>().isInitTarget = true;
            GetComponentInParent<BaseAI>().followTarget = true;
        }
    }
}
