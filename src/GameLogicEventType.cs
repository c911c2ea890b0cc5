/// <summary>
/// Events that MessageCenter carries between the game's parts.
/// </summary>
public enum GameLogicEventType
{
    CharacterDead,
    RobotDie,
    TodayFirstLogin,
    Win,
    RestartLevel,
    NextLevel,
    ChangeGraphSetting,
    ChangeAudioSetting,
    StartDofEffect,
    EndDofEffect,
    ChangeScene,
    ChooseSetting,
    ContinueGame,
    StartGame,
    StartPlayAD,
    ADSucessCallBack
}

/// <summary>
/// One queued event: MessageCenter's Update hands eventData to the listeners of eventType.
/// </summary>
public struct sEvent_GameLogicData
{
    public GameLogicEventType eventType;
    public object eventData;
}
