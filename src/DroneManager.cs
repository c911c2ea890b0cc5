/*
 * Pools the flyers under child 1 and, on a repeating timer, places one at a random point across
 * the width of a random box under child 0, facing that box's forward. Update fades an active flyer
 * in, counts down its stay time, then fades it out over one second and deactivates it. A slot is
 * reused only after its fade-out ends.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FighterData
{
    public Transform transform;
    public float startTime;
    public float stayTime;
    public bool enable;
    /// <summary>
    /// Fade-out time left; SetFighter skips the slot while it is positive.
    /// </summary>
    public float disShowTimer;
}

public class DroneManager : MonoBehaviour
{
    public List<FighterData> Fighters = new List<FighterData>();

    public float stayTime;
    public float spawnInterval;
    private void Start()
    {
        for (int i = 0; i < transform.GetChild(1).childCount; i++)
        {
            FighterData f = new FighterData();
            f.transform = transform.GetChild(1).GetChild(i);
            f.startTime = 0;
            f.enable = false;
            Fighters.Add(f);
        }

        InvokeRepeating("AutoSpwan", spawnInterval/ ConstData.totalSppedEasy, spawnInterval / ConstData.totalSppedEasy);
    }

    private void Update()
    {
        foreach (var f in Fighters)
        {
            if (f.enable)
            {
                f.transform.gameObject.SetActive(true);
                if (!f.transform.GetComponentInChildren<ParticleSystem>().isPlaying)
                {
                    f.transform.GetComponentInChildren<ParticleSystem>().Play();
                }
                // Rises from 0 to 1 over the first second after spawn and then holds at 1; for
                // example, it is 0.4 at 0.4 s after startTime.
                f.transform.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("Vector1_C399F504", Mathf.Clamp01(Time.time - f.startTime));
                f.transform.GetComponentInChildren<MeshRenderer>().material.SetFloat("Vector1_C399F504", Mathf.Clamp01(Time.time - f.startTime));
                f.stayTime -= Time.deltaTime;
                if (f.stayTime <= 0)
                {
                    f.enable = false;
                    f.disShowTimer = 1;
                }
            }
            else
            {
                // disShowTimer falls from 1 to 0, so the value fades back to 0 before the object
                // is deactivated.
                if (f.disShowTimer > 0)
                {
                    f.disShowTimer -= Time.deltaTime;
                    f.transform.GetComponentInChildren<ParticleSystem>().Stop();
                    f.transform.GetComponentInChildren<SkinnedMeshRenderer>().material.SetFloat("Vector1_C399F504", Mathf.Clamp01(f.disShowTimer));
                    f.transform.GetComponentInChildren<MeshRenderer>().material.SetFloat("Vector1_C399F504", Mathf.Clamp01(f.disShowTimer));
                    if (f.disShowTimer <= 0)
                    {
                        f.transform.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void AutoSpwan()
    {
        var trans = transform.GetChild(0).GetChild(Random.Range(0,transform.GetChild(0).childCount));
        Vector3 destination = trans.position;
        // Only the sideways offset is random, and it is a whole number; a box 6 wide gives offsets
        // from -3 to 2.
        destination += trans.right * Random.Range(-(int)(trans.GetComponent<BoxCollider>().size.x * 0.5f), (int)(trans.GetComponent<BoxCollider>().size.x * 0.5f));
        SetFighter(trans.forward, destination, stayTime);
        Debug.Log("SPAWN");
    }

    /// <summary>
    /// The first slot that is neither active nor fading gets the pose and stay time; with no such
    /// slot the spawn is dropped.
    /// </summary>
    public void SetFighter(Vector3 fwd,Vector3 pos,float stayTime)
    {
        foreach(var f in Fighters)
        {
            Debug.Log("set"+(f.disShowTimer<=0).ToString());
            if (!f.enable && f.disShowTimer <= 0)
            {
                Debug.Log("set");
                f.transform.position = pos;
                f.transform.forward = fwd;
                f.startTime = Time.time;
                f.stayTime = stayTime;
                f.enable = true;
                break;
            }
        }
    }
}
