/*
 * Checks how enemies and level hazards behave in a running level. Each test sets a scene up with
 * World.Run, World.Level or World.Play, moves the player or enemies with World.Place, and advances
 * game time with World.Wait. It then asserts on positions, flags, animator triggers, particle
 * systems and saved data. The waits bracket the delays inside the game, so changing an enemy's
 * timing means changing the wait before the matching assertion.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Looks the BaseAI up again on every call rather than caching it, so a call after a destroy or
    /// reload sees the current object.
    /// </summary>
    static BaseAI Enemy(string name) => World.Get<BaseAI>(name);
    /// <summary>
    /// Returns the first Animator under the named object; its recorded fired triggers and bool
    /// parameters are what the assertions read.
    /// </summary>
    static Animator Model(string name) => Host.Find(name).GetComponentInChildren<Animator>();

    [Fact]
    public void AnEnemyNoticesChasesAndGivesUpAtItsLeash()
    {
        // With the player at x = -3, the firer must lock on within 0.1 s, set Run, and move past x
        // = -6 within half a second.
        var player = World.Run();
        var firer = Enemy("Firer");
        World.Place(player, -3, 58);
        World.Wait(0.1f);
        Assert.True(firer.isInitTarget);
        Assert.Same(player, firer.target);
        Assert.True(Model("Firer").GetBool("Run"));
        World.Wait(0.5f);
        Assert.True(firer.transform.position.x > -6);

        // Once the player is at x = 8, eight seconds is enough for the firer to drop the chase,
        // fire Win exactly once and return within 10 units of (-6, 0, 58).
        World.Place(player, 8, 58);
        World.Wait(8);
        Assert.False(firer.followTarget);
        Assert.Single(Model("Firer").fired, "Win");
        Assert.True(Vector3.Distance(firer.transform.position, new Vector3(-6, 0, 58)) < 10);
    }

    [Fact]
    public void EveryEnemyLaughsWhenThePlayerDies()
    {
        var player = World.Run();
        var firer = Enemy("Firer");
        World.Place(player, -3, 58);
        World.Wait(0.2f);
        // The Puncher fires Win after the hit even though the firer is the one chasing, so the
        // reaction reaches every enemy.
        player.getHit();
        World.Wait(0.5f);
        Assert.Contains("Win", Model("Puncher").fired);
        // The firer is frozen with its NavMeshAgent off from 0.5 s to 1.0 s after the hit, and the
        // agent is back on by 1.6 s.
        var at = firer.transform.position;
        World.Wait(0.5f);
        Assert.Equal(at, firer.transform.position);
        Assert.False(World.Get<NavMeshAgent>("Firer").enabled);
        World.Wait(0.6f);
        Assert.True(World.Get<NavMeshAgent>("Firer").enabled);
    }

    [Fact]
    public void ATippedEnemyJumpsWithASpinAfterTwoAndAHalfSeconds()
    {
        World.Run();
        var puncher = Enemy("Puncher");
        // A 90° roll about z lays the puncher on its side. The checks at 2.3 s and 2.7 s bracket
        // the 2.5 s delay before it jumps more than 0.3 up and spins.
        puncher.transform.rotation = Quaternion.Euler(0, 0, 90);
        World.Wait(2.3f);
        float lying = puncher.transform.position.y;
        World.Wait(0.4f);
        Assert.True(puncher.transform.position.y > lying + 0.3f);
        Assert.NotEqual(Vector3.zero, puncher.GetComponent<Rigidbody>().angularVelocity);
    }

    [Fact]
    public void ABoomerArmsExplodesAndSetsOffWhatIsNear()
    {
        var player = World.Run();
        var boomer = Enemy("Boomer");
        var puncher = Enemy("Puncher");
        var boomber = Enemy("BoomberAI");
        // The player at (6, 56.2) is about 1.92 units from both the Puncher at (7.5, 55) and the
        // BoomberAI at (4.5, 55). The puncher dies in the first blast, but the BoomberAI goes off
        // 0.25 s later as a chained explosion.
        World.Place(puncher, 7.5f, 55);
        World.Place(boomber, 4.5f, 55);
        World.Place(player, 6, 56.2f);
        World.Wait(0.1f);
        // At 0.1 s only the Boomer has its first Equipment child active, and it is still alive
        // while armed.
        Assert.True(boomer.Equipment.GetChild(0).gameObject.activeSelf);
        Assert.False(boomer.dead);
        Assert.False(boomber.Equipment.GetChild(0).gameObject.activeSelf);
        World.Wait(0.5f);
        Assert.True(boomer.dead);
        Assert.True(player.die);
        Assert.True(puncher.dead);
        Assert.False(boomber.dead);
        World.Wait(0.25f);
        Assert.True(boomber.dead);
        Assert.True(World.Get<ParticleSystem>("Fx").isPlaying);
    }

    [Fact]
    public void AFirerBurstsEachSecondAlongItsAimAndItsFireKillsWhatItReaches()
    {
        var player = World.Run();
        var firer = Enemy("Firer");
        var fire = firer.GetComponentInChildren<ParticleSystem>();
        // This BoomberAI at (-6, 61) is off the aim line, so it survives the first burst.
        World.Place(Enemy("BoomberAI"), -6, 61);
        World.Place(player, -3, 58);
        World.Wait(0.5f);
        Assert.False(fire.isPlaying);
        // Polls at most 60 frames of 1/60 s, which is one second, so the first burst is caught
        // wherever it falls in the one-second cycle.
        for (int frame = 0; frame < 60 && !fire.isPlaying; frame++) World.Wait(1 / 60f);
        Assert.True(fire.isPlaying);
        Assert.Contains(firer.attack, firer.GetComponent<AudioSource>().oneShots);
        var aim = Host.Find("Aim").transform;
        // The aim stays level, with a y component of 0 to three decimals, and points toward the
        // player, because the dot product is positive.
        Assert.Equal(0, aim.forward.y, 3);
        Assert.True(Vector3.Dot(aim.forward, player.transform.position - aim.position) > 0);
        Assert.False(player.die);
        World.Wait(0.3f);
        Assert.True(player.die);
        Assert.False(firer.dead);
        Assert.False(Enemy("BoomberAI").dead);

        // (-3.45, 60.55), (-2.2, 61.8) and (-6, 58) all satisfy x − z = −64, so the BoomberAI sits
        // on the line of fire between the firer and the player, and the fire sets it off.
        player = World.Run();
        World.Place(Enemy("BoomberAI"), -3.45f, 60.55f);
        World.Place(player, -2.2f, 61.8f);
        World.Wait(1.5f);
        Assert.True(Enemy("BoomberAI").dead);
        Assert.True(Host.Find("BoomberAI").GetComponentInChildren<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void APuncherLungesAndKnocksThePlayerBack()
    {
        var player = World.Run();
        // At (6, 60.3) the Puncher lunges within 0.3 s, with its agent off while attacking, and
        // within one second pushes the player more than 0.3 back along −z.
        World.Place(player, 6, 60.3f);
        World.Wait(0.3f);
        Assert.True(Enemy("Puncher").attacking);
        Assert.False(World.Get<NavMeshAgent>("Puncher").enabled);
        var at = player.transform.position;
        World.Wait(1);
        Assert.True(player.transform.position.z < at.z - 0.3f);

        // Run with 10, the same lunge leaves the player's z unchanged to one decimal place.
        player = World.Run(10);
        World.Place(player, 6, 60.3f);
        World.Wait(0.3f);
        at = player.transform.position;
        World.Wait(1);
        Assert.Equal(at.z, player.transform.position.z, 1);
        var rotor = Host.Find("Puncher").GetComponentInChildren<TrapRotate>();
        // Calling NormalDie also disables the TrapRotate under the Puncher.
        Enemy("Puncher").NormalDie();
        Assert.False(rotor.enabled);
    }

    [Fact]
    public void ADeadEnemyFallsApartOnceAndIsRemoved()
    {
        World.Run();
        var firer = Enemy("Firer");
        int deaths = 0;
        CallbackGameLogicHandle count = _ => deaths++;
        MessageCenter.Instance.AddEventListener(GameLogicEventType.RobotDie, count);
        // The second NormalDie raises no second RobotDie event, so death runs only once.
        firer.NormalDie();
        firer.NormalDie();
        Assert.Equal(1, deaths);
        Assert.False(firer.GetComponent<BoxCollider>().enabled);
        // Collects every Rigidbody except the root's. Each one turns non-kinematic and is moving
        // up by 0.05 s.
        var pieces = firer.GetComponentsInChildren<Rigidbody>().Where(r => r.gameObject != firer.gameObject).ToList();
        Assert.All(pieces, p => Assert.False(p.isKinematic));
        Assert.Null(firer.GetComponentInChildren<Light>());
        World.Wait(0.05f);
        Assert.All(pieces, p => Assert.True(p.velocity.y > 0));
        World.Wait(2);
        // Unity's overloaded == treats a destroyed object as null, so this confirms the firer was
        // destroyed within two seconds.
        Assert.True(firer == null);

        var puncher = Enemy("Puncher");
        // With autoDestroy off, a fall to y = -16 still kills the puncher. After 3.1 s the puncher
        // still exists and its pieces are kinematic again.
        puncher.autoDestroy = false;
        puncher.transform.position = new Vector3(6, -16, 62);
        World.Wait(0.1f);
        Assert.True(puncher.dead);
        World.Wait(3.1f);
        Assert.True(puncher != null);
        Assert.All(puncher.GetComponentsInChildren<Rigidbody>(), p => Assert.True(p.isKinematic));
    }

    [Fact]
    public void BombsFallFromTheSpawnerAndBlowUpNearThePlayer()
    {
        var player = World.Run();
        var spawner = World.Get<BoombSpawner>("BoombSpawner");
        // Polls up to 600 frames, which is ten seconds at 1/60 s, for the first bomb the spawner
        // enables.
        for (int frame = 0; frame < 600 && !spawner.Fighters.Any(f => f.enable); frame++) World.Wait(1 / 60f);
        var bomb = spawner.Fighters.First(f => f.enable);
        var at = bomb.transform.position;
        // The drop point has a whole-number x and a z that is 70 plus a whole number. The Warning
        // marker shares that x and z.
        Assert.Equal(System.Math.Round(at.x), at.x, 3);
        Assert.Equal(System.Math.Round(at.z - 70), at.z - 70, 3);
        var marker = Host.Find("Warning").transform.position;
        Assert.Equal((at.x, at.z), (marker.x, marker.z));
        Assert.True(World.Get<ParticleSystem>("Siren").isPlaying);
        Assert.Contains(spawner.airWARN, World.Get<AudioSource>("Warning").oneShots);
        World.Wait(0.6f);
        // After 0.6 s the warning line's first point sits at (0, 25, 0).
        Assert.Equal(new Vector3(0, 25, 0), World.Get<LineRenderer>("Warning").positions[0]);

        var firer = Enemy("Firer");
        // The firer at 1 unit and the player at 1.2 units from the drop point are both inside the
        // blast. The bomb ends kinematic and unrendered, and it is disabled 0.1 s later.
        World.Place(firer, at.x + 1, at.z);
        World.Place(player, at.x, at.z - 1.2f);
        World.Wait(1.5f);
        Assert.True(bomb.rigi.isKinematic);
        Assert.False(bomb.transform.GetComponent<MeshRenderer>().enabled);
        Assert.True(player.die);
        Assert.True(firer.dead);
        World.Wait(0.1f);
        Assert.False(bomb.enable);
    }

    [Fact]
    public void DronesFadeInFlyStayAndFadeOutWithAKillingBeam()
    {
        var player = World.Run();
        var manager = World.Get<DroneManager>("DroneManager");
        for (int frame = 0; frame < 600 && !manager.Fighters.Any(f => f.enable); frame++) World.Wait(1 / 60f);
        var drone = manager.Fighters.First(f => f.enable);
        World.Wait(1 / 60f);
        var hull = drone.transform.GetComponentInChildren<SkinnedMeshRenderer>().material;
        World.Wait(0.5f);
        // Half a second after the drone appears, the hull's shader float is midway through its
        // fade, at 0.4 to 0.6.
        Assert.InRange(hull.floats["Vector1_C399F504"], 0.4f, 0.6f);
        var at = drone.transform.position;
        World.Wait(0.5f);
        // The drone moves 1.5 units along x in 0.5 s, which is 3 units a second.
        Assert.Equal(at.x + 1.5f, drone.transform.position.x, 1);

        World.Place(player, drone.transform.position.x + 0.2f, drone.transform.position.z);
        World.Wait(0.05f);
        Assert.True(player.die);
        // After the kill, the drone is disabled by 2.2 s while its object stays active, and the
        // object is deactivated within another 1.1 s.
        World.Wait(2.2f);
        Assert.False(drone.enable);
        Assert.True(drone.transform.gameObject.activeSelf);
        World.Wait(1.1f);
        Assert.False(drone.transform.gameObject.activeSelf);
    }

    [Fact]
    public void TheBonusRoundCountsRobotsAndEndsWithThePlayer()
    {
        World.Level(81, d => d.money = 0);
        var player = World.Play();
        // Two robot kills bring the round's reward label to 20.
        Enemy("Firer").NormalDie();
        Enemy("Puncher").NormalDie();
        World.Wait(1);
        Assert.Equal("发条奖励 : 20", World.Text("RewardTotal"));
        // The player's death ends the round and banks the 20 into money, showing RewardEnd rather
        // than the Dead panel. Tapping RewardAD shows ad 0 and doubles the bank to 40.
        player.getHit();
        Assert.Equal(20, World.Data.money);
        Assert.True(World.Active("RewardEnd"));
        Assert.False(World.Active("Dead"));
        World.Wait(5);
        Assert.Equal(0, Time.timeScale);
        World.Tap("RewardAD");
        Assert.Equal(new[] { 0 }, Example.shown);
        Assert.Equal(40, World.Data.money);
    }

    [Fact]
    public void TheThreadEffectAndTheWaveLightFollowTheCode()
    {
        World.Level(1);
        var vef = World.Get<VEFHandler>("VEFHandler");
        // A thread from (1, 0, 2) along +x with length 4 keeps its transform at the origin point.
        // Its shape gets z scale 4 and a z offset of 2, half the length.
        vef.PlayThread(new Vector3(1, 0, 2), Vector3.right, 4);
        Assert.Equal(new Vector3(1, 0, 2), vef.thread.transform.position);
        Assert.Equal(new Vector3(0, 0.25f, 2), vef.thread.shape.position);
        Assert.Equal(new Vector3(0.5f, 0.5f, 4), vef.thread.shape.scale);

        World.Play();
        // A size of 2 gives a start size of 0.4 and a child start speed of 18. The Flash light is
        // at about half intensity at 0.25 s and off by 0.65 s.
        vef.PlayEmpWave(Vector3.up, 2);
        Assert.Equal(0.4f, vef.empWave.startSize);
        Assert.Equal(18, vef.empWave.transform.GetChild(0).GetComponent<ParticleSystem>().main.startSpeed.constantMax);
        var light = World.Get<Light>("Flash");
        World.Wait(0.25f);
        Assert.True(light.enabled);
        Assert.InRange(light.intensity, 0.4f, 0.6f);
        World.Wait(0.4f);
        Assert.False(light.enabled);
    }
}
