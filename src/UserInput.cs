/*
 * Turns touch input into character and camera control, and gates the skill button. Each frame,
 * Update first reads the left-half joystick and the right-half camera drag. It then freezes
 * everything while paused or before the game starts. Otherwise it starts the character once the
 * countdown passes and sets the skill press flags on CharacterCtr if the cooldown, use-count and
 * energy limits allow. Skill sets the click and hold flags through Click/DeClick and Hold/DeHold.
 * PaulseDof shares the pause event with this class.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UserInput : MonoSingleton<UserInput>
{
    public CharacterCtr characterCtr;

    Vector3 inputDir;

    public bool ableToUseSkill;//galaxy：ableToTel

    /// <summary>
    /// Cooldown in seconds between skill triggers, measured from lastTriggerTime on unscaled time.
    /// </summary>
    public float intervalCD;
    public bool limitTime;
    /// <summary>
    /// Remaining uses when limitTime is set; each triggered click takes one.
    /// </summary>
    public int useTimeLimit;
    public int useTimeLimit_max;
    public bool limitEnergy;
    /// <summary>
    /// When limitEnergy is set, holding drains this by one per unscaled second.
    /// </summary>
    public float energyCount;
    public float energyCount_max;
    public float lastTriggerTime;
    public EventSystem es;
    public float holdingBar;
    public bool isPaulseGame;
    public RectTransform uiPos;
    public RectTransform uiPos2;
    public CinemachineFreeLook Vcam;
    private void Start()
    {
        characterCtr = GetComponentInChildren<CharacterCtr>();
        Vcam = GetComponentInChildren<CinemachineFreeLook>();
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.ChooseSetting, PaulseGame);//暂停设置
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.ContinueGame, RecoverGame);//恢复进程
    }

    private void OnDestroy()
    {
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.ChooseSetting, PaulseGame);
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.ContinueGame, RecoverGame);
    }
    private void Update()
    {
        // Input is read before the pause check, so the joystick graphic and camera still respond
        // while paused.
        MobileCtr();
        CameraMobileCtr();

        // Paused or not started: movement is cleared and timeScale set to 0, and the skill flags
        // keep their last values.
        if (isPaulseGame || !MonoSingleton<LevelManager>.Instance.GameStart)//未开始游戏或暂停
        {
            characterCtr.affectTime = false;
            characterCtr.start = false;
            characterCtr.move = Vector3.zero;
            Time.timeScale = 0;
            return;
        }

        //counting down;
        if (MonoSingleton<LevelManager>.Instance.gameTimer > ConstData.startCountDown)
        {
            // The character starts only once gameTimer passes the start countdown.
            characterCtr.start = true;
            characterCtr.affectTime = true;
        }


        //trigger skill
        bool interval = Time.unscaledTime - lastTriggerTime >= intervalCD;//冷却时间过后
        // These gates are repeated in Skill.Update to decide whether the button is shown.
        bool limitble = (limitTime && useTimeLimit > 0 || !limitTime);//limitT=use limit>0
        bool energyble = (limitEnergy && energyCount > 0) || (!limitEnergy);
        // The trigger stamps lastTriggerTime, so with a positive intervalCD the interval check
        // fails next frame and startPressSkillBtn stays true for only one frame.
        if (onclick && interval && limitble && ableToUseSkill && energyble)//下一个点击或下选择技能时间间隔过后
        {
            characterCtr.startPressSkillBtn = true;
            lastTriggerTime = Time.unscaledTime;
            if (limitTime)
            {
                useTimeLimit--;
            }
        }
        else
        {
            characterCtr.startPressSkillBtn = false;
        }


        // Interval is computed before this frame's stamp, so a click and hold in the same frame
        // both pass.
        if (onhold && interval && limitble && ableToUseSkill && energyble)
        {
            characterCtr.stayPressSkillBtn = true;
            if (limitEnergy)
            {
                // Example: energyCount 3 allows about three seconds of held skill before energyble
                // fails.
                energyCount -= Time.unscaledDeltaTime;
            }
        }
        else
        {
            characterCtr.stayPressSkillBtn = false;
        }

        // Set last, so the direction from MobileCtr reaches the character only while playing.
        characterCtr.move = inputDir;//运行方向
    }


    void MobileCtr()
    {
        // Character 7 can use the skill only while its ableToTel flag is set, and all other
        // characters always can.
        ableToUseSkill = (characterCtr.characterIndex == 7 && characterCtr.ableToTel)||(characterCtr.characterIndex != 7);

        // Reset each frame, so with no joystick touch the character stops.
        inputDir = Vector3.zero;

        if (Input.touchCount > 0)
        {
            foreach (Touch t in Input.touches)
            {
                // Only a touch that begins on the left half and not over UI starts the joystick,
                // and its finger is then tracked.
                if (t.phase == TouchPhase.Began && t.position.x < Screen.width * 0.5f && !es.IsPointerOverGameObject(t.fingerId))
                {
                    startctr = true;
                    tcLF = t;
                    startPos = t.position;
                    uiPos.position = t.position;
                }
                if (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved)
                {
                    if (t.fingerId == tcLF.fingerId && startctr)
                    {
                        Vector2 dis = t.position - startPos;
                        uiPos.position = startPos;
                        // The knob graphic is clamped to 175 pixels from the start point, but the
                        // direction ignores this limit.
                        if (dis.magnitude > 175)
                        {
                            uiPos2.position = startPos + dis.normalized * 175;
                        }
                        else
                        {
                            uiPos2.position = t.position;
                        }

                        // Normalizing keeps only the direction, so any drag gives full-length
                        // input. A touch resting at its start gives zero.
                        dis = dis.normalized;
                        inputDir = dis.x * Camera.main.transform.right + dis.y * Camera.main.transform.forward;
                        // Flattened to the ground plane, so camera pitch does not tilt movement.
                        // Example: dragging straight up moves along the camera's flat forward.
                        inputDir.y = 0;
                        inputDir = inputDir.normalized;
                    }
                }
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    if (startctr && t.fingerId == tcLF.fingerId)
                    {
                        startctr = false;
                    }
                }
            }
        }
    }
    Vector2 camCtrStartPos;
    bool camctr;
    Touch cameraCtr;
    void CameraMobileCtr()
    {
        if (Input.touchCount > 0)
        {
            foreach (var t in Input.touches)
            {

                // Any touch over UI, even from a different finger, ends the camera drag.
                if (es.IsPointerOverGameObject(t.fingerId))
                {
                    camctr = false;
                    continue;
                }
                if (t.phase == TouchPhase.Began && t.position.x > Screen.width * 0.5f)
                {
                    camctr = true;
                    cameraCtr = t;
                    camCtrStartPos = t.position;
                }
                if (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved)
                {

                    if (t.fingerId == cameraCtr.fingerId && camctr)
                    {
                        // Horizontal drag turns the FreeLook X axis at 7.5 per pixel-second.
                        // Vertical drag uses 0.05 because the FreeLook Y axis value spans 0 to 1.
                        Vcam.m_XAxis.Value += t.deltaPosition.x * Time.unscaledDeltaTime * 7.5f;
                        Vcam.m_YAxis.Value += t.deltaPosition.y * Time.unscaledDeltaTime * 0.05f;
                    }
                }
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    if (camctr && t.fingerId == cameraCtr.fingerId)
                    {
                        camctr = false;
                    }
                }
            }
        }
    }


    void PaulseGame(object arg)
    {
        isPaulseGame = true;
    }

    void RecoverGame(object arg)
    {
        isPaulseGame = false;
    }



    /// <summary>
    /// Click and hold state, set by the Skill button and read in Update.
    /// </summary>
    bool onclick;
    bool onhold;


    public void Click()
    {
        onclick = true;
    }
    public void DeClick()
    {
        onclick = false;
    }
    public void Hold()
    {
        onhold = true;
    }
    public void DeHold()
    {
        onhold = false;
    }







    /// <summary>
    /// Joystick state: whether a drag is active, the touch being tracked, and where it began.
    /// </summary>
    bool startctr;
    Touch tcLF;
    Vector2 startPos;
}
