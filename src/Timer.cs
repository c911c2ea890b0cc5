/*
 * Shows a countdown on four digit wheels for one unlock slot, polled every 0.25 seconds. The slot
 * index comes from the parent Unlocker. When that slot's unlock flag is set in the saved data, its
 * stored time is parsed and SetTimer shows the remaining hours and minutes, calling AbleToOpen
 * once both reach 0. When the flag is off, every wheel shows 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public int index;
    public GameObject[] Part;
    public Text warn;
    /// <summary>
    /// Treated as the end of the countdown: the time left is oldTime minus now.
    /// </summary>
    DateTime oldTime;
    // Start is called before the first frame update
    void Start()
    {
        index = GetComponentInParent<Unlocker>().deviceIndex;

        InvokeRepeating("LowLoopUpdate", 0, 0.25f);
    }

    void LowLoopUpdate()
    {
        bool unlockEn = false;
        // An index other than 0, 1 or 2 leaves unlockEn false, so the wheels show zeros.
        switch (index)
        {
            case 0:
                unlockEn = GameMoneyCtr.getData().pos0_unlockEnable;
                break;
            case 1:
                unlockEn = GameMoneyCtr.getData().pos1_unlockEnable;
                break;
            case 2:
                unlockEn = GameMoneyCtr.getData().pos2_unlockEnable;
                break;
        }

        if (unlockEn)
        {
            switch (index)
            {
                case 0:
                    // The stored string must be parseable by DateTime.Parse, or this throws.
                    oldTime = DateTime.Parse(GameMoneyCtr.getData().pos0_startTime);
                    break;
                case 1:
                    oldTime = DateTime.Parse(GameMoneyCtr.getData().pos1_startTime);
                    break;
                case 2:
                    oldTime = DateTime.Parse(GameMoneyCtr.getData().pos2_startTime);
                    break;
            }

            SetTimer();
        }
        else
        {
            Part[3].transform.localEulerAngles = Vector3.forward * 180;
            Part[2].transform.localEulerAngles = Vector3.forward * 180;
            Part[1].transform.localEulerAngles = Vector3.forward * 180;
            Part[0].transform.localEulerAngles = Vector3.forward * 180;
            PerformaceShow(0, Part[0].transform);
            PerformaceShow(0, Part[1].transform);
            PerformaceShow(0, Part[2].transform);
            PerformaceShow(0, Part[3].transform);
        }
    }


    public void SetTimer()
    {
        var timeSpan = oldTime - DateTime.Now;

        // These are the components of the TimeSpan, not totals, so 1 day 2 hours left shows as 02
        // hours; negative parts are raised to 0 below.
        int minutes = timeSpan.Minutes;
        int hour = timeSpan.Hours;
        int seconds = timeSpan.Seconds;

        if (minutes < 0)
            minutes = 0;
        if (hour < 0)
            hour = 0;
        if (seconds < 0)
            seconds = 0;

        // Rounds up a part minute: 0 min 30 s shows 1 minute, so the unlock check below passes
        // only when the seconds are also 0.
        if (minutes < 1 && seconds > 0)
        {
            minutes = 1;
        }

        // Each wheel turns 36 degrees per digit (10 × 36 = 360). Part[3] shows the minute units,
        // Part[2] the minute tens, Part[1] the hour units and Part[0] the hour tens; e.g. 1 h 25
        // min shows 0, 1, 2, 5.
        Part[3].transform.localEulerAngles = new Vector3((minutes % 60 % 10) * 36, 0, -180);
        PerformaceShow(minutes % 60 % 10, Part[3].transform);
        Part[2].transform.localEulerAngles = new Vector3((minutes % 60 / 10) * 36, 0, -180);
        PerformaceShow(minutes % 60 / 10, Part[2].transform);
        Part[1].transform.localEulerAngles = new Vector3((hour % 10) * 36, 0, -180);
        PerformaceShow(hour % 10, Part[1].transform);
        Part[0].transform.localEulerAngles = new Vector3((hour / 10) * 36, 0, -180);
        PerformaceShow(hour / 10, Part[0].transform);

        // Unlock is allowed once the shown hours and minutes reach 0.
        if (minutes <= 0 && hour <= 0)
        {
            GetComponentInParent<Unlocker>().AbleToOpen();
        }

        if (timeSpan.TotalMinutes <= 60)
        {
            warn.text = "观看广告直接解锁";
        }
        else
        {
            warn.text = "观看广告直接解锁";
        }

    }

    /// <summary>
    /// 自动适应倒影
    /// </summary>
    /// <param name="digit"></param>
    /// <param name="parent"></param>
    public void PerformaceShow(int digit, Transform parent)
    {
        // Children 0 to 9 are the ten digits; only the given one is shown.
        for (int i = 0; i < 10; i++)
        {
            parent.GetChild(i).gameObject.SetActive(i == digit);
        }
    }
}
