/*
 * On each TodayFirstLogin event it waits 1.5 seconds, then fires the Animator's "Show" trigger and
 * plays the legacy Animation; the listener is added in Awake and removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class EveryDayProcessAdd : MonoBehaviour
{
    public Animator ani;
    public Animation ani2;
    private void Awake()
    {
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.TodayFirstLogin, Show);
    }
    private void OnDestroy()
    {
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.TodayFirstLogin, Show);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Show(object args)
    {
        StartCoroutine(en());
    }


    IEnumerator en()
    {
        yield return new WaitForSeconds(1.5f);
        ani.SetTrigger("Show");
        ani2.Play();
    }

}
