/*
 * Raises a Volume's weight as Time.timeScale drops during active play, easing toward the target on
 * unscaled time.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class TimeColorDown : MonoBehaviour
{
    Volume volume;
    float target;
    float final;
    void Start()
    {
        volume = GetComponent<Volume>();
    }
    // Update is called once per frame
    void Update()
    {
        if (MonoSingleton<LevelManager>.Instance.GameStart && MonoSingleton<LevelManager>.Instance.gameTimer > ConstData.startCountDown)
        {
            // Example: a timeScale of 0.2 gives a final weight of 0.8, and a timeScale at 0 gives
            // full weight.
            final = 1 - Mathf.Clamp01(Time.timeScale);
            // Within 0.05 the weight snaps to the target, so the easing ends instead of creeping
            // toward it.
            if (Mathf.Abs(final - target) < 0.05f)
            {
                target = final;
            }
            else
            {
                target = Mathf.Lerp(target, final, Time.unscaledDeltaTime * 3);
            }
            volume.weight = target;
        }
        else
        {
            // Outside active play the weight drops to 0 at once, but target keeps its old value
            // and easing resumes from it later.
            volume.weight = 0;
        }
    }
}
