/*
 * Animates a Light's intensity along a curve over totaltime seconds. With playOnAwake the curve
 * runs from Start, looping if loop is set. Otherwise each Play call enables the light for one
 * pass, and it is disabled once the pass ends.
 */
using UnityEngine;

public class VEFrLight : MonoBehaviour
{
    bool start;
    public AnimationCurve lightCurve;
    float timer;
    public float totaltime;
    Light lg;
    public bool loop;
    public bool playOnAwake;

    void Start()
    {
        lg = GetComponent<Light>();
        if (playOnAwake)
        {
            timer = totaltime;
        }
    }

    void Update()
    {
        if (playOnAwake)
        {
            timer -= Time.deltaTime;
            // Progress is 1 - timer/totaltime, going from 0 to 1. Example: totaltime 0.5 and 0.25
            // s elapsed samples the curve at 0.5.
            lg.intensity = lightCurve.Evaluate(1 - timer / totaltime);
            if (timer <= 0 && loop)
            {
                timer = totaltime;
            }
        }
        else if (start)
        {
            lg.enabled = true;
            timer -= Time.deltaTime;
            lg.intensity = lightCurve.Evaluate(1 - timer / totaltime);
            if (timer <= 0)
            {
                // After the pass, the next frame reaches the last branch and turns the light off.
                start = false;
            }
        }
        else
        {
            lg.enabled = false;
        }
    }

    public void Play()
    {
        // Play restarts the timer in either mode, and in playOnAwake mode it restarts the curve.
        timer = totaltime;
        start = true;
    }
}
