using UnityEngine;

public class TrackColorLight : MonoBehaviour
{
    CharacterCtr ctr;
    VEFHandler han;
    Light lt;
    bool isNotNull;
    Color[] al;
    // Start is called before the first frame update
    void Start()
    {
        isNotNull = MonoSingleton<VEFHandler>.isCreate;
        lt = GetComponent<Light>();
        ctr = GetComponentInParent<CharacterCtr>();
        // Cached once. The light then takes dieCol[characterIndex] every frame, so dieCol needs an
        // entry for every index in use.
        al = MonoSingleton<VEFHandler>.Instance.dieCol;
    }

    // Update is called once per frame
    void Update()
    {
        lt.color = al[ctr.characterIndex];
    }
}
