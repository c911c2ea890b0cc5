/*
 * Drives one enemy of one of three kinds: it chases a target set from outside while it stays
 * within followDistance of its spawn point, then attacks by type. Boomers explode on contact,
 * firers fire a particle system each second, and punchers lunge and then shove the target. Update
 * runs its checks in a fixed order: fall-out death, the upright check that flips a tipped body,
 * the puncher shove, the per-type attack, a laugh pause, then navigation to the target or back
 * home. Both deaths break the body into rigidbody pieces and post RobotDie, and the blast death
 * can set off nearby enemies and bombs. Each instance listens for CharacterDead to laugh and stops
 * listening on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Chooses which attack branch Update runs; in blast chains boomers explode in turn while the other
/// kinds die with NormalDie.
/// </summary>
public enum AIType
{
    boomers,
    firer,
    puncher
}

public class BaseAI : MonoBehaviour
{
    public AIType type;
    public float followDistance;
    /// <summary>
    /// Assigned from outside, for instance by TriggerEnemy; the distance checks that read it sit
    /// behind isInitTarget.
    /// </summary>
    public CharacterCtr target;

    private NavMeshAgent navMeshAgent;
    private CharacterController ctr;
    public Animator animator;

    [Header("BOOMER")]
    public Transform Equipment;
    /// <summary>
    /// Radius of an explosive death: the target, living AI and live bombs inside it are all hit.
    /// </summary>
    public float boomerDistance;
    private Vector3 startPos;

    public ParticleSystem part;
    private bool havePart;

    [Header("PUNCKER")]
    public AnimationCurve forceTrans;
    private Rigidbody rig;

    public AudioClip laughAt;
    public AudioClip die;
    public AudioClip explosive;
    public AudioClip attack;

    public bool autoDestroy;
    /// <summary>
    /// Lets the laugh clip play only on the first attack start of a boomer or puncher.
    /// </summary>
    private bool firstLaughat;

    public bool stopMove;
    public bool followTarget;
    public bool isInitTarget;
    /// <summary>
    /// Fuse of a boomer that reached its target; ExplosiveDie fires once it runs out.
    /// </summary>
    private float countDown;

    public bool dead;
    private bool turnUpCheck;
    /// <summary>
    /// Time spent tipped over; after 2.5 s the body is kicked upright.
    /// </summary>
    private float turnUpTimer;

    /// <summary>
    /// Firer cooldown; it is reset to 1 whenever firing is blocked, so the first shot comes one
    /// second after firing resumes.
    /// </summary>
    private float fireInterval;
    private float laughAtTimer;
    private Vector3 dirRecord;

    private RaycastHit hit;
    private Vector3 hitDir;
    /// <summary>
    /// Set by OnCollisionEnter when a fast puncher hits the player; FcTimer counts down from 0.3 s,
    /// pushing while it is positive, and navigation returns once it passes -0.7 s with the body
    /// upright, about one second in all.
    /// </summary>
    private bool continueAddFc;
    private float FcTimer;
    public bool attacking;

    private void Start()
    {
        // Home point for the leash and the return path.
        startPos = transform.position;
        rig = GetComponent<Rigidbody>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        animator.SetBool("Run", false);
        part = GetComponentInChildren<ParticleSystem>();
        havePart = part != null;

        // Paired with the removal in OnDisable, so a disabled enemy stops getting the event.
        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.CharacterDead, LaughAt);
    }

    private void OnDisable()
    {
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.CharacterDead, LaughAt);
    }

    private void Update()
    {
        // Falling below y = -15 counts as death; NormalDie ignores calls once dead is set, so this
        // can run every frame.
        if (transform.position.y < -15)
        {
            NormalDie();
        }

        if (!dead)
        {
            turnUpCheck = TurnUpCheck();
            // Tipping during an attack is ignored so the puncher's tumbling lunge is not cut
            // short.
            if (turnUpCheck && !attacking)
            {
                turnUpTimer += Time.deltaTime;
                if (turnUpTimer > 2.5f)
                {
                    // A 5 m/s upward kick plus torque about the forward axis rolls the body back
                    // over; the reset makes the next kick wait another 2.5 s.
                    rig.velocity = Vector3.up * 5f;
                    rig.AddTorque(transform.forward * 200f,ForceMode.Acceleration);
                    turnUpTimer = 0f;
                }
            }
            else
            {
                turnUpTimer = 0;
            }
        }

        if (type == AIType.puncher)
        {
            if (continueAddFc)
            {
                FcTimer -= Time.deltaTime;
                if (FcTimer > 0)
                {
                    // A target whose characterIndex is 10 gets no push; for others the push is
                    // hitDir scaled by forceTrans at the current FcTimer.
                    if (target.characterIndex != 10)
                    {
                        target.ExtraForce(hitDir * forceTrans.Evaluate(FcTimer));
                    }
                }
                if (FcTimer <= -0.7f && !turnUpCheck)
                {
                    continueAddFc = false;
                    navMeshAgent.enabled = true;
                    stopMove = false;
                }
            }
            else if (!dead && stopMove && !turnUpCheck && !attacking)
            {
                continueAddFc = false;
                navMeshAgent.enabled = true;
                stopMove = false;
            }
        }

        // The check runs again because the puncher block above can re-enable the agent, and
        // TurnUpCheck reads that flag.
        if (dead || TurnUpCheck())
        {
            return;
        }

        if (type == AIType.boomers)
        {
            navMeshAgent.stoppingDistance = 1.2f;
            // Within 1.5 m the boomer stops, shows its first equipment child and starts a 0.5 s
            // fuse; stopMove keeps this from running twice.
            if (isInitTarget && Vector3.Distance(target.transform.position, transform.position) < 1.5f && !stopMove)
            {
                stopMove = true;
                animator.SetBool("Run", false);
                Equipment.GetChild(0).gameObject.SetActive(true);
                countDown = 0.5f;

                if (!firstLaughat)
                {
                    GetComponent<AudioSource>().PlayOneShot(laughAt);
                    firstLaughat = true;
                }
            }

            if (stopMove)
            {
                countDown -= Time.deltaTime;
                if (countDown <= 0 && !dead)
                {
                    ExplosiveDie();
                }
            }
        }
        else if (type == AIType.firer)
        {
            // Fires only with a target, while free to move and not laughing.
            if (!isInitTarget || stopMove || laughAtTimer > 0)
            {
                part.Stop();
                fireInterval = 1;
            }
            else
            {
                // Example: once firing resumes, fireInterval is 1; after about 1 s it reaches 0 or
                // less, plays the particles and sound and goes back to 1.
                if (fireInterval >= 0)
                {
                    fireInterval -= Time.deltaTime;
                    if (fireInterval <= 0)
                    {
                        fireInterval = 1;
                        part.Play();
                        GetComponent<AudioSource>().PlayOneShot(attack);
                    }
                }
            }
        }
        else if (type == AIType.puncher)
        {
            // Within 2 m, while idle and upright, the puncher leaves the navmesh, records the
            // direction to the target and starts PuncherAtk; attacking and stopMove block a second
            // start.
            if (isInitTarget && Vector3.Distance(target.transform.position, transform.position) < 2f && !stopMove && !attacking && !turnUpCheck)
            {
                navMeshAgent.enabled = false;
                dirRecord = target.transform.position - transform.position;
                stopMove = true;
                animator.SetBool("Run", false);
                attacking = true;
                StartCoroutine("PuncherAtk");
                GetComponent<AudioSource>().PlayOneShot(attack);
                if (!firstLaughat)
                {
                    GetComponent<AudioSource>().PlayOneShot(laughAt);
                    firstLaughat = true;
                }
            }
        }

        if (!isInitTarget || stopMove)
        {
            return;
        }

        if (laughAtTimer > 0)
        {
            // Laughing holds the agent for 1.5 s and clears followTarget, so afterwards the enemy
            // heads home unless the proximity check below takes up the chase again.
            navMeshAgent.enabled = false;
            laughAtTimer -= Time.deltaTime;
            animator.SetBool("Run", false);
            followTarget = false;
            if (laughAtTimer <= 0)
            {
                navMeshAgent.enabled = true;
            }
            return;
        }

        // Example with followDistance 10: past 10 m from home the chase stops, with one laugh if
        // it was chasing; it resumes only inside 8 m and within 2 m of the target.
        if (Vector3.Distance(startPos, transform.position) > followDistance)
        {
            if (followTarget)
            {
                LaughAt(null);
            }
            followTarget = false;
        }
        else if (Vector3.Distance(startPos, transform.position) < followDistance - 2f && Vector3.Distance(target.transform.position, transform.position) < 2f)
        {
            followTarget = true;
        }

        if (followTarget)
        {
            navMeshAgent.SetDestination(target.transform.position);

            // Run animation plays only while more than the stopping distance remains.
            if (navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
            {
                animator.SetBool("Run", true);
            }
            else
            {
                animator.SetBool("Run", false);
            }
        }
        else
        {
            navMeshAgent.SetDestination(startPos);
            if (navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
            {
                animator.SetBool("Run", true);
            }
            else
            {
                animator.SetBool("Run", false);
            }
        }
    }

    private void RotateTowards(Transform target)
    {
        Quaternion q = Quaternion.LookRotation((target.position - transform.position).normalized);
        transform.rotation = Quaternion.Slerp(transform.rotation, q, Time.deltaTime * navMeshAgent.angularSpeed * 0.25f);
    }

    public void LaughAt(object args)
    {
        // The listener stays on a dead enemy that is not destroyed, and its remains do not laugh.
        if (dead) return;
        animator.SetTrigger("Win");
        laughAtTimer = 1.5f;
        GetComponent<AudioSource>().PlayOneShot(laughAt);
    }

    /// <summary>
    /// Guarded by dead so it runs once; it posts RobotDie, turns the body into pieces, and
    /// schedules removal, the scatter force and the freeze.
    /// </summary>
    public void NormalDie()
    {
        if (!dead)
        {
            dead = true;
            MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.RobotDie, null);
            StartCoroutine(delayDispear());
            animator.enabled = false;
            navMeshAgent.enabled = false;
            if (GetComponentInChildren<Light>() != null)
            {
                GetComponentInChildren<Light>().gameObject.SetActive(false);
            }
            // Each non-trigger child box gets a live rigidbody while the root's box is disabled
            // and its rigidbody frozen, so the pieces fall apart.
            var boxs = GetComponentsInChildren<BoxCollider>();
            foreach (var box in boxs)
            {
                box.enabled = true;
                if (!box.isTrigger)
                {
                    box.GetComponent<Rigidbody>().isKinematic = false;
                    GetComponent<BoxCollider>().enabled = false;
                    GetComponent<Rigidbody>().isKinematic = true;
                }
            }
            StartCoroutine("DelayDeadForce");
            StartCoroutine("DelayClooseRigi");
            if (havePart)
            {
                part.Stop();
            }
            GetComponent<AudioSource>().PlayOneShot(die);

            if (type == AIType.puncher)
            {
                GetComponentInChildren<TrapRotate>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Same breakup as NormalDie, plus a blast over the target, living AI and live bombs within
    /// boomerDistance.
    /// </summary>
    public void ExplosiveDie()
    {
        if (!dead)
        {
            dead = true;
            MonoSingleton<MessageCenter>.Instance.PostEvent(GameLogicEventType.RobotDie, null);
            StartCoroutine(delayDispear());

            animator.enabled = false;
            navMeshAgent.enabled = false;
            part.Play();
            if (GetComponentInChildren<Light>() != null)
            {
                GetComponentInChildren<Light>().gameObject.SetActive(false);
            }
            var boxs = GetComponentsInChildren<BoxCollider>();
            foreach (var box in boxs)
            {
                box.enabled = true;
                if (!box.isTrigger)
                {
                    box.GetComponent<Rigidbody>().isKinematic = false;
                    GetComponent<BoxCollider>().enabled = false;
                    GetComponent<Rigidbody>().isKinematic = true;
                }
            }
            GetComponent<AudioSource>().PlayOneShot(die);
            StartCoroutine("DelayDeadForce");
            StartCoroutine("DelayClooseRigi");


            if (isInitTarget && Vector3.Distance(target.transform.position, transform.position) < boomerDistance)
            {
                target.GetComponentInParent<CharacterCtr>().getHit(transform.position - Vector3.up * 0.3f, 300);
            }

            var finds = GameObject.FindGameObjectsWithTag("AI");
            foreach (var find in finds)
            {
                BaseAI ai = find.GetComponent<BaseAI>();
                if (!ai.dead && Vector3.Distance(find.transform.position, transform.position) < boomerDistance)
                {
                    if (ai.type == AIType.boomers)
                    {
                        // Chained boomers go off 0.2 s later; this enemy is already marked dead,
                        // so its own search skips it.
                        ai.DelayExplosiveDie(0.2f);
                    }
                    else
                    {
                        ai.NormalDie();
                    }
                }
            }


            var boombs = GameObject.FindGameObjectsWithTag("Boom");
            foreach (var boomb in boombs)
            {
                Boomb bom = boomb.GetComponent<Boomb>();
                // Kinematic bombs are pooled or already spent, so only live ones are set off.
                if (!bom.GetComponent<Rigidbody>().isKinematic && Vector3.Distance(boomb.transform.position, transform.position) < boomerDistance)
                {
                    bom.Expolisive();
                }
            }


            if (type == AIType.puncher)
            {
                GetComponentInChildren<TrapRotate>().enabled = false;
            }
        }
    }

    public void DelayExplosiveDie(float time)
    {
        StartCoroutine(delayEX(time));
    }

    IEnumerator delayEX(float time)
    {
        yield return new WaitForSeconds(time);
        ExplosiveDie();
    }

    /// <summary>
    /// After 2 s the object is destroyed only when autoDestroy is set; otherwise the pieces remain.
    /// </summary>
    IEnumerator delayDispear()
    {
        yield return new WaitForSeconds(2);

        if (autoDestroy)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Waits one physics step so the freed pieces are non-kinematic, then zeroes each one and
    /// throws it out with force 300 and radius 5 from 1.2 below the centre.
    /// </summary>
    public IEnumerator DelayDeadForce()
    {
        yield return new WaitForFixedUpdate();
        Debug.Log("WTF");
        Rigidbody[] rigs = GetComponentsInChildren<Rigidbody>();
        foreach (var rig in rigs)
        {
            rig.velocity = Vector3.zero;
            rig.AddExplosionForce(300, transform.position - Vector3.up * 1.2f, 5);
        }
    }

    /// <summary>
    /// After 3 s all pieces are frozen.
    /// </summary>
    public IEnumerator DelayClooseRigi()
    {
        yield return new WaitForSeconds(3);
        Rigidbody[] rigs = GetComponentsInChildren<Rigidbody>();
        foreach (var rig in rigs)
        {
            rig.isKinematic = true;
        }
    }

    /// <summary>
    /// Hops up at 3 m/s, after 0.5 s flies at the recorded direction with a spin, then clears
    /// attacking 2 s later so Update can restore navigation.
    /// </summary>
    public IEnumerator PuncherAtk()
    {
        Debug.Log("ATK ATK");
        attacking = true;
        rig.velocity = Vector3.up * 3f;
        yield return new WaitForSeconds(0.5f);
        // Example: dirRecord (3, 1, 4) becomes (3, 0, 4), normalized (0.6, 0, 0.8), giving
        // velocity (4.8, 2, 6.4).
        dirRecord.y = 0;
        rig.velocity = dirRecord.normalized * 8f + Vector3.up * 2f;
        rig.AddTorque(transform.up*250);
        yield return new WaitForSeconds(2);
        attacking = false;
    }

    /// <summary>
    /// Reports tipped when the agent is enabled but off the navmesh, when no ground lies within 0.3
    /// below a point 0.1 up the body's up axis, or when that ground is tilted 45 degrees or more
    /// from it.
    /// </summary>
    private bool TurnUpCheck()
    {
        Debug.Log(navMeshAgent.enabled.ToString() +"       "+ (!navMeshAgent.isOnNavMesh).ToString());
        if (navMeshAgent.enabled && !navMeshAgent.isOnNavMesh)
        {
            return true;
        }
        if (Physics.Raycast(transform.position + transform.up * 0.1f, -transform.up, out hit, 0.3f) && Vector3.Angle(transform.up, hit.normal) < 45)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// A puncher hitting the player faster than the square root of 6, about 2.45 m/s, stops and
    /// keeps its velocity as hitDir for the shove; continueAddFc blocks another start until the
    /// shove ends.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (type == AIType.puncher)
        {
            if (!continueAddFc)
            {
                if (rig.velocity.sqrMagnitude > 6f && collision.gameObject.CompareTag("Player"))
                {
                    continueAddFc = true;
                    FcTimer = 0.3f;
                    hitDir = rig.velocity;
                    rig.velocity = Vector3.zero;
                }
            }
        }
    }
}
