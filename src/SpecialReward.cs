/*
 * Counts a reward during a run and shows it as a number that ticks toward the total. Each RobotDie
 * event adds 10 to the reward. A CharacterDead or ADSucessCallBack event ends the run: it shows
 * the endShow objects, pays the reward into the saved money and slows game time to a stop.
 * Listeners are attached in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialReward : MonoBehaviour
{
    public Text total;
    public Transform[] endShow;
    int curShow;
    public float interval;
    float addIntervalTimer = 0;
    int addCount = 1;
    int reward;
    bool isOver = false;
    // Start is called before the first frame update
    void Start()
    {
        MessageCenter.Instance.AddEventListener(GameLogicEventType.RobotDie, Add);
        MessageCenter.Instance.AddEventListener(GameLogicEventType.CharacterDead, End);
        MessageCenter.Instance.AddEventListener(GameLogicEventType.ADSucessCallBack, End);
        isOver = false;
    }
    private void OnDestroy()
    {
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.RobotDie, Add);
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.CharacterDead, End);
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.ADSucessCallBack, End);
    }
    // Update is called once per frame
    void Update()
    {
        // The step size shrinks with the gap and always stays below it: 100 above 1000, 3 above
        // 50, and 1 otherwise. The shown count therefore moves toward reward without passing it.
        // For example, a gap of 300 moves 5 per step.
        if (curShow != reward)
        {
            // Unscaled time keeps the count moving after End drives timeScale to 0.
            addIntervalTimer += Time.unscaledDeltaTime;
            int t = Mathf.Abs(curShow - reward);
            if (t > 1000)
            {
                addCount = 100;
            }
            else if (t > 500)
            {
                addCount = 50;
            }
            else if (t > 500)
            {
                addCount = 10;
            }
            else if (t > 100)
            {
                addCount = 5;
            }
            else if (t > 50)
            {
                addCount = 3;
            }
            else
            {
                addCount = 1;
            }
            if (addIntervalTimer > interval)
            {
                addIntervalTimer = 0;
                if (curShow > reward)
                {
                    curShow -= addCount;
                }
                else
                {
                    curShow += addCount;
                }

            }
            curShow = Mathf.Clamp(curShow, 0, 9999999);
            total.text = "发条奖励 : " + curShow;
        }
        if (isOver)
        {
            // Lerping toward 0 multiplies timeScale by (1 − frame time) every frame. It falls
            // below 0.1 about 2.3 seconds of real time after End, and then snaps to 0.
            Time.timeScale = Mathf.Lerp(Time.timeScale, 0, Time.unscaledDeltaTime * 1f);
            if (Time.timeScale < 0.1f)
            {
                Time.timeScale = 0;
            }
        }
    }
    void Add(object args)
    {
        reward += 10;
    }
    void ExtraAdd(object args)
    {
        total.text = "发条奖励 : " + (reward * 2);
        endShow[0].gameObject.SetActive(false);
        var data = GameMoneyCtr.getData();
        data.money += reward;
        GameMoneyCtr.setData(data);
    }
    void End(object args)
    {
        isOver = true;
        foreach (var temp in endShow)
        {
            temp.gameObject.SetActive(true);
        }
        var data = GameMoneyCtr.getData();
        data.money += reward;
        GameMoneyCtr.setData(data);
    }
}
