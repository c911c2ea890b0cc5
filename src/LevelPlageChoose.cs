/*
 * Runs a paged level-select grid of 32 child slots, each showing a level number that is unlocked,
 * locked or hidden. Unlocking comes from the saved gameProcess, and SetContent redraws every slot
 * whenever the page or the progress changes. Update keeps the skip button's label, its enabled
 * state and both page arrows current. The skip button spends one card to move progress forward by
 * one level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelPlageChoose : MonoBehaviour
{
    public Transform[] uis;
    public int curPage;

    public Button btnR;
    public Button btnL;
    public Button btnChangeProcess;

    private int totalCount;
    private int curProcess;
    // Start is called before the first frame update
    void Start()
    {
        // Build-settings scene count minus one, used as the exclusive upper bound on level numbers
        // that get a visible slot.
        totalCount = SceneManager.sceneCountInBuildSettings - 1;
        // A level numbered n is unlocked when n < curProcess, so gameProcess 0 gives curProcess 2
        // and unlocks only level 1.
        curProcess = GameMoneyCtr.getData().gameProcess + 2;

        // Needs at least 32 children; GetChild throws if there are fewer.
        uis = new Transform[32];
        for (int i = 0; i < 32; i++)
        {
            uis[i] = transform.GetChild(i);
        }
        SetContent();
        foreach (var t in uis)
        {
            t.gameObject.SetActive(true);
        }

        btnChangeProcess.onClick.AddListener(() =>
        {
            var data = GameMoneyCtr.getData();
            data.crossLevelCard--;
            // Capped at totalCount - 2: with totalCount 32, gameProcess stops at 30, curProcess
            // becomes 32 and levels 1 to 31 unlock.
            data.gameProcess = Mathf.Clamp(data.gameProcess + 1,0, totalCount - 2);
            GameMoneyCtr.setData(data);
            SetContent();
        });
    }

    // Update is called once per frame
    void Update()
    {
        btnChangeProcess.GetComponentInChildren<Text>().text = "使用跳关卡（剩余" + GameMoneyCtr.getData().crossLevelCard + "）";
        btnChangeProcess.interactable = GameMoneyCtr.getData().crossLevelCard > 0;
        curProcess = GameMoneyCtr.getData().gameProcess + 2;

        if (curPage > 0)
        {
            btnL.gameObject.SetActive(true);
        }
        else
        {
            btnL.gameObject.SetActive(false);
        }
        // Hides the right arrow once the next page would start at or past totalCount; with
        // totalCount 40, page 0 keeps it (32 < 40) and page 1 hides it (64 >= 40).
        if ((curPage + 1) * 32 >= totalCount)
        {
            btnR.gameObject.SetActive(false);
        }
        else
        {
            btnR.gameObject.SetActive(true);
        }
    }

    public void SetContent()
    {
        curProcess = GameMoneyCtr.getData().gameProcess + 2;

        for (int i = 0; i < 32; i++)
        {
            // Level number is i + 1 + curPage * 32, so on page 1 slot 0 is level 33.
            if (i + 1 + curPage * 32 < curProcess)
            {
                transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
                uis[i].GetChild(0).GetComponent<Text>().text = (i + 1 + curPage * 32).ToString();
                uis[i].GetChild(0).GetComponent<Button>().interactable = true;
            }
            else
            {
                // Locked slots stay visible only while their number is below totalCount, so
                // numbers past the last level are hidden.
                transform.GetChild(i).GetChild(0).gameObject.SetActive(i + 1 + curPage * 32 < totalCount);
                uis[i].GetChild(0).GetComponent<Text>().text = (i + 1 + curPage * 32).ToString();
                uis[i].GetChild(0).GetComponent<Button>().interactable = false;
            }
        }
    }

    public void AddPage()
    {
        curPage++;
        // Page is held within 0 to 100, and the grid is redrawn for the new page.
        curPage = Mathf.Clamp(curPage,0,100);
        SetContent();
    }

    public void DownPage()
    {
        curPage--;
        curPage = Mathf.Clamp(curPage, 0, 100);
        SetContent();
    }
}
