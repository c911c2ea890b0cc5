/*
 * Switches lobby views through Animator triggers and fills a reward panel of up to ten slots from
 * a list of Gift entries. Awake wires the start and back buttons to the Select and Deselect
 * triggers. SetShow fires the Open trigger and then sets each slot's sprite and amount text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainLoobyFlow : MonoSingleton<MainLoobyFlow>
{
    public Button btnStart;
    public Button btnBack;
    public Transform camSelect;
    public Transform camMain;
    public CanvasGroup selectCanvas;
    private float changeTimer;
    private bool changeToSelect;
    Animator animator;
    public Sprite[] indexImage;
    public Sprite money;
    // Start is called before the first frame update
    void Awake()
    {
        animator = GetComponent<Animator>();

        changeTimer = 0;
        changeToSelect = false;
        btnStart.onClick.AddListener(() =>
        {
            animator.SetTrigger("Select");
        });
        btnBack.onClick.AddListener(() =>
        {
            animator.SetTrigger("Deselect");
        });
    }

    public void SetShow(List<Gift> count)
    {
        animator.SetTrigger("Open");
        for(int i = 0; i < 10; i++)
        {
            // Slots are reached by a fixed path of child 5, then 1, then 0, then slot i, so the
            // hierarchy must keep that layout.
            var t = transform.GetChild(5).GetChild(1).GetChild(0).GetChild(i);
            // Slots past the end of the list are hidden; list entries after the tenth are never
            // shown.
            if (i < count.Count)
            {
                t.gameObject.SetActive(true);
                // Player entries use the sprite at PlayerIndex and hide the amount text; other
                // entries show the money sprite with their Money value.
                if (count[i].isPlayer)
                {
                    t.GetComponent<Image>().sprite = indexImage[count[i].PlayerIndex];
                    t.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    t.GetChild(0).gameObject.SetActive(true);
                    t.GetComponent<Image>().sprite = money;
                    t.GetChild(0).GetComponent<Text>().text = count[i].Money.ToString();
                }
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
    }
}
