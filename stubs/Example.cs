// Stand-in for the ad SDK's component `Example`: ShowAD(index) stands in for a rewarded video that
// is watched to the end. Its success callback reaches the game as an SDK callback would, through
// MessageCenter's queue, which delivers ADSucessCallBack with that index on the next Update.
// It also shows an ad for each StartPlayAD that the game posts.
using UnityEngine;

public class Example : MonoBehaviour
{
    /// <summary>Every ad shown, by index, for the host and tests to read.</summary>
    public static readonly System.Collections.Generic.List<int> shown = new System.Collections.Generic.List<int>();

    void Start()
    {
        MessageCenter.Instance.AddEventListener(GameLogicEventType.StartPlayAD, PlayAD);
    }

    void OnDestroy()
    {
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.StartPlayAD, PlayAD);
    }

    void PlayAD(object index)
    {
        ShowAD((int)index);
    }

    public void ShowAD(int index)
    {
        shown.Add(index);
        MessageCenter.Instance.gameLogicDataQueue.Enqueue(new sEvent_GameLogicData
        {
            eventType = GameLogicEventType.ADSucessCallBack,
            eventData = index
        });
    }
}
