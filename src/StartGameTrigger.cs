/*
 * Public StartGame posts the StartGame event through MessageCenter, payload null.
 */
using UnityEngine;

public class StartGameTrigger : MonoBehaviour
{
    public void StartGame()
    {
        MessageCenter.Instance.PostEvent(GameLogicEventType.StartGame, null);
    }
}
