/*
 * Turns particle hits into damage: the player takes a hit, and another AI dies, boomers by
 * explosion and the rest normally.
 */
using UnityEngine;

public class ParticleFireDamage : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnParticleCollision(GameObject other)
    {
        Debug.Log("+++",other);
        if (other.tag == "Player")
        {
            other.GetComponentInParent<CharacterCtr>().getHit();
        }
        else if (other.tag == "AI")
        {
            // Skips the firing enemy's own body.
            if (other != GetComponentInParent<BaseAI>().gameObject)
            {
                BaseAI ai = other.GetComponent<BaseAI>();
                if (ai.type == AIType.boomers)
                {
                    ai.ExplosiveDie();
                }
                else
                {
                    ai.NormalDie();
                }
            }
        }
    }
}
