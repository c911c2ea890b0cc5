/*
 * A pooled falling bomb that explodes when it falls out of the level, on contact or, for some,
 * after a timeout. Its blast hits the player and AI within 2 m and, 0.2 s later, sets off live
 * bombs of its spawner that lie within 2 m. A roll in Start sets its behaviour: above 0.8 only the
 * player sets it off, otherwise the ground or the player, and above 0.75 a 20 s fuse also runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boomb : MonoBehaviour
{
    public AudioClip ads;
    private float randomUnEx;
    private float timer;
    void Start()
    {
        // Example: 0.9 ignores the ground and has the fuse, 0.78 explodes on the ground and has
        // the fuse, 0.5 explodes on the ground only.
        randomUnEx = Random.Range(0f,1f);
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y < -15)
        {
            Expolisive();
        }

        // Counts only while the bomb is live; kinematic means idle in the pool or exploded.
        if (randomUnEx > 0.75f && !GetComponent<Rigidbody>().isKinematic)
        {
            timer += Time.deltaTime;
            if (timer > 20)
            {
                Expolisive();
                timer = 0;
            }
        }
    }


    private void OnCollisionEnter(Collision collision)
    {
        if (randomUnEx > 0.8f)
        {
            if (collision.transform.tag == "Player")
            {
                Expolisive();
            }
        }
        else
        {
            if (collision.transform.tag == "Ground" || collision.transform.tag == "Player")
            {
                Expolisive();
            }
        }
    }

    /// <summary>
    /// Kinematic marks an idle or spent bomb, so repeat calls do nothing; turning it kinematic
    /// below is also what frees the slot in BoombSpawner.
    /// </summary>
    public void Expolisive()
    {
        if (GetComponent<Rigidbody>().isKinematic)
        {
            return;
        }
        GetComponent<AudioSource>().PlayOneShot(ads);
        GetComponentInChildren<ParticleSystem>().Play();
        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<MeshRenderer>().enabled = false;

        var player = GameObject.FindGameObjectWithTag("Player").GetComponentInParent<CharacterCtr>();
        if (Vector3.Distance(transform.position, player.transform.position) < 2f)
        {
            player.getHit(transform.position,300);
        }

        var finds = GameObject.FindGameObjectsWithTag("AI");
        foreach (var find in finds)
        {
            BaseAI ai = find.GetComponent<BaseAI>();
            if (!ai.dead && Vector3.Distance(find.transform.position, transform.position) < 2f)
            {
                if (ai.type == AIType.boomers)
                {
                    ai.DelayExplosiveDie(0.2f);
                }
                else
                {
                    ai.NormalDie();
                }
            }
        }


        StartCoroutine("delayCheckAround");

    }

    /// <summary>
    /// After 0.2 s, sets off enabled spawner bombs within 2 m; the kinematic guard turns the call
    /// on itself into a no-op.
    /// </summary>
    IEnumerator delayCheckAround()
    {
        yield return new WaitForSeconds(0.2f);

        var bombs = GetComponentInParent<BoombSpawner>().Fighters;
        foreach (var f in bombs)
        {
            if (f.enable && Vector3.Distance(f.transform.position, transform.position) < 2f)
            {
                f.transform.GetComponent<Boomb>().Expolisive();
            }
        }
    }
}
