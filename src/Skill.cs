/*
 * Drives the on-screen skill button and forwards its presses to the UserInput singleton. Each
 * frame, Update repeats UserInput's cooldown, energy and use-count checks to decide whether to
 * show the button, then fills it by the remaining resource. A pointer-down sends Click and
 * schedules DeClick. Holding past 0.2 s sends Hold every frame until pointer-up sends DeHold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Skill : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
    Image btn;
    Image btn1;
    Image btn2;
    Image btn3;
    bool active;
    float rate;
    bool holding;
    float holdingTimer;//增加count时间通过，0，2再加input
    private void Start()
    {
        btn = GetComponent<Image>();
        // The button and its first two child images are hidden for character indices 0, 10 and 11.
        btn.enabled = MonoSingleton<LevelManager>.Instance.player.characterIndex != 0 && MonoSingleton<LevelManager>.Instance.player.characterIndex != 10 && 
            MonoSingleton<LevelManager>.Instance.player.characterIndex != 11;
        btn1 = btn.transform.GetChild(0).GetComponent<Image>();
        btn2 = btn.transform.GetChild(1).GetComponent<Image>();
        // The third child is the pressed highlight. It is only turned on by a press while active,
        // and off on release or when hidden.
        btn3 = btn.transform.GetChild(2).GetComponent<Image>();
        btn1.enabled = btn.enabled;
        btn2.enabled = btn.enabled;
    }

    private void Update()
    {//用来确定能否使用skill，剩余时间用rate表示
        // Active needs UserInput enabled, energy left if energy is limited, uses left if uses are
        // limited, and the cooldown elapsed on unscaled time.
        active = MonoSingleton<UserInput>.Instance.isActiveAndEnabled && (MonoSingleton<UserInput>.Instance.limitEnergy && MonoSingleton<UserInput>.Instance.energyCount > 0  || !MonoSingleton<UserInput>.Instance.limitEnergy)&&
            (MonoSingleton<UserInput>.Instance.limitTime&& MonoSingleton<UserInput>.Instance.useTimeLimit > 0|| !MonoSingleton<UserInput>.Instance.limitTime)&&
            Time.unscaledTime - MonoSingleton<UserInput>.Instance.lastTriggerTime >= MonoSingleton<UserInput>.Instance.intervalCD;
        btn.enabled = MonoSingleton<LevelManager>.Instance.player.characterIndex != 0 
            && MonoSingleton<LevelManager>.Instance.player.characterIndex != 10 
            && MonoSingleton<LevelManager>.Instance.player.characterIndex != 11
            && active;
        btn1.enabled = btn.enabled;
        btn2.enabled = btn.enabled;
        if (!btn.enabled)
        {
            btn3.enabled = false;
        }
        //已经处于激活状态的话，更新下面数据
        if (!btn.enabled)return;

        // Later checks overwrite earlier ones, so the fill shows the use count if that is limited,
        // else the energy, else the cooldown. Example: with intervalCD 4, 1 s after a trigger the
        // fill is 0.25.
        rate = 1;

        if (MonoSingleton<UserInput>.Instance.intervalCD != 0)
        {
            rate = Mathf.Clamp01((Time.unscaledTime - MonoSingleton<UserInput>.Instance.lastTriggerTime) / MonoSingleton<UserInput>.Instance.intervalCD);
        }
        if (MonoSingleton<UserInput>.Instance.limitEnergy)
        {
            rate= MonoSingleton<UserInput>.Instance.energyCount / MonoSingleton<UserInput>.Instance.energyCount_max;
        }
        if (MonoSingleton<UserInput>.Instance.limitTime)
        {
            rate = (float)MonoSingleton<UserInput>.Instance.useTimeLimit / MonoSingleton<UserInput>.Instance.useTimeLimit_max;
        }
        GetComponent<Image>().fillAmount = rate;
        transform.GetChild(0).GetComponent<Image>().color = active ? Color.white : Color.gray;

        // Hold is only forwarded after 0.2 s, so a short tap reaches UserInput as a click alone.
        holdingTimer += Time.unscaledDeltaTime;
        if(holding&& holdingTimer > 0.2f)
        {
            MonoSingleton<UserInput>.Instance.Hold();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        holding = false;
        MonoSingleton<UserInput>.Instance.DeHold();
        btn3.enabled = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        holdingTimer = 0;
        holding = true;
        MonoSingleton<UserInput>.Instance.Click();
        // The click flag is cleared by a coroutine rather than here, so UserInput.Update can see
        // it.
        StartCoroutine(stopClick());
        Camera.main.GetComponent<AudioSource>().Play();
        if (active)
            btn3.enabled = true;
    }

    IEnumerator stopClick()
    {
        // Two end-of-frame waits keep onclick set through at least the next frame's Update before
        // DeClick runs.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        MonoSingleton<UserInput>.Instance.DeClick();
    }
}
