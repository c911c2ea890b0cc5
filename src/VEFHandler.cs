/*
 * Holds shared visual effects and plays them on request. Awake tints the ground material and
 * camera background from two gradients by scene position, takes the explosion system from child 0
 * and subscribes to graphics setting changes. Each Play method moves one pre-placed effect to the
 * given point and restarts it, so a second call moves the same effect. dieCol is also read by
 * character index in TrackColorLight.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class VEFHandler : MonoSingleton<VEFHandler>
{
    public Material ground;
    public ParticleSystem cannonExplosiveVef;
    public GameObject dieVef;
    public Color[] dieCol;
    public float spearteForce;
    public ParticleSystem empWave;
    public ParticleSystem thread;
    public Transform dust;

    public Gradient backColorGrading;
    public Gradient camBackColorGrading;

    private void Awake()
    {
        // The explosion effect must be the first child.
        cannonExplosiveVef = transform.GetChild(0).GetComponent<ParticleSystem>();
        int activeScene = SceneManager.GetActiveScene().buildIndex;
        // Example: with 6 scenes in the build, build index 3 samples both gradients at 2/6 ≈ 0.33.
        ground.SetColor("_BaseColor", backColorGrading.Evaluate((activeScene - 1) / (float)SceneManager.sceneCountInBuildSettings));
        Camera.main.backgroundColor = camBackColorGrading.Evaluate((activeScene - 1) / (float)SceneManager.sceneCountInBuildSettings);
        // The dust object is hidden on load.
        dust.gameObject.SetActive(false);

        MonoSingleton<MessageCenter>.Instance.AddEventListener(GameLogicEventType.ChangeGraphSetting, setGraph);
    }
    private void OnDestroy()
    {
        MonoSingleton<MessageCenter>.Instance.RemoveEventListener(GameLogicEventType.ChangeGraphSetting, setGraph);
    }

    void setGraph(object args)
    {
    }

    void Start()
    {     
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlayCannonExplosiveVEF(Vector3 pos)
    {
        // A single system is moved and replayed, so overlapping calls share one effect.
        cannonExplosiveVef.transform.position = pos;
        cannonExplosiveVef.Play();
    }

    public void PlayDieVef(Vector3 pos, Quaternion rot, int colorIndex)
    {
        dieVef.transform.position = pos;
        dieVef.transform.rotation = rot;
        dieVef.gameObject.SetActive(true);
        // Reading .material gives this renderer its own material instance. colorIndex must be a
        // valid index into dieCol.
        dieVef.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor("Color_BB04F0FA", dieCol[colorIndex]);
        Rigidbody[] rbs = dieVef.GetComponentsInChildren<Rigidbody>();
        foreach (var item in rbs)
        {
            // This overload pushes from the death point with radius 3. The overload below takes
            // its own center and power, with radius 5.
            item.AddExplosionForce(spearteForce, pos, 3);
        }
    }
    public void PlayDieVef(Vector3 pos, Quaternion rot, int colorIndex, Vector3 explosivePos, float explosivePower)
    {
        dieVef.transform.position = pos;
        dieVef.transform.rotation = rot;
        dieVef.gameObject.SetActive(true);
        dieVef.GetComponentInChildren<SkinnedMeshRenderer>().material.SetColor("Color_BB04F0FA", dieCol[colorIndex]);
        Rigidbody[] rbs = dieVef.GetComponentsInChildren<Rigidbody>();
        foreach (var item in rbs)
        {
            item.AddExplosionForce(explosivePower, explosivePos, 5);
        }
    }


    public void PlayEmpWave(Vector3 pos, int level)
    {
        empWave.transform.position = pos;
        // Levels 0 to 2 set the ring size and the child's random start speed between two
        // constants. Any other level keeps the previous settings.
        if (level == 0)
        {
            empWave.startSize = 0.17f;
            ParticleSystem.MainModule main = empWave.transform.GetChild(0).GetComponent<ParticleSystem>().main;
            main.startSpeed = new ParticleSystem.MinMaxCurve(5, 10);
        }
        if (level == 1)
        {
            empWave.startSize = 0.25f;
            ParticleSystem.MainModule main = empWave.transform.GetChild(0).GetComponent<ParticleSystem>().main;
            main.startSpeed = new ParticleSystem.MinMaxCurve(15, 10);
        }
        if (level == 2)
        {
            empWave.startSize = 0.4f;
            ParticleSystem.MainModule main = empWave.transform.GetChild(0).GetComponent<ParticleSystem>().main;
            main.startSpeed = new ParticleSystem.MinMaxCurve(13, 18);
        }
        // Flashes the VEFrLight under the wave together with the particles.
        empWave.GetComponentInChildren<VEFrLight>().Play();
        empWave.Play();
    }
    public void PlayThread(Vector3 pos, Vector3 dir, float length)
    {
        thread.transform.position = pos;
        thread.transform.forward = dir;
        var shape = thread.shape;
        // The box shape is centered half its length ahead and scaled to the full length, so
        // particles emit along length units in front of pos.
        shape.position = new Vector3(0, 0.25f, length * 0.5f);
        shape.scale = new Vector3(0.5f, 0.5f, length);
        thread.Play();
    }
}
