/*
 * Handles a tap on a character that can be unlocked by watching an ad, with a three-minute wait
 * between such unlocks. Each frame it raycasts the first touch, reads the shared game data, and
 * then either shows a wait message or opens the warning panel. The panel's button plays the ad,
 * stores the next allowed time as a string and saves the data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClickUnlockCharacter : MonoBehaviour
{

    public GameObject warning;
    public Example example;
    public LayerMask mask;///层级遮罩
    public int num;

    void Start()
    {
    }
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {

                RaycastHit hit;
                // Every instance runs this on the same touch, so comparing numbers keeps all but
                // the tapped one from reacting. The ray reaches 100 units and sees only the masked
                // layers.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 100f, mask) && num== hit.transform.GetComponent<ClickUnlockCharacter>().num)
                {
                    GameData gameData = GameMoneyCtr.getData();
                    // Null means no ad unlock was ever started, so no wait applies.
                    if (gameData.lastUnlockCharacterTime == null)
                    {
                        warning.gameObject.SetActive(true);
                        // Clearing first stops repeated taps from stacking several handlers on the
                        // button.
                        warning.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                        warning.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            example.ShowAD(num+10);
                            warning.transform.parent.transform.GetChild(0).gameObject.SetActive(true);
                            warning.gameObject.SetActive(false);
                            DateTime lastTime = DateTime.Now;
                            lastTime = lastTime.AddMinutes(3);
                            // gameData is the cached object from the store, so this also changes
                            // the shared copy before it is saved.
                            gameData.lastUnlockCharacterTime = lastTime.ToString();
                            GameMoneyCtr.setData(gameData);
                        });
                        Debug.Log("UNLOCK +" + num);
                        return;
                    }
                    DateTime time1 = DateTime.Parse(gameData.lastUnlockCharacterTime);
                    DateTime time2 = DateTime.Now;
                    TimeSpan TimeLeft = time1 - time2;//判断剩余的时间
                    Debug.Log(TimeLeft.TotalSeconds);
                    if (TimeLeft.TotalSeconds > 0)
                    {
                        warning.transform.parent.transform.GetChild(2).gameObject.SetActive(true);
                        // Over 60 seconds shows the minutes rounded, e.g. 100 s is 1.67 minutes
                        // and shows 2; anything less shows 1.
                        warning.transform.parent.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "请等待" + (TimeLeft.TotalSeconds > 60 ? Convert.ToInt32( TimeLeft.TotalMinutes ): 1) + "分钟后解锁";
                        return;
                    }
                    warning.gameObject.SetActive(true);
                    warning.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
                    warning.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                    {
                        example.ShowAD(num+10);
                        warning.transform.parent.transform.GetChild(0).gameObject.SetActive(true);
                        warning.gameObject.SetActive(false);
                        DateTime lastTime = DateTime.Now;
                        Debug.Log(lastTime.ToString());
                        lastTime = lastTime.AddMinutes(3);
                        Debug.Log(lastTime.ToString());
                        gameData.lastUnlockCharacterTime = lastTime.ToString();
                        GameMoneyCtr.setData(gameData);
                    });
                    Debug.Log("UNLOCK " + num);
                    return;
                }

            }
        }
    }
}
