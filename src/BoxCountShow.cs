/*
 * Shows the saved box count for one of three tiers on a child Text and lets the child Button be
 * pressed only while that count is above zero. Start reads the saved data once, fills the label
 * and logs the button state with the button as context. Update repeats the same refresh every
 * frame, so the label and button follow changes made elsewhere to the counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxCountShow : MonoBehaviour
{
    /// <summary>
    /// Picks the tier: 0 reads lv0_BoxCount, 1 reads lv1_BoxCount, and any other value falls
    /// through to lv2_BoxCount.
    /// </summary>
    public int level;

    private Text textShow;
    private Button btn;
    private Unlocker unlocker;
    // Start is called before the first frame update
    void Start()
    {
        // Found on this object or its children; Update uses these without null checks, so both
        // must exist.
        textShow = GetComponentInChildren<Text>();
        btn = GetComponentInChildren<Button>();
        unlocker = GetComponentInParent<Unlocker>();

        var data = GameMoneyCtr.getData();
        if (level == 0)
        {
            textShow.text = "普通(" + data.lv0_BoxCount + ")";
            btn.interactable = data.lv0_BoxCount > 0;
            Debug.Log(data.lv0_BoxCount > 0, btn);
        }
        else if (level == 1)
        {
            textShow.text = "高级(" + data.lv1_BoxCount + ")";
            btn.interactable = data.lv1_BoxCount > 0;
            Debug.Log(data.lv1_BoxCount > 0, btn);
        }
        else
        {
            textShow.text = "稀有(" + data.lv2_BoxCount + ")";
            btn.interactable = data.lv2_BoxCount > 0;
            Debug.Log(data.lv2_BoxCount > 0, btn);
        }
    }

    private void Update()
    {
        var data = GameMoneyCtr.getData();
        if (level == 0)
        {
            textShow.text = "普通(" + data.lv0_BoxCount + ")";
            btn.interactable = data.lv0_BoxCount > 0;
        }
        else if (level == 1)
        {
            textShow.text = "高级(" + data.lv1_BoxCount + ")";
            btn.interactable = data.lv1_BoxCount > 0;
        }
        else
        {
            textShow.text = "稀有(" + data.lv2_BoxCount + ")";
            btn.interactable = data.lv2_BoxCount > 0;
        }
    }

}
