/*
 * Turns a TrailRenderer's emission on or off every frame from the parent CharacterCtr's state. The
 * mode is set by two flags, checked in order. rushTrail follows speedTimer, flyTrail follows being
 * airborne, and otherwise the trail follows movement.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class SpeedTrail : MonoBehaviour
{
    CharacterCtr ctr;
    TrailRenderer trail;
    public bool rushTrail;
    public bool flyTrail;
    public Vector3 val;
    // Start is called before the first frame update
    void Start()
    {
        ctr = GetComponentInParent<CharacterCtr>();
        trail = GetComponent<TrailRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (rushTrail)
        {
            // The rush trail emits while speedTimer is positive, and the method returns so the
            // later modes are ignored.
            if (ctr.speedTimer > 0)
            {
                trail.emitting = true;
            }
            else
            {
                trail.emitting = false;
            }
            return;
        }

        if (flyTrail)
        {
            // The fly trail emits while the character is not grounded.
            if (!ctr._isGrounded)
            {
                trail.emitting = true;
            }
            else
            {
                trail.emitting = false;
            }
            return;
        }

        // The default mode uses the same move threshold as MovePlayAni, a squared magnitude above
        // 0.5.
        if (ctr.move.sqrMagnitude > 0.5f)
        {
            trail.emitting = true;
        }
        else
        {
            trail.emitting = false;
        }

    }
}
