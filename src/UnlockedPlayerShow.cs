/*
 * Each frame, mirrors the saved character unlock flags onto the first twelve children. Child N
 * shows when chrN_Unlock is set, or, with invert on, when it is not. Child 0 has no flag and shows
 * only when invert is off.
 */
using UnityEngine;

public class UnlockedPlayerShow : MonoBehaviour
{
    public bool invert;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        var data = GameMoneyCtr.getData();

        // The data is fetched every frame, so a change to any unlock flag appears on the next
        // frame without any event.
        transform.GetChild(0).gameObject.SetActive(invert ? false : true);
        transform.GetChild(1).gameObject.SetActive(invert? !data.chr1_Unlock : data.chr1_Unlock);
        transform.GetChild(2).gameObject.SetActive(invert ? !data.chr2_Unlock : data.chr2_Unlock);
        transform.GetChild(3).gameObject.SetActive(invert ? !data.chr3_Unlock : data.chr3_Unlock);
        transform.GetChild(4).gameObject.SetActive(invert ? !data.chr4_Unlock : data.chr4_Unlock);
        transform.GetChild(5).gameObject.SetActive(invert ? !data.chr5_Unlock : data.chr5_Unlock);
        transform.GetChild(6).gameObject.SetActive(invert ? !data.chr6_Unlock : data.chr6_Unlock);
        transform.GetChild(7).gameObject.SetActive(invert ? !data.chr7_Unlock : data.chr7_Unlock);
        transform.GetChild(8).gameObject.SetActive(invert ? !data.chr8_Unlock : data.chr8_Unlock);
        transform.GetChild(9).gameObject.SetActive(invert ? !data.chr9_Unlock : data.chr9_Unlock);

        transform.GetChild(10).gameObject.SetActive(invert ? !data.chr10_Unlock : data.chr10_Unlock);

        transform.GetChild(11).gameObject.SetActive(invert ? !data.chr11_Unlock : data.chr11_Unlock);

    }
}
