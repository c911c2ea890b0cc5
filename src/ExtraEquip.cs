using UnityEngine;

public class ExtraEquip : MonoBehaviour
{
    public Transform[] all;

    CharacterCtr ctr;

    /// <summary>
    /// -1 forces the first Update to apply the level.
    /// </summary>
    int lastFrameLev;
    // Start is called before the first frame update
    void Start()
    {
        ctr = GetComponentInParent<CharacterCtr>();
        lastFrameLev = -1;
    }

    // Update is called once per frame
    void Update()
    {
        if (lastFrameLev != ctr.characterLevel)
        {
            for (int i = 0; i < all.Length; i++)
            {
                // Only the child whose index equals characterLevel is active. An out-of-range
                // level hides them all.
                all[i].gameObject.SetActive(i==ctr.characterLevel);
            }
        }

        lastFrameLev = ctr.characterLevel;
    }
}
