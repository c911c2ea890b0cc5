/*
 * For character index 7, holds a probe collider a set distance ahead of the character; teleporting
 * is allowed once it has touched nothing for over 0.1 s.
 */
using UnityEngine;

public class TeleporterChecker : MonoBehaviour
{
    CharacterCtr ctr;
    CapsuleCollider col;
    private void Start()
    {
        ctr = GetComponentInParent<CharacterCtr>();
        col = GetComponent<CapsuleCollider>();
    }
    float timerRem = 0;
    private void Update()
    {
        if(ctr.characterIndex == 7)
        {
            transform.position = ctr.transform.position + ctr.transform.forward * ctr.tranPortDistance;
            col.enabled = true;
            // E.g. last contact at 5.00 s and now 5.05 s gives 0.05, so teleporting stays off.
            ctr.ableToTel = Time.unscaledTime - timerRem > .1f;
        }
        else
        {
            col.enabled = false;
        }
    }
    private void OnCollisionStay(Collision collision)
    {
        timerRem = Time.unscaledTime;
    }
}
