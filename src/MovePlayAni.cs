/*
 * Drives an Animator's "Fly" or "move" bool from the parent CharacterCtr every frame. The choice
 * is set by the fly flag.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MovePlayAni : MonoBehaviour
{
    public bool fly;
    public Vector3 val;
    CharacterCtr ctr;
    Animator trail;
    // Start is called before the first frame update
    void Start()
    {
        ctr = GetComponentInParent<CharacterCtr>();
        trail = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (fly)
        {
            // In fly mode, "Fly" is set while Gravity is above -9 and cleared otherwise, and the
            // move check is skipped.
            if (ctr.Gravity > -9f)
            {
                trail.SetBool("Fly", true);
            }
            else
            {
                trail.SetBool("Fly", false);
            }
            return;
        }

        // With a squared magnitude above 0.5, a move vector longer than about 0.71 counts as
        // moving.
        if (ctr.move.sqrMagnitude > 0.5f)
        {
            trail.SetBool("move", true);
        }
        else
        {
            trail.SetBool("move", false);
        }

    }
}
