/*
 * Routes game events by type to registered callbacks. Callbacks for the same type are combined
 * into one multicast delegate. PostEvent calls them at once, while events put in the public queue
 * are delivered on the next Update. In both paths an event whose type has no listener is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public delegate void CallbackGameLogicHandle(object data);
public class MessageCenter : MonoSingleton<MessageCenter>
{
    protected override void Awake()
    {
        // Keeps the hub object across scene loads.
        DontDestroyOnLoad(this.gameObject);
        base.Awake();
    }
    private Dictionary<GameLogicEventType, CallbackGameLogicHandle> gameLogicEventList = new Dictionary<GameLogicEventType, CallbackGameLogicHandle>();
    public Queue<sEvent_GameLogicData> gameLogicDataQueue = new Queue<sEvent_GameLogicData>();

    public void AddEventListener(GameLogicEventType _eventType, CallbackGameLogicHandle _callback)
    {
        Debug.Log("add" + _eventType);
        if (gameLogicEventList.ContainsKey(_eventType))
        {
            gameLogicEventList[_eventType] += _callback;
        }
        else
        {
            gameLogicEventList.Add(_eventType, _callback);
        }
    }
    public void RemoveEventListener(GameLogicEventType _eventType, CallbackGameLogicHandle _callback)
    {
        Debug.Log("remove" + _eventType);

        if (gameLogicEventList.ContainsKey(_eventType))
        {
            gameLogicEventList[_eventType] -= _callback;
            // Removing the last callback leaves null, so the key is dropped to keep PostEvent and
            // Update from calling a null delegate.
            if (gameLogicEventList[_eventType] == null)
            {
                gameLogicEventList.Remove(_eventType);
            }
        }
    }

    public void PostEvent(GameLogicEventType _eventType, System.Object data = null)
    {
        if (gameLogicEventList.ContainsKey(_eventType))
        {
            gameLogicEventList[_eventType](data);
        }
    }

    void Update()
    {
        // Drains the whole queue each frame, in the order the events were added.
        while (gameLogicDataQueue.Count > 0)
        {
            sEvent_GameLogicData nextEvent = gameLogicDataQueue.Dequeue();
            if (gameLogicEventList.ContainsKey(nextEvent.eventType))
            {
                gameLogicEventList[nextEvent.eventType](nextEvent.eventData);
            }
        }
    }
}
