/*
 * Shows the saved money after a text prefix and makes the shown number count toward the stored
 * value step by step instead of jumping. Update moves curShow once every interval seconds, using a
 * step size chosen from the remaining gap. DelayShow pauses this counting for 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Money : MonoSingleton<Money>
{
    private Text showText;
    private int curShow;

    public float interval;
    private float addIntervalTimer;
    private int addCount;
    public float delayTimer;
    // Start is called before the first frame update
    void Start()
    {
        showText = GetComponent<Text>();

        showText.text = "发条：" + GameMoneyCtr.getData().money.ToString();
        // Shown value is kept within 0 to 9999999, and the same clamp is applied after every step.
        curShow = Mathf.Clamp(GameMoneyCtr.getData().money, 0, 9999999);

        addCount = 1;

    }

    // Update is called once per frame
    void Update()
    {
        if (delayTimer > 0)
        {
            // Counts down in unscaled time, so the pause still ends while timeScale is 0; the step
            // timer below uses scaled time.
            delayTimer -= Time.unscaledDeltaTime;
            return;
        }
        if (curShow != GameMoneyCtr.getData().money)
        {
            addIntervalTimer += Time.deltaTime;
            // The gap picks the step: over 1000 gives 100, over 500 gives 50, over 100 gives 5,
            // over 50 gives 3, otherwise 1; a gap of 600 steps by 50.
            var df = Mathf.Abs(curShow - GameMoneyCtr.getData().money);
            if (df > 1000)
            {
                addCount = 100;
            }
            else if (df > 500)
            {
                addCount = 50;
            }
            else if (df > 500)
            {
                addCount = 10;
            }
            else if (df > 100)
            {
                addCount = 5;
            }
            else if (df > 50)
            {
                addCount = 3;
            }
            else
            {
                addCount = 1;
            }

            // Each step is no larger than the gap that chose it, so the count reaches the target
            // without passing it.
            if (addIntervalTimer > interval)
            {
                addIntervalTimer = 0;
                if (curShow > GameMoneyCtr.getData().money)
                {
                    curShow -= addCount;
                }
                else
                {
                    curShow += addCount;
                }
            }

            curShow = Mathf.Clamp(curShow, 0, 9999999);

            showText.text = "发条：" + curShow.ToString();
        }
    }

    public void DelayShow()
    {
        delayTimer = 1.5f;
    }
}
