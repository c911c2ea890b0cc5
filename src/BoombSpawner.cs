/*
 * Pools the bombs under child 1 and, on a repeating timer, drops one at a random point inside a
 * random box under child 0, showing a ground warning with child 2. A slot is marked enabled on
 * spawn, and Update clears that mark once the bomb's rigidbody turns kinematic, as Boomb does on
 * explosion, which frees the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoomData
{
    public Transform transform;
    public Rigidbody rigi;
    /// <summary>
    /// True while the bomb is live; SetFighter only takes slots where it is false.
    /// </summary>
    public bool enable;
}

public class BoombSpawner : MonoSingleton<BoombSpawner>
{
    public List<BoomData> Fighters = new List<BoomData>();
    public AudioClip airWARN;


    public LayerMask mask;
    public float spawnInterval;
    private Vector3 hitpoint;
    private void Start()
    {
        for (int i = 0; i < transform.GetChild(1).childCount; i++)
        {
            BoomData f = new BoomData();
            f.transform = transform.GetChild(1).GetChild(i);
            f.rigi = f.transform.GetComponent<Rigidbody>();
            f.enable = false;
            Fighters.Add(f);
        }

        // Both the first delay and the period are spawnInterval divided by
        // ConstData.totalSppedEasy, so a larger divisor spawns faster.
        InvokeRepeating("AutoSpwanBoom", spawnInterval / ConstData.totalSppedEasy, spawnInterval / ConstData.totalSppedEasy);
    }

    private void Update()
    {
        foreach (var f in Fighters)
        {
            if (!f.rigi.isKinematic && f.enable)
            {
                f.transform.gameObject.SetActive(true);
            }
            else
            {
                f.enable = false;
            }
        }
    }

    public void AutoSpwanBoom()
    {
        var trans = transform.GetChild(0).GetChild(Random.Range(0, transform.GetChild(0).childCount));
        Vector3 destination = trans.position;
        // Offsets are whole numbers: the half sizes are truncated and integer Random.Range
        // excludes its upper bound, so a box 5 wide gives offsets from -2 to 1.
        destination += trans.right * Random.Range(-(int)(trans.GetComponent<BoxCollider>().size.x * 0.5f), (int)(trans.GetComponent<BoxCollider>().size.x * 0.5f));
        destination += trans.forward * Random.Range(-(int)(trans.GetComponent<BoxCollider>().size.z * 0.5f), (int)(trans.GetComponent<BoxCollider>().size.z * 0.5f));

        SetFighter(destination);
    }

    /// <summary>
    /// Takes the first free slot, resets it with a random heading of 0 to 359 degrees and a tilt of
    /// 5 to 29, and marks it enabled; with no free slot nothing spawns.
    /// </summary>
    public void SetFighter(Vector3 pos)
    {
        foreach (var f in Fighters)
        {
            if (!f.enable)
            {
                f.transform.GetComponent<CapsuleCollider>().enabled = true;
                f.transform.GetComponent<Rigidbody>().isKinematic = false;
                f.transform.GetComponent<MeshRenderer>().enabled = true;
                f.transform.position = pos;
                Vector3 rot = new Vector3(0, 0, 0);
                rot.y = Random.Range(0, 360);
                rot.x = Random.Range(5, 30);
                f.transform.localEulerAngles = rot;
                f.rigi.velocity = Vector3.zero;
                f.enable = true;

                //Show warningLine;
                Debug.DrawRay(pos, Vector3.down * 50, Color.red,2);
                // Warns only when a surface on mask lies within 50 below; the line starts at zero
                // length and showWarning raises it 25 up after 0.5 s.
                if (Physics.Raycast(pos, Vector3.down,out RaycastHit hit,50,mask))
                {
                    hitpoint = hit.point;
                    transform.GetChild(2).GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
                    transform.GetChild(2).position = hitpoint;
                    transform.GetChild(2).GetComponentInChildren<ParticleSystem>().Play();
                    transform.GetChild(2).GetComponent<AudioSource>().PlayOneShot(airWARN);
                    StartCoroutine("showWarning");
                }
                break;
            }
        }
    }

    IEnumerator showWarning()
    {
        yield return new WaitForSeconds(0.5f);
        transform.GetChild(2).GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 25, 0));
    }
}
