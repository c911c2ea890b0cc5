/*
 * Fades a post-processing Volume in response to three MessageCenter events. ChooseSetting turns it
 * on at full weight at once. StartDofEffect ramps the weight up from 0 over three seconds.
 * EndDofEffect fades it from its current value toward 0 over one second, then disables it. All
 * timing uses unscaled time, so the fades still run while Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PaulseDof : MonoBehaviour
{
    Volume volume;
    float timer;
    float timer2;
    void Start()
    {
        volume = GetComponent<Volume>();
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.ChooseSetting, PaulseGame);
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.StartDofEffect, StartEffect);
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.EndDofEffect, RecoverGame);
    }

    void Update()
    {
        if (timer > 0)
        {
            // The fade-out writes the remaining time as the weight, so it goes from 1 down to 0
            // over one second.
            timer -= Time.unscaledDeltaTime;
            volume.weight = timer;
            if (timer < 0)
            {
                volume.enabled = false;
                volume.weight = 0;
            }
        }
        // The fade-in is handled second, so if both timers run at once this branch's weight wins
        // for that frame.
        if (timer2 > 0)
        {
            timer2 -= Time.unscaledDeltaTime;
            // Example: 1 s after StartEffect, timer2 is 2 and the weight is 1 - 2/3 ≈ 0.33.
            volume.weight = 1 - timer2 / 3;
        }
    }

    private void OnDestroy()
    {
        // The same delegates added in Start are removed here, so a destroyed instance stops
        // receiving events.
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.ChooseSetting, PaulseGame);
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.StartDofEffect, StartEffect);
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.EndDofEffect, RecoverGame);
    }

    void PaulseGame(object arg)
    {
        volume.enabled = true;
        volume.weight = 1;
    }

    void RecoverGame(object arg)
    {
        timer = 1;
    }

    void StartEffect(object arg)
    {
        volume.enabled = true;
        volume.weight = 0;
        timer2 = 3;
    }
}
