/*
 * Drives the in-level settings and overlay panel. Five toggle buttons flip PlayerPrefs flags and
 * relabel themselves through setContent; the music, sound, graphics and frame toggles also post
 * change events for other listeners. The panel also switches its child panels by index on pause,
 * resume and death. Resuming waits one real-time second in countDown before ContinueGame is
 * posted, while restart and next level only post events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class SettingDetailUI : MonoBehaviour
{
    public Button btnCtr;
    public Button btnMusic;
    public Button btnAudio;
    public Button btnGraph;
    public Button btnFrame;
    public bool specialEnd;
    /// <summary>
    /// Child 4 is shown in every scene except build index 0.
    /// </summary>
    private void Awake()
    {
            if(SceneManager.GetActiveScene().buildIndex != 0)
            transform.GetChild(4).gameObject.SetActive(true);
    }
    void Start()
    {

        // These subscriptions are removed in OnDestroy; ChangeScene starts the swap-scene
        // animation.
        MessageCenter.Instance.AddEventListener(GameLogicEventType.Win, Win);
        MessageCenter.Instance.AddEventListener(GameLogicEventType.CharacterDead, Dead);
        MessageCenter.Instance.AddEventListener(GameLogicEventType.ChangeScene, SetTurnAni);

        btnMusic.onClick.AddListener(delegate ()
        {
            SetMusic();
        });
        btnAudio.onClick.AddListener(delegate ()
        {
            SetAudio();
        });
        btnGraph.onClick.AddListener(delegate ()
        {
            SetGraph();
        });
        btnFrame.onClick.AddListener(delegate ()
        {
            SetFrame();
        });
        btnCtr.onClick.AddListener(delegate ()
        {
            SetCtrAudio();
        });
        setContent();
    }
    private void OnDestroy()
    {
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.Win, Win);
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.CharacterDead, Dead);
        MessageCenter.Instance.RemoveEventListener(GameLogicEventType.ChangeScene, SetTurnAni);
    }
    // Update is called once per frame
    void Update()
    {

    }
    void SetTurnAni(object args) {
        transform.Find("SwapSceneCanvas").GetComponent<Animator>().SetBool("GoIn", true);
    }
    public void SetMusic()
    {
        // Toggles with a default of 1, so an unset key counts as on: 1 becomes 0, and any other
        // value becomes 1. The label is refreshed before the event is posted.
        PlayerPrefs.SetInt(ConstData.PlayMusic, PlayerPrefs.GetInt(ConstData.PlayMusic, 1) == 1 ? 0 : 1);
        setContent();
        MessageCenter.Instance.PostEvent(GameLogicEventType.ChangeAudioSetting, null);
    }
    public void SetAudio()
    {
        PlayerPrefs.SetInt(ConstData.PlayAudio, PlayerPrefs.GetInt(ConstData.PlayAudio, 1) == 1 ? 0 : 1);
        setContent();
        MessageCenter.Instance.PostEvent(GameLogicEventType.ChangeAudioSetting, null);
    }
    public void SetGraph()
    {
        PlayerPrefs.SetInt(ConstData.PlayGraph, PlayerPrefs.GetInt(ConstData.PlayGraph, 1) == 1 ? 0 : 1);
        setContent();
        MessageCenter.Instance.PostEvent(GameLogicEventType.ChangeGraphSetting, null);
    }

    public void SetFrame()
    {
        PlayerPrefs.SetInt(ConstData.PlayFrame, PlayerPrefs.GetInt(ConstData.PlayFrame, 1) == 1 ? 0 : 1);
        setContent();
        MessageCenter.Instance.PostEvent(GameLogicEventType.ChangeGraphSetting, null);
    }

    /// <summary>
    /// Same toggle, but no event is posted; only the label changes.
    /// </summary>
    public void SetCtrAudio()
    {
        PlayerPrefs.SetInt(ConstData.PlayCtrAudio, PlayerPrefs.GetInt(ConstData.PlayCtrAudio, 1) == 1 ? 0 : 1);
        setContent();
    }
    /// <summary>
    /// Each label is a Text on the button's own GameObject. Music, sound and control audio also get
    /// on and off colors; graphics shows two levels, and frame shows 30 for 1 and 60 otherwise.
    /// </summary>
    void setContent()
    {
        btnCtr.GetComponent<Text>().text = PlayerPrefs.GetInt(ConstData.PlayCtrAudio, 1) == 1 ? "开启" : "关闭";
        btnCtr.GetComponent<Text>().color = PlayerPrefs.GetInt(ConstData.PlayCtrAudio, 1) == 1 ? ConstData.onColor : ConstData.offColor;

        btnMusic.GetComponent<Text>().text = PlayerPrefs.GetInt(ConstData.PlayMusic, 1) == 1 ? "开启" : "关闭";
        btnMusic.GetComponent<Text>().color = PlayerPrefs.GetInt(ConstData.PlayMusic, 1) == 1 ? ConstData.onColor : ConstData.offColor;

        btnAudio.GetComponent<Text>().text = PlayerPrefs.GetInt(ConstData.PlayAudio, 1) == 1 ? "开启" : "关闭";
        btnAudio.GetComponent<Text>().color = PlayerPrefs.GetInt(ConstData.PlayAudio, 1) == 1 ? ConstData.onColor : ConstData.offColor;

        btnGraph.GetComponent<Text>().text = PlayerPrefs.GetInt(ConstData.PlayGraph, 1) == 1 ? "高" : "低";

        btnFrame.GetComponent<Text>().text = PlayerPrefs.GetInt(ConstData.PlayFrame, 1) == 1 ? "30" : "60";
    }

   

    void Win(object args) {

    }
    /// <summary>
    /// Hides child 0 and child 1; with specialEnd nothing else is shown. Otherwise child 2 is shown
    /// with its nested element hidden, and that element stays hidden in the last build scene.
    /// Elsewhere it reappears only when gameProcess + 1 equals the build index and the "DeadTime"
    /// key for that index is at least 3, e.g. gameProcess 2 in scene 3 with DeadTime3 at 3.
    /// </summary>
    void Dead(object args)
    {
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        if (specialEnd) return;
        transform.GetChild(2).gameObject.SetActive(true);
        transform.GetChild(2).GetChild(0).GetChild(2).gameObject.SetActive(false);
        if (SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings-1) return;
        int deadTime = PlayerPrefs.GetInt("DeadTime" + SceneManager.GetActiveScene().buildIndex.ToString(), 0);
        Debug.Log(deadTime);
        if (GameMoneyCtr.getData().gameProcess + 1 == SceneManager.GetActiveScene().buildIndex && deadTime >= 3)
            transform.GetChild(2).GetChild(0).GetChild(2).gameObject.SetActive(true);
    }
    /// <summary>
    /// StopAllCoroutines cancels a pending countDown, so pausing within a second of resuming keeps
    /// ContinueGame from being posted.
    /// </summary>
    public void PaulseGame()
    {
        MessageCenter.Instance.PostEvent(GameLogicEventType.ChooseSetting, null);
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(true);
        StopAllCoroutines();
    }

    /// <summary>
    /// EndDofEffect is posted at once, and ContinueGame one second later through countDown.
    /// </summary>
    public void RecoverGame()
    {
        MessageCenter.Instance.PostEvent(GameLogicEventType.EndDofEffect, null);
        StartCoroutine(countDown());
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(false);
    }

    public void RestartLevel()
    {
        MessageCenter.Instance.PostEvent(GameLogicEventType.RestartLevel, null);
    }

    public void NextLevel()
    {
        MessageCenter.Instance.PostEvent(GameLogicEventType.NextLevel, null);
    }

    /// <summary>
    /// WaitForSecondsRealtime counts unscaled time, so the wait still ends when Time.timeScale is
    /// zero.
    /// </summary>
    IEnumerator countDown()
    {
        yield return new WaitForSecondsRealtime(1);
        MessageCenter.Instance.PostEvent(GameLogicEventType.ContinueGame, null);
    }
}
