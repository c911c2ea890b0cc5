/*
 * A trap that charges while the player stays in its trigger. After MaxTime it lifts the player by
 * upperRate and then pushes them along the trap's forward with Power each frame for
 * forceContinueTime. The charge shows through a material value and resets whenever anything enters
 * or leaves.
 */
using UnityEngine;

public class TrapAddFroce : MonoBehaviour
{
    public float MaxTime = 2;
    public float Power = 100f;
    public float upperRate;

    public AnimationCurve continueForceCurve;
    private CharacterCtr powerTarget;
    private bool startTrans;
    public float forceContinueTime = 0.5f;
    private float counter;
    private float val;

    private float timer;
    void Update()
    {
        if (startTrans && powerTarget.characterIndex!=10)
        {
            counter -= Time.deltaTime;
            powerTarget.ExtraForce(transform.forward.normalized * Power);

            if (counter <= 0)
            {
                startTrans = false;
            }
        }

        // Shows timer/MaxTime, so with MaxTime 2 it reads 0.5 after 1 s in the trigger.
        transform.GetChild(0).GetComponent<MeshRenderer>().materials[1].SetFloat("Vector1_E367713E",timer/MaxTime);
    }


    private void OnTriggerEnter(Collider other)
    {
        timer = 0;
    }

    private void OnTriggerExit(Collider other)
    {
        timer = 0;
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            timer += Time.deltaTime;
            // The charge starts again from 0 after firing, so a player who stays is launched again
            // every MaxTime seconds.
            if (timer > MaxTime)
            {
                timer = 0;
                powerTarget = other.GetComponentInParent<CharacterCtr>();
                counter = forceContinueTime;
                startTrans = true;
                powerTarget._velocity.y += upperRate;
            }
        }
    }
}
