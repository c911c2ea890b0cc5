/*
 * Moves a player character through a CharacterController. Other code writes the inputs `move`,
 * `startPressSkillBtn` and `stayPressSkillBtn`; `Update` reads them to apply gravity, walking,
 * forward blocking and a skill chosen by `characterIndex` (0–11). `FixedUpdate` carries the
 * character along with any non-trigger collider just below it. Skins are the first twelve
 * children, indexed like `characterIndex`. `SetSkin` or `SetUpdateSkin` must run before `Update`
 * reaches the animator, because only they assign it. `Update` does nothing past the debug keys
 * until `start` is true or while `die` holds, and `getHit` ends play by restoring time scale and
 * posting `CharacterDead`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;

public class CharacterCtr : MonoBehaviour
{
    [Header("Attribute")] public int characterIndex;

    public int characterLevel;

    public float speed = 10;
    public float gravity = 10;
    public bool canJump = true;
    public float jumpHeight = 2;
    public float jumpHeight2 = 3;
    /// <summary>
    /// Stays negative so the jump formula `sqrt(height * -2 * Gravity)` gets a positive root.
    /// Character 2 swaps it to `downGravity` while gliding and `Update` resets it to -9.8
    /// otherwise.
    /// </summary>
    public float Gravity = -9.8f;
    /// <summary>
    /// Only the y part is changed in this class: gravity adds to it, jumps raise it and landing
    /// zeroes it.
    /// </summary>
    public Vector3 _velocity;
    public float GroundCheckDistance = 0.2f;

    /// <summary>
    /// Shared by the downward support ray in `FixedUpdate` and the forward blocking ray in
    /// `Update`.
    /// </summary>
    [Header("ForwdBlockCheck")] public float forCheckDis = 1;
    public float offsetHeight = 0.1f;

    [Header("GroundCheck")] public bool _isGrounded;

    [Header("Component")] private Animator animator;

    private CharacterController ctr;
    private AudioSource ad;

    public float downGravity = -2;

    /// <summary>
    /// Time scale used by characters 3, 4 and 11. `fixedDeltaTime` is scaled with it so physics
    /// steps stay as frequent in real time.
    /// </summary>
    public float scaleTime = 0.5f;


    /// <summary>
    /// Length of a character 6 rush, and also the divisor that fades the rush speed from full to
    /// zero.
    /// </summary>
    public float speedInterval = 0.5f;
    public float rushSpeed = 8;


    [Space(height: 10)] [Header("SpawnEffect")]
    public float showSpeed ;

    /// <summary>
    /// When true, `Update` ramps the skin shader value from 0 toward 1 using unscaled time.
    /// </summary>
    private bool startShowAnimation;

    private float timer;


    [Header("STATE")] public bool start;
    public bool die;

    [Header("Audio")] public AudioClip walkAd;
    public AudioClip dieAd;

    public AudioClip[] winAd;
    public AudioClip[] defeateAd;

    [Header("Input")] public Vector2 inputDir;

    /// <summary>
    /// Summed by `ExtraForce`, applied once in `Update`'s `Move` as units per second, then cleared,
    /// so each force lasts one frame.
    /// </summary>
    private Vector3 extraFoce;

    private RaycastHit hit;
    /// <summary>
    /// Tracks the collider under the character so `FixedUpdate` can add that collider's
    /// displacement between physics steps.
    /// </summary>
    public bool isLastFrameHaveItem;

    public Transform lastFrameTrans;

    public Vector3 lastFrameTransPos;
    public Vector3 lastFrameRot;

    private void Awake()
    {
        timer = 0;
        start = false;
        ad = GetComponent<AudioSource>();
        ctr = GetComponent<CharacterController>();

        die = false;
        foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            // `sharedMaterial` is the material asset itself, so every renderer using the same
            // material also gets the value 1.
            item.sharedMaterial.SetFloat("Vector1_C399F504", 1);
        }
    }

    [Header("SUPER SKILL")] public LayerMask goundCheckMask;

    private bool hasSecJump;
    /// <summary>
    /// Set only by the ground jump; the double jump waits 0.3 s after it.
    /// </summary>
    private float lastJumpTime;

    public float speedTimer = 0;
    public float tranPortDistance = 2;
    /// <summary>
    /// Gate for character 7's teleport; this class never sets it.
    /// </summary>
    public bool ableToTel;
    public bool toTel = false;
    private float startTelTimer = 0;
    public float stopTime=1;
    public float stopDistance=5;

    private float curSpeed;
    public float rushAddSpeed = 1.5f;

    /// <summary>
    /// Seconds left before `RecoverNearTraps` resumes the traps frozen by character 9.
    /// </summary>
    private float stopTimer;

    private void FixedUpdate()
    {
        // The ray starts 0.1 above the pivot along local up, so a surface level with the feet is
        // still hit.
        if (Physics.Raycast(transform.position+transform.up*0.1f, Vector3.down, out hit, forCheckDis))
        {
            
            if (!hit.collider.isTrigger)
            {
                
                // Displacement is only inherited from the third step in a row over the same
                // collider. The first step only sets the flag, the second records the transform,
                // and from the third on the delta is applied.
                if (isLastFrameHaveItem)
                {
                    
                    if (lastFrameTrans == hit.transform)
                    {
                        // The delta is taken against the stored position, which is refreshed right
                        // after. Each step therefore adds only the platform's motion since the
                        // previous step.
                        transform.position += hit.transform.position - lastFrameTransPos;

                        ctr.Move(hit.transform.position - lastFrameTransPos);

                        lastFrameTransPos = hit.transform.position;
                    }
                    else
                    {
                        lastFrameTrans = hit.transform;
                        lastFrameTransPos = hit.transform.position;
                    }
                }
                
                isLastFrameHaveItem = true;
            }
            else
            {
                // Over a trigger or nothing, tracking is reset so the next surface starts its own
                // three-step sequence.
                transform.SetParent(null);
                isLastFrameHaveItem = false;
                lastFrameTrans = null;
            }
        }
        else
        {
            transform.parent = null;
            isLastFrameHaveItem = false;
            lastFrameTrans = null;
        }
    }

    void Update()
    {
        ctr.detectCollisions = true;
        if (startShowAnimation)
        {
            // Unscaled time keeps the effect running while time is slowed or frozen. The shader
            // value is timer / startCountDown: with startCountDown at 3 and showSpeed 1, it is 0.5
            // after 1.5 s.
            timer += Time.unscaledDeltaTime * showSpeed;
            foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                item.sharedMaterial.SetFloat("Vector1_C399F504", timer * (1f / ConstData.startCountDown));
            }

            if (timer >= ConstData.startCountDown)
            {
                startShowAnimation = false;
            }
        }

        // Q and E step the skin forward and back with wrap (11→0 and 0→11); R cycles the level 0,
        // 1, 2. Each change is stored through LevelManager before the skin is switched.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            characterIndex++;
            characterIndex %= 12;
            MonoSingleton<LevelManager>.Instance.SetProfileData(characterIndex,characterLevel);
            SetUpdateSkin();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            characterLevel++;
            characterLevel %= 3;
            MonoSingleton<LevelManager>.Instance.SetProfileData(characterIndex,characterLevel);
            SetUpdateSkin();
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            characterIndex--;
            if (characterIndex < 0)
            {
                characterIndex = 11;
            }
            MonoSingleton<LevelManager>.Instance.SetProfileData(characterIndex,characterLevel);
            SetUpdateSkin();
        }

        if (!start || die)
        {
            return;
        }

        // `deltaTime` moves this character. Characters 4 and 5 switch it to unscaled time so they
        // keep normal speed while the world slows or freezes.
        deltaTime = Time.deltaTime;
        // Time-scale writes happen only when `affectTime` is set. Character 11 applies `scaleTime`
        // without the button.
        if ((characterIndex == 3 || characterIndex == 4 || characterIndex == 5 || characterIndex == 11) && affectTime)
        {
            if (characterIndex == 3)
            {
                if (stayPressSkillBtn)
                {
                    
                    Time.timeScale = scaleTime;
                    Time.fixedDeltaTime = scaleTime * 0.02f;
                    deltaTime = Time.deltaTime;
                }
                else
                {
                    Time.timeScale = 1f;
                    Time.fixedDeltaTime = 0.02f;
                }
            }

            if (characterIndex == 4)
            {
                if (stayPressSkillBtn)
                {
                    Time.timeScale = scaleTime;
                    Time.fixedDeltaTime = scaleTime * 0.02f;
                    deltaTime = Time.unscaledDeltaTime;
                }
                else
                {
                    Time.timeScale = 1f;
                    Time.fixedDeltaTime = 0.02f;
                }
            }
            if (characterIndex == 5)
            {
                if (stayPressSkillBtn)
                {
                    // A time scale of 0 stops scaled time; only the unscaled `deltaTime` keeps
                    // this character and its unscaled Animator going.
                    Time.timeScale = 0;
                    Time.fixedDeltaTime = 0 * 0.02f;
                    deltaTime = Time.unscaledDeltaTime;
                }
                else
                {
                    Time.timeScale = 1f;
                    Time.fixedDeltaTime = 0.02f;
                }
            }

            if (characterIndex == 11)
            {
                Time.timeScale = scaleTime;
                Time.fixedDeltaTime = scaleTime * 0.02f;
                deltaTime = Time.deltaTime;
            }
        }
        else
        {
            // Any other character with `affectTime` restores normal time, clearing a slowdown left
            // over from an earlier skin.
            if (affectTime)
            {
                Time.timeScale = 1f;
                Time.fixedDeltaTime = 0.02f;
            }
        }

        // Character 8 adds `rushAddSpeed` to walking speed while the button is held.
        if (characterIndex == 8 && stayPressSkillBtn)
        {
            curSpeed = speed + rushAddSpeed;
        }
        else
        {
            curSpeed = speed;
        }

        // Character 6 starts a rush on the press frame by filling `speedTimer`.
        if (characterIndex == 6 && startPressSkillBtn)
        {
            speedTimer = speedInterval;
        }

        // A non-trigger within `forCheckDis` along `move` zeroes `move`. Because `move` is a
        // field, it stays zero until the input writer sets it again.
        if (Physics.Raycast(transform.position + transform.up * offsetHeight, move, out hit, forCheckDis))
        {
            if (!hit.collider.isTrigger)
            {
                move = Vector3.zero;
            }
        }

        Vector3 extraSp = Vector3.zero;
        if (speedTimer > 0)
        {
            // During a rush the input only turns the character; travel is along
            // `transform.forward`. Speed fades linearly: with rushSpeed 8, speedInterval 0.5 and
            // speedTimer 0.25, it moves 4 units per second.
            speedTimer -= Time.deltaTime;
            if (move != Vector3.zero)
            {
                transform.forward = move;
            }

            extraSp = transform.forward * deltaTime * rushSpeed * (speedTimer / speedInterval);
        }
        else if (move != Vector3.zero)
        {
            // `move` is not normalized here, so its length scales the walking step.
            extraSp = move * deltaTime * curSpeed;
            transform.forward = move;
            animator.SetBool("moveing", true);
            ad.clip = walkAd;
            if (!ad.isPlaying)
            {
                ad.Play();
            }
        }
        else
        {
            animator.SetBool("moveing", false);
            if (ad.isPlaying)
            {
                ad.Stop();
            }
        }

        _velocity.y += Gravity * deltaTime;
        // The ground test is a sphere at the pivot lowered by `skinWidth` against
        // `goundCheckMask`. It runs before `Move`, so it describes the position at the start of
        // the frame.
        _isGrounded = Physics.CheckSphere(transform.position - transform.up * ctr.skinWidth, GroundCheckDistance,
            goundCheckMask);
        // A single `Move` combines the vertical velocity, the one-frame external force and the
        // horizontal step, which is already scaled by time.
        ctr.Move(_velocity * deltaTime + extraFoce * Time.deltaTime + extraSp);


        // Zeroing a downward speed on the ground stops gravity from building up while standing.
        if (_isGrounded && _velocity.y < 0)
        {
            _velocity.y = 0;
        }

        if (characterIndex == 0 || characterIndex == 1 || characterIndex == 2)
        {
            if (startPressSkillBtn && _isGrounded)
            {
                // Launch speed is sqrt(2·h·|g|): jumpHeight 2 with Gravity -9.8 gives about 6.26
                // units per second.
                _velocity.y += Mathf.Sqrt(jumpHeight * -2f * Gravity);
                lastJumpTime = Time.time;
            }

            if (characterIndex == 1)
            {
                // The air jump needs the character airborne, unused since landing and more than
                // 0.3 s past the last ground jump. Zeroing y first makes its height independent of
                // fall speed: jumpHeight2 3 gives about 7.67.
                if (startPressSkillBtn && !_isGrounded && !hasSecJump && Time.time - lastJumpTime > 0.3f)
                {
                    _velocity.y = 0;
                    _velocity.y += Mathf.Sqrt(jumpHeight2 * -2f * Gravity);
                    hasSecJump = true;
                    // Child 1 is character 1's own skin object, so the particles played are those
                    // under that skin.
                    foreach (ParticleSystem item in transform.GetChild(1).GetComponentsInChildren<ParticleSystem>())
                    {
                        item.Play();
                    }
                }

                if (_isGrounded)
                {
                    hasSecJump = false;
                }
            }

            if (characterIndex == 2)
            {
                // While held, airborne and not rising, gravity becomes `downGravity`, so the fall
                // speeds up more slowly. The new value applies from the next frame.
                if (stayPressSkillBtn && !_isGrounded && _velocity.y <= 0)
                {
                    Gravity = downGravity;
                }
                else
                {
                    Gravity = -9.8f;
                }
            }
        }

        extraFoce = Vector3.zero;

        // The target lies `tranPortDistance` ahead plus 0.02 up; the coroutine is started by its
        // name string.
        if (characterIndex == 7 && startPressSkillBtn && ableToTel)
        {
            MonoSingleton<VEFHandler>.Instance.PlayThread(transform.position, transform.forward, tranPortDistance);
            targetPos = transform.position + transform.forward * tranPortDistance + Vector3.up * 0.02f;
            StartCoroutine("tel");
        }

        if (characterIndex == 9 && startPressSkillBtn)
        {
            StopNearTraps();
        }

        // Counts down on scaled time, so the trap freeze lasts longer in slow motion.
        if (stopTimer > 0)
        {
            stopTimer -= Time.deltaTime;
            if (stopTimer <= 0)
            {
                RecoverNearTraps();
            }
        }

        // Falling below y = -15 counts as a death.
        if (transform.position.y < -15)
        {
            getHit();
        }
    }

    Vector3 _localPosition = Vector3.zero;
    Vector3 _localEulerAngel = Vector3.zero;
    Vector3 _lastPosition = Vector3.zero;
    Vector3 _lastEulerAngel = Vector3.zero;

    private void UpdateLastTranform()
    {
        _lastPosition = transform.position;
        _lastEulerAngel = transform.eulerAngles;
    }

    private Vector3 targetPos;

    /// <summary>
    /// Layers 0 and 10 ignore each other across two end-of-frame waits. The position is set inside
    /// that window and set again after collisions are restored.
    /// </summary>
    IEnumerator tel()
    {
        Physics.IgnoreLayerCollision(0, 10, true);
        yield return new WaitForEndOfFrame();
        transform.position = targetPos;
        yield return new WaitForEndOfFrame();
        Physics.IgnoreLayerCollision(0, 10, false);

        transform.position = targetPos;
    }

    public void getHit()
    {
        // Returning when already dead keeps the effect, sound and `CharacterDead` event to a
        // single time.
        if (die)
        {
            return;
        }

        die = true;
        ctr.detectCollisions = false;
        foreach (BoxCollider item in ctr.GetComponentsInChildren<BoxCollider>())
        {
            item.gameObject.SetActive(false);
        }

        // Time is restored here because a slow or freeze skill would otherwise outlive the
        // character.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        GetComponent<Collider>().enabled = false;
        ShowDieEffect();
        ad.PlayOneShot(dieAd);
        MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.CharacterDead);
    }

    /// <summary>
    /// Same death sequence, but passes the hit position and power on to the death effect.
    /// </summary>
    public void getHit(Vector3 pos, float power)
    {
        die = true;
        ctr.detectCollisions = false;
        foreach (BoxCollider item in ctr.GetComponentsInChildren<BoxCollider>())
        {
            item.gameObject.SetActive(false);
        }

        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        GetComponent<Collider>().enabled = false;
        ShowDieEffect(pos, power);
        ad.PlayOneShot(dieAd);
        MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.CharacterDead);
    }


    /// <summary>
    /// Needs at least twelve children, with child `index` holding an Animator. Characters 4, 5 and
    /// 11 animate on unscaled time to match their unscaled movement.
    /// </summary>
    public void SetSkin(int index)
    {
        characterIndex = index;
        for (int i = 0; i < 12; i++)
        {
            if (i == index)
            {
                transform.GetChild(i).gameObject.SetActive(true);
                animator = transform.GetChild(i).GetComponent<Animator>();
                if (index == 4 || index == 5||index==11)
                {
                    animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                }
                else
                {
                    animator.updateMode = AnimatorUpdateMode.Normal;
                }
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Without includeInactive, `GetComponentsInChildren` only finds renderers on active
        // objects, which here means the skin just enabled.
        foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            item.sharedMaterial.SetFloat("Vector1_C399F504", 0);
        }

        ShowStartEffect();
    }

    /// <summary>
    /// Performs the same child selection as `SetSkin` but keeps the shader value and does not
    /// replay the spawn effect.
    /// </summary>
    public void SetUpdateSkin()
    {
        for (int i = 0; i < 12; i++)
        {
            if (i == characterIndex)
            {
                transform.GetChild(i).gameObject.SetActive(true);
                animator = transform.GetChild(i).GetComponent<Animator>();
                if (characterIndex == 4 || characterIndex == 5||characterIndex==11)
                {
                    animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                }
                else
                {
                    animator.updateMode = AnimatorUpdateMode.Normal;
                }
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }


    public void SetShow()
    {
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    /// <summary>
    /// Restarts the ramp that `Update` drives from 0 toward 1.
    /// </summary>
    public void ShowStartEffect()
    {
        timer = 0;
        startShowAnimation = true;
        foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            item.sharedMaterial.SetFloat("Vector1_C399F504",0);
        }
    }

    /// <summary>
    /// Hides the current skin and spawns the death effect at the current pose, passing the hit data
    /// on.
    /// </summary>
    public void ShowDieEffect(Vector3 pos, float power)
    {
        transform.GetChild(characterIndex).gameObject.SetActive(false);
        MonoSingleton<VEFHandler>.Instance.PlayDieVef(transform.position, transform.rotation, characterIndex, pos,
            power);
    }

    public void ShowDieEffect()
    {
        transform.GetChild(characterIndex).gameObject.SetActive(false);
        MonoSingleton<VEFHandler>.Instance.PlayDieVef(transform.position, transform.rotation, characterIndex);
    }


    /// <summary>
    /// Traps frozen by the latest wave; `RecoverNearTraps` walks this list.
    /// </summary>
    List<TrapDamage> stoppedTraps = new List<TrapDamage>();

    float deltaTime;

    private void StopNearTraps()
    {
        // Earlier traps are recovered before the list is cleared, so a second press within
        // `stopTime` does not leave them frozen.
        RecoverNearTraps();

        MonoSingleton<VEFHandler>.Instance.PlayEmpWave(transform.position + Vector3.up, characterLevel);
        stoppedTraps.Clear();
        var traps = FindObjectsOfType<TrapDamage>();
        foreach (var trap in traps)
        {
            // Distance is measured from each trap's `trapCenter`, not from its root transform.
            if (Vector3.Distance(trap.trapCenter.transform.position, transform.position) < stopDistance)
            {
                stoppedTraps.Add(trap);
            }
        }

        // The timer is reset on every press, so all traps caught by this wave resume together.
        stopTimer = stopTime;

        foreach (var item in stoppedTraps)
        {
            item.stopDamage = true;
            if (item.GetComponent<TrapAnimation>() != null)
            {
                item.GetComponent<TrapAnimation>().StopPlay();
            }

            if (item.GetComponent<TrapMove>() != null)
            {
                item.GetComponent<TrapMove>().enabled = false;
            }

            if (item.GetComponent<TrapRotate>() != null)
            {
                item.GetComponent<TrapRotate>().enabled = false;
            }

            if (item.GetComponent<TrapWind>() != null)
            {
                item.GetComponent<TrapWind>().enabled = false;
            }

            if (item.GetComponent<TrapFire>() != null)
            {
                item.GetComponent<TrapFire>().enabled = false;
            }

            if (item.GetComponent<TrapCannon>() != null)
            {
                item.GetComponent<TrapCannon>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Reverses `StopNearTraps` for every listed trap, re-enabling only the trap components each
    /// one has.
    /// </summary>
    private void RecoverNearTraps()
    {
        foreach (var item in stoppedTraps)
        {
            item.stopDamage = false;
            if (item.GetComponent<TrapAnimation>() != null)
            {
                item.GetComponent<TrapAnimation>().RecoverStart();
            }

            if (item.GetComponent<TrapMove>() != null)
            {
                item.GetComponent<TrapMove>().enabled = true;
            }

            if (item.GetComponent<TrapRotate>() != null)
            {
                item.GetComponent<TrapRotate>().enabled = true;
            }

            if (item.GetComponent<TrapWind>() != null)
            {
                item.GetComponent<TrapWind>().enabled = true;
            }

            if (item.GetComponent<TrapFire>() != null)
            {
                item.GetComponent<TrapFire>().enabled = true;
            }

            if (item.GetComponent<TrapCannon>() != null)
            {
                item.GetComponent<TrapCannon>().enabled = true;
            }
        }
    }

    /// <summary>
    /// World-space input direction; its length scales walking speed.
    /// </summary>
    [Header("INPUT CONTENT")] public Vector3 move;
    public bool startPressSkillBtn;
    public bool stayPressSkillBtn;

    public bool endPressSkillBtn;

    /// <summary>
    /// Gates every time-scale write in `Update`.
    /// </summary>
    public bool affectTime;

    private RaycastHit[] allShp;

    /// <summary>
    /// Forces add up until the next `Update`, which applies them and then clears them.
    /// </summary>
    public void ExtraForce(Vector3 force)
    {
        extraFoce += force;
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
    }

    void OnCollisionStay(Collision collision)
    {
    }
}
