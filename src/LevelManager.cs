/*
 * Runs the rendering settings, character stats and flow of each scene. In the lobby (build index
 * 0), Start only listens for graphics-setting changes. In a level scene it also listens for win,
 * death, restart and next-level events, and Update holds Time.timeScale at 0 until
 * SetPlayerToStart sets GameStart. Update then counts the run time in unscaled seconds, releases
 * the player once the start countdown has passed, and posts Win when the player comes within 1
 * unit of endPoint. Win pays money and a random chest into the saved game data and keeps the best
 * time for each scene in PlayerPrefs.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelManager : MonoSingleton<LevelManager>
{

    /// <summary>
    /// Update ends the run when the player is less than 1 unit from endPoint.
    /// </summary>
    public Transform startPoint, endPoint;
    public CharacterCtr player;

    /// <summary>
    /// Set either on reaching endPoint or by Dead; once true, gameTimer stops and the finish check
    /// is skipped.
    /// </summary>
    public bool isOver;

    public CharacterProfile profile;

    public bool lobby;

    public Transform endUI;
    /// <summary>
    /// False until SetPlayerToStart runs; while it is false, Update forces Time.timeScale to 0
    /// every frame.
    /// </summary>
    public bool GameStart;

    /// <summary>
    /// Materials for the chest addBox shows: gold for its highest roll band, slive for the middle
    /// band, black for the lowest.
    /// </summary>
    public Material gold, slive, black;

    [Header("ASSET PROFILE")]
    public UniversalRenderPipelineAsset high;
    public UniversalRenderPipelineAsset low;

    [Header("通关计时")]
    public float gameTimer = 0;

    public Transform baseUI;

    public Animator spawnMachine;

    private void Awake()
    {
        // Turns off the whole unityLogger, so the Debug.Log calls below print nothing.
        UnityEngine.Debug.unityLogger.logEnabled = false;
    }
    // Start is called before the first frame update
    void Start()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");

        // Both assets must be loaded before SetGraph(null) below, which picks one of them.
        high = (UniversalRenderPipelineAsset)Resources.Load("Pipeline/HighAsset");
        low = (UniversalRenderPipelineAsset)Resources.Load("Pipeline/LowAsset");

        SetGraph(null);


        // SetProfileData reads this profile, so it has to be loaded before the call in the level
        // branch.
        profile = (CharacterProfile)Resources.Load("Data/New Character Profile");
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            // Time.timeScale carries over between scene loads, and a level scene sets it to 0
            // before play starts, so the lobby restores normal speed.
            Time.timeScale = 1;
            MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.ChangeGraphSetting, SetGraph);
        }
        else
        {
            MonoSingleton<UserInput>.Instance.Vcam.m_Lens.FieldOfView = PlayerPrefs.GetFloat("FOV", 40);
            gameTimer = 0;
            GameStart = false;
            // Applies the stats of the character the player object already holds; SetPlayerToStart
            // applies them again for the character that is picked.
            SetProfileData(player.characterIndex, player.characterLevel);
            MonoSingleton<CameraCtr>.Instance.SetTarget(player.transform);
            isOver = false;
            MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.Win, Win);
            MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.CharacterDead, Dead);
            MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.RestartLevel, ResetLevel);
            MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.NextLevel, NextLevel);
            MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.ChangeGraphSetting, SetGraph);
        }
    }


    private void OnDestroy()
    {

        // Takes the same branch as Start, so each listener added there is removed here.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.ChangeGraphSetting, SetGraph);
        }
        else
        {
            MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.Win, Win);
            MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.CharacterDead, Dead);
            MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.RestartLevel, ResetLevel);
            MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.NextLevel, NextLevel);
            MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.ChangeGraphSetting, SetGraph);
        }
    }

    /// <summary>
    /// A PlayGraph value of 1 (the default) selects the high pipeline and anything else the low
    /// one; a PlayFrame value of 1 (the default) caps the frame rate at 30, and anything else at
    /// 60. The event argument is ignored, so Start can call this with null.
    /// </summary>
    private void SetGraph(object args)
    {

        if (PlayerPrefs.GetInt(ConstData.PlayGraph, 1) == 1)
        {
            GraphicsSettings.renderPipelineAsset = high;
        }
        else
        {
            GraphicsSettings.renderPipelineAsset = low;
        }

        Application.targetFrameRate = PlayerPrefs.GetInt(ConstData.PlayFrame, 1) == 1 ? 30 : 60;
    }


    /// <summary>
    /// Plays the win timeline and audio on child 1 and hides baseUI. The reward then depends on
    /// whether this scene is the next one unlocked: its build index must equal the saved
    /// gameProcess + 1. In that case progress advances and the money is 100 to 119; otherwise it is
    /// a replay paid a quarter of that.
    /// </summary>
    private void Win(object args)
    {
        Debug.Log("FINISH ++" + SceneManager.GetActiveScene().buildIndex);
        Umeng.GA.FinishLevel("level" + SceneManager.GetActiveScene().buildIndex);

        transform.GetChild(1).GetComponent<PlayableDirector>().Play();
        transform.GetChild(1).GetComponent<AudioSource>().Play();


        baseUI.gameObject.SetActive(false);


        if (PlayerPrefs.GetInt(ConstData.PlayCtrAudio, 1) == 1)
            StartCoroutine(delayWinVoice());
        //解除逻辑，增加currentmax值，增加钱
        if (GameMoneyCtr.getData().gameProcess + 1 == SceneManager.GetActiveScene().buildIndex)
        {
            // First clear of this scene: progress moves on by one and is clamped to the last build
            // index, so with 10 scenes in the build it never goes past 9.
            var curData = GameMoneyCtr.getData();
            curData.gameProcess += 1;
            curData.gameProcess = Mathf.Clamp(curData.gameProcess, 0, SceneManager.sceneCountInBuildSettings - 1);
            // Random.Range with int arguments leaves out the upper bound, so the reward is 100 to
            // 119.
            var result = Random.Range(100, 120);
            curData.money += result;

            //UI show
            endUI.GetChild(0).Find("Money").GetComponent<Text>().text = "发条奖励 : " + result;
            // The shown time leaves out the countdown: with a countdown of 3 and gameTimer at
            // 23.4, this shows 20.4.
            endUI.GetChild(0).Find("Time").GetComponent<Text>().text = "通关用时 : " + (gameTimer - ConstData.startCountDown).ToString("f1");

            // The key is the build index plus "SPEED" (e.g. "3SPEED"), and 0 means no record yet.
            // With a record, it keeps the smaller time and shows it; on the first finish, the
            // FastTime line is hidden and the current time becomes the record.
            if (PlayerPrefs.GetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", 0) > 0)
            {
                if (gameTimer - ConstData.startCountDown < PlayerPrefs.GetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", 0))
                {
                    PlayerPrefs.SetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", gameTimer - ConstData.startCountDown);
                }

                endUI.GetChild(0).Find("FastTime").GetComponent<Text>().enabled = true;
                endUI.GetChild(0).Find("FastTime").GetComponent<Text>().text = "记录最快用时 : "
                + PlayerPrefs.GetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", 0).ToString("f1");
            }
            else
            {
                endUI.GetChild(0).Find("FastTime").GetComponent<Text>().enabled = false;
                PlayerPrefs.SetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", gameTimer - ConstData.startCountDown);
            }


            // Rolls the chest into the same curData before setData saves it, so money, progress
            // and chest count are written together.
            addBox(ref curData);

            GameMoneyCtr.setData(curData);
        }
        else
        {//补偿钱
            // Replay: progress is left unchanged.
            var curData = GameMoneyCtr.getData();
            //补偿钱
            var result = (Random.Range(100, 120)) / 4;
            curData.money += result;

            endUI.GetChild(0).Find("Money").GetComponent<Text>().text = "发条奖励 : " + result;
            endUI.GetChild(0).Find("Time").GetComponent<Text>().text = "通关用时 : " + (gameTimer - ConstData.startCountDown).ToString("f1");



            if (PlayerPrefs.GetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", 0) > 0)
            {
                if (gameTimer - ConstData.startCountDown < PlayerPrefs.GetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", 0))
                {
                    PlayerPrefs.SetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", gameTimer - ConstData.startCountDown);
                }

                endUI.GetChild(0).Find("FastTime").GetComponent<Text>().enabled = true;
                endUI.GetChild(0).Find("FastTime").GetComponent<Text>().text = "记录最快用时 : "
                + PlayerPrefs.GetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", 0).ToString("f1");
            }
            else
            {
                endUI.GetChild(0).Find("FastTime").GetComponent<Text>().enabled = false;
                PlayerPrefs.SetFloat(SceneManager.GetActiveScene().buildIndex + "SPEED", gameTimer - ConstData.startCountDown);
            }




            //额外奖励
            addBox(ref curData);

            GameMoneyCtr.setData(curData);

        }
        // Opens the end panel; endShow clears the same "Show" flag.
        endUI.GetComponent<Animator>().SetBool("Show", true);
    }

    /// <summary>
    /// Rolls a value from 0 to 1. At 0.25 or below there is no chest: child 3 is shown, the chest
    /// (child 4) is hidden and the Extra line is hidden. Above that, child 3's mesh is hidden and
    /// the chest is shown. Above 0.85 it adds a level-2 box with gold; above 0.625 a level-1 box
    /// with slive; otherwise a level-0 box with black. curData is passed by ref so the counts land
    /// in the data the caller saves.
    /// </summary>
    public void addBox(ref GameData curData)
    {
        //额外奖励
        var extra = Random.Range(0f, 1f);

        if (extra > 0.25)
        {
            transform.GetChild(1).GetChild(3).gameObject.GetComponent<MeshRenderer>().enabled = false;
            transform.GetChild(1).GetChild(4).gameObject.SetActive(true);
            if (extra > 0.85f)
            {
                endUI.GetChild(0).Find("Extra").GetComponent<Text>().text = "额外奖励 : 稀有宝箱";


                transform.GetChild(1).GetChild(4).gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material = gold;

                curData.lv2_BoxCount++;
            }
            else if (extra > 0.625f)
            {
                endUI.GetChild(0).Find("Extra").GetComponent<Text>().text = "额外奖励 : 高级宝箱";

                transform.GetChild(1).GetChild(4).gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material = slive;
                curData.lv1_BoxCount++;
            }
            else
            {
                endUI.GetChild(0).Find("Extra").GetComponent<Text>().text = "额外奖励 : 普通宝箱";
                
                transform.GetChild(1).GetChild(4).gameObject.GetComponentInChildren<SkinnedMeshRenderer>().material = black;
                curData.lv0_BoxCount++;
            }
        }
        else
        {
            transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
            transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
            endUI.GetChild(0).Find("Extra").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits half a second, then plays the win clip for the current characterIndex at the player's
    /// position.
    /// </summary>
    IEnumerator delayWinVoice()
    {
        yield return new WaitForSeconds(0.5f);
        AudioSource.PlayClipAtPoint(player.winAd[player.characterIndex], player.transform.position);
    }





    /// <summary>
    /// Adds one to the death count stored under "DeadTime" plus the build index, plays the defeat
    /// clip if audio is on, and posts StartDofEffect. It then sets isOver, which stops the timer
    /// and the finish check.
    /// </summary>
    private void Dead(object args)
    {
        Debug.Log("PLAYER --" + SceneManager.GetActiveScene().buildIndex);
        Umeng.GA.FailLevel("level" + SceneManager.GetActiveScene().buildIndex);


        var curDead = PlayerPrefs.GetInt("DeadTime" + SceneManager.GetActiveScene().buildIndex, 0);
        curDead++;
        PlayerPrefs.SetInt("DeadTime" + SceneManager.GetActiveScene().buildIndex, curDead);


        if (PlayerPrefs.GetInt(ConstData.PlayCtrAudio, 1) == 1)
        {
            AudioSource.PlayClipAtPoint(player.defeateAd[player.characterIndex], player.transform.position);
        }
        MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.StartDofEffect, null);
        isOver = true;
    }

    /// <summary>
    /// Public, so it can be called from outside this class to close the end panel.
    /// </summary>
    public void endShow()
    {
        endUI.GetComponent<Animator>().SetBool("Show", false);
    }


    /// <summary>
    /// Reloads the active scene by name, which runs Start again and resets gameTimer and GameStart.
    /// </summary>
    private void ResetLevel(object args)
    {

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void NextLevel(object args)
    {
        // After the last build scene this wraps round to the lobby, index 0.
        SceneManager.LoadScene((SceneManager.GetActiveScene().buildIndex + 1) % SceneManager.sceneCountInBuildSettings);
    }





    // Update is called once per frame
    void Update()
    {
        // The lobby has no player or run, so all level logic is skipped.
        if (SceneManager.GetActiveScene().buildIndex == 0)
            return;

        if (!GameStart)
        {

            // Holds the game frozen before start; gameTimer does not advance yet either, because
            // it only counts below this return.
            Time.timeScale = 0;
            return;
        }

        //开始游戏
        if (gameTimer > ConstData.startCountDown)
        {
            // baseUI is turned on only in the first quarter second after the countdown, so it is
            // shown once, and later hides such as the one in Win stay in effect.
            if (gameTimer < ConstData.startCountDown + 0.25f)
                baseUI.gameObject.SetActive(true);
            player.start = true;
        }


        // Uses unscaled time so the count does not depend on Time.timeScale; it pauses while the
        // game is paused and stops for good once isOver is set.
        if (!isOver && !MonoSingleton<UserInput>.Instance.isPaulseGame)
        {
            gameTimer += Time.unscaledDeltaTime;
        }

        //判定完成
        if (!isOver)
            if (Vector3.Distance(player.transform.position, endPoint.position) < 1f)
            {
                // isOver is set before Win is posted, so the win fires only once.
                isOver = true;
                endPoint.GetComponentInChildren<Animator>().SetBool("win", true);

                Debug.Log("GameOver");

                MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.Win, null);
            }

        //音频开关
        if (Time.timeScale == 0)
        {
            // Audio is paused whenever time is frozen, including the hold before start.
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.pause = false;
        }


        // The P key reloads the current scene through the delayed changeScene.
        if (Input.GetKeyDown(KeyCode.P))
        {
            changeScene(SceneManager.GetActiveScene().buildIndex);
        }
    }

    //游戏开始
    public void SetPlayerToStart(int index, int level)
    {
        // Applies the chosen character and its level, then sets GameStart so Update stops forcing
        // Time.timeScale to 0 and the countdown can start.
        Debug.Log("PLAYER ++" + SceneManager.GetActiveScene().buildIndex);
        Umeng.GA.StartLevel("level" + SceneManager.GetActiveScene().buildIndex);
        player.characterIndex = index;
        MonoSingleton<LevelManager>.Instance.SetProfileData(index, level);
        player.SetUpdateSkin();
        GameStart = true;


        spawnMachine.SetBool("Start", true);

        player.ShowStartEffect();
    }

    //开始画面
    public void SetPlayerToShow(int index)
    {
        // Preview only: it always uses level 0 stats and leaves GameStart unchanged.
        player.characterIndex = index;
        MonoSingleton<LevelManager>.Instance.SetProfileData(index, 0);
        player.SetUpdateSkin();

        player.SetShow();
    }

    public void changeScene(int targetLevel)
    {
        // The coroutine is started by name with no argument, so the scene index is passed in this
        // field; a second call before the load replaces it.
        target = targetLevel;
        StartCoroutine("changeDelay");
    }

    int target;
    IEnumerator changeDelay()
    {
        // Posts ChangeScene first, then waits one real-time second, so the load still happens
        // while Time.timeScale is 0.
        MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.ChangeScene, null);
        yield return new WaitForSecondsRealtime(1);
        SceneManager.LoadScene(target);
    }



    /// <summary>
    /// characterIndex must be a valid index into profile.baseData. Jump height is set only for
    /// characters 0, 1 and 2; any other index keeps its previous value. Level 0, 1 and 2 pick tiers
    /// 1 to 3, and any other level (e.g. 3 or -1) falls back to tier 3.
    /// </summary>
    public void SetProfileData(int characterIndex, int level)
    {
        player.GetComponent<CharacterCtr>().speed = profile.baseData[characterIndex].speed;
        if (characterIndex == 0)
        {
            player.GetComponent<CharacterCtr>().jumpHeight = profile.jumpHeight;
        }
        if (characterIndex == 1)
        {
            player.GetComponent<CharacterCtr>().jumpHeight = profile.basejumpHeight2;
        }
        if (characterIndex == 2)
        {
            player.GetComponent<CharacterCtr>().jumpHeight = profile.basejumpHeight3;
        }

        // jumpHeight2 and downGravity are set for every character, whatever its index.
        switch (level)
        {
            case 0:
                player.GetComponent<CharacterCtr>().jumpHeight2 = profile.jumpHeight2_1;
                break;
            case 1:
                player.GetComponent<CharacterCtr>().jumpHeight2 = profile.jumpHeight2_2;
                break;
            case 2:
                player.GetComponent<CharacterCtr>().jumpHeight2 = profile.jumpHeight2_3;
                break;
            default:
                player.GetComponent<CharacterCtr>().jumpHeight2 = profile.jumpHeight2_3;
                break;
        }

        switch (level)
        {
            case 0:
                player.GetComponent<CharacterCtr>().downGravity = profile.downGravity1;
                break;
            case 1:
                player.GetComponent<CharacterCtr>().downGravity = profile.downGravity2;
                break;
            case 2:
                player.GetComponent<CharacterCtr>().downGravity = profile.downGravity3;
                break;
            default:
                player.GetComponent<CharacterCtr>().downGravity = profile.downGravity3;
                break;
        }

        // Characters 3, 4 and 11 all write scaleTime, each from a different profile field.
        // Characters 3, 4, 6, 7 and 9 have per-level values, 8 and 11 have a single value, and
        // other indices get no extra field.
        if (characterIndex == 3)
        {
            switch (level)
            {
                case 0:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.totalSpeed1;
                    break;
                case 1:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.totalSpeed2;
                    break;
                case 2:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.totalSpeed3;
                    break;
                default:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.totalSpeed3;
                    break;
            }
        }

        if (characterIndex == 4)
        {
            switch (level)
            {
                case 0:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.trapSpeed1;
                    break;
                case 1:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.trapSpeed2;
                    break;
                case 2:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.trapSpeed3;
                    break;
                default:
                    player.GetComponent<CharacterCtr>().scaleTime = profile.trapSpeed3;
                    break;
            }
        }

        if (characterIndex == 6)
        {
            switch (level)
            {
                case 0:
                    player.GetComponent<CharacterCtr>().speedInterval = profile.speedInterval1;
                    player.GetComponent<CharacterCtr>().rushSpeed = profile.rushSpeed1;
                    break;
                case 1:
                    player.GetComponent<CharacterCtr>().speedInterval = profile.speedInterval2;
                    player.GetComponent<CharacterCtr>().rushSpeed = profile.rushSpeed2;
                    break;
                case 2:
                    player.GetComponent<CharacterCtr>().speedInterval = profile.speedInterval3;
                    player.GetComponent<CharacterCtr>().rushSpeed = profile.rushSpeed3;
                    break;
                default:
                    player.GetComponent<CharacterCtr>().speedInterval = profile.speedInterval3;
                    player.GetComponent<CharacterCtr>().rushSpeed = profile.rushSpeed3;
                    break;
            }
        }

        if (characterIndex == 7)
        {
            switch (level)
            {
                case 0:
                    player.GetComponent<CharacterCtr>().tranPortDistance = profile.tranPortDistance1;
                    break;
                case 1:
                    player.GetComponent<CharacterCtr>().tranPortDistance = profile.tranPortDistance2;
                    break;
                case 2:
                    player.GetComponent<CharacterCtr>().tranPortDistance = profile.tranPortDistance3;
                    break;
                default:
                    player.GetComponent<CharacterCtr>().tranPortDistance = profile.tranPortDistance3;
                    break;
            }
        }

        if (characterIndex == 8)
        {
            player.GetComponent<CharacterCtr>().rushAddSpeed = profile.rushAddSpeed;
        }

        if (characterIndex == 9)
        {
            switch (level)
            {
                case 0:
                    player.GetComponent<CharacterCtr>().stopDistance = profile.distance1;
                    break;
                case 1:
                    player.GetComponent<CharacterCtr>().stopDistance = profile.distance2;
                    break;
                case 2:
                    player.GetComponent<CharacterCtr>().stopDistance = profile.distance3;
                    break;
                default:
                    player.GetComponent<CharacterCtr>().stopDistance = profile.distance3;
                    break;
            }
        }


        if (characterIndex == 11)
        {
            player.GetComponent<CharacterCtr>().scaleTime = profile.speedUp;
        }

        // The current use-time limit and energy count are set to the same values as their
        // maximums, so each call refills them.
        MonoSingleton<UserInput>.Instance.intervalCD = profile.baseData[characterIndex].intervalCD;
        MonoSingleton<UserInput>.Instance.limitTime = profile.baseData[characterIndex].limitTime;
        MonoSingleton<UserInput>.Instance.useTimeLimit = profile.baseData[characterIndex].useTimeLimit;
        MonoSingleton<UserInput>.Instance.useTimeLimit_max = profile.baseData[characterIndex].useTimeLimit;

        MonoSingleton<UserInput>.Instance.limitEnergy = profile.baseData[characterIndex].limitEnergy;
        MonoSingleton<UserInput>.Instance.energyCount = profile.baseData[characterIndex].energyCount;
        MonoSingleton<UserInput>.Instance.energyCount_max = profile.baseData[characterIndex].energyCount;
    }
}
