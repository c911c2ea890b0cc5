/*
 * Checks each trap type in level 1 with the default character. Objects are reached by name through
 * Host.Find and World.Get, and test-built walls, screens and conveyors go straight into the
 * running scene. Positions and timings are read after World.Wait steps the host by simulated
 * seconds, so each range allows for frame-sized error.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrapTests
{
    [Fact]
    public void MoversWalkTheirWaypointsBackAndForth()
    {
        World.Run();
        var mover = Host.Find("Mover").transform;
        float z = mover.position.z;
        World.Wait(2);
        // Each leg's speed is scaled by totalSppedEasy twice: 2 x 0.7 x 0.7 m/s.
        Assert.Equal(z + 2 * 0.98f, mover.position.z, 1);
        World.Wait(2.5f);
        // The mover reaches z = 14 within 4.5 s and heads toward negative x. It must stay above -6
        // there and end between -6 and -3.1 after 6.5 s more.
        Assert.Equal(14, mover.position.z, 2);
        Assert.True(mover.position.x > -6);
        World.Wait(6.5f);
        Assert.InRange(mover.position.x, -6, -3.1f);

        var caiDan = Host.Find("CaiDan").transform;
        float y = caiDan.position.y;
        World.Wait(0.25f);
        // CaiDan must move in y within a quarter second.
        Assert.NotEqual(y, caiDan.position.y);

        // Connected, a path that does not close runs again from its end.
        var conveyor = new GameObject("Conveyor").AddComponent<TrapMove>();
        conveyor.moveTo = new System.Collections.Generic.List<MoveData> { new MoveData { localMove = Vector3.right, speed = 2 } };
        conveyor.connect = true;
        var caiDanConveyor = new GameObject("CaiDanConveyor").AddComponent<CaiDanMove>();
        caiDanConveyor.moveTo = new System.Collections.Generic.List<MoveData> { new MoveData { localMove = Vector3.right, speed = 1 } };
        caiDanConveyor.connect = true;
        World.Wait(2);
        // Each leg is only one unit long, yet both objects must reach 1.5–2.5 in 2 s, so each runs
        // its leg again from where it stopped.
        Assert.InRange(conveyor.transform.position.x, 1.5f, 2.5f);
        Assert.InRange(caiDanConveyor.transform.position.x, 1.5f, 2.5f);

        var empty = new GameObject("Idle").AddComponent<TrapMove>();
        empty.moveTo = new System.Collections.Generic.List<MoveData>();
        World.Wait(0.1f);
        // A TrapMove with an empty moveTo must disable itself within 0.1 s.
        Assert.False(empty.enabled);
    }

    [Fact]
    public void RotatorsAndAnimatedTrapsRunWithTheirAudio()
    {
        World.Run();
        var blade = Host.Find("Blade").transform;
        float before = blade.localEulerAngles.y;
        World.Wait(1);
        // The blade must turn 63 degrees in 1 s. The Rotator's AudioSource is checked for a pitch
        // of 90 and looping.
        Assert.Equal(before + 63, blade.localEulerAngles.y, 0);
        Assert.Equal(90, World.Get<AudioSource>("Rotator").pitch);
        Assert.True(World.Get<AudioSource>("Rotator").loop);

        var rotate = World.Get<TrapRotate>("Rotator");
        rotate.ignoreTime = true;
        Time.timeScale = 0;
        before = blade.localEulerAngles.y;
        World.Get<UserInput>("UserInput").isPaulseGame = true;
        World.Wait(0.5f);
        // With ignoreTime set, the blade must turn more than 30 degrees in 0.5 s even at timeScale
        // 0 and with isPaulseGame set.
        Assert.True(blade.localEulerAngles.y > before + 30);

        var hammer = World.Get<Animation>("Hammer");
        var trap = World.Get<TrapAnimation>("Hammer");
        Assert.True(hammer.isPlaying);
        Assert.Equal(WrapMode.PingPong, hammer.wrapMode);
        // Each Hammer animation state starts at speed 0.7, in PingPong wrap.
        Assert.All(hammer.states, s => Assert.Equal(0.7f, s.speed, 3));
        World.Get<UserInput>("UserInput").isPaulseGame = false;
        trap.StopPlay();
        World.Wait(0.1f);
        // StopPlay sets every state speed and the Hammer's audio pitch to 0, and RecoverStart
        // brings the speeds back to 0.7.
        Assert.All(hammer.states, s => Assert.Equal(0, s.speed));
        Assert.Equal(0, World.Get<AudioSource>("Hammer").pitch);
        trap.RecoverStart();
        World.Wait(0.1f);
        Assert.All(hammer.states, s => Assert.Equal(0.7f, s.speed, 3));
    }

    [Fact]
    public void AnAnimatedTrapWaitsItsStartDelay()
    {
        World.Level(1);
        // Loading the level alone leaves the hammer still. It plays only 0.1 s after World.Play
        // taps through and waits its 4 s.
        Assert.False(World.Get<Animation>("Hammer").isPlaying);
        World.Play();
        World.Wait(0.1f);
        Assert.True(World.Get<Animation>("Hammer").isPlaying);
    }

    [Fact]
    public void HitBoxesKillWhatEntersUnlessStoppedOrCentred()
    {
        var player = World.Run();
        World.Get<TrapDamage>("Spikes").stopDamage = true;
        World.Place(player, -6, 45);
        World.Wait(0.1f);
        // While the Spikes' stopDamage is set, standing at (-6, 45) does not kill.
        Assert.False(player.die);

        World.Get<TrapDamage>("Spikes").stopDamage = false;
        Host.Find("Spikes").GetComponentInChildren<TrapHitBox>().centerIgnoreDamage = true;
        World.Wait(0.1f);
        // With centerIgnoreDamage set, the player at (-6, 45) survives. Moved 0.9 off in both x
        // and z, it is killed.
        Assert.False(player.die);
        World.Place(player, -6.9f, 45.9f);
        World.Wait(0.1f);
        Assert.True(player.die);

        Host.Find("Spikes").GetComponentInChildren<TrapHitBox>().centerIgnoreDamage = false;
        var firer = Host.Find("Firer");
        firer.transform.position = new Vector3(-6, 0, 45);
        World.Wait(0.1f);
        // The hit box kills a BaseAI too: the Firer moved onto the spikes is dead within 0.1 s.
        Assert.True(firer.GetComponent<BaseAI>().dead);
    }

    [Fact]
    public void ATriggerHitBoxTurnsSolidWhileTimeIsFrozen()
    {
        World.Run();
        var box = Host.Find("Spikes").GetComponentInChildren<BoxCollider>();
        Assert.True(box.isTrigger);
        World.Tap("Pause");
        // Pausing turns the trigger solid at once. After Resume it is a trigger again within 1.2
        // s.
        Assert.False(box.isTrigger);
        World.Tap("Resume");
        World.Wait(1.2f);
        Assert.True(box.isTrigger);
    }

    [Fact]
    public void FireBurstsOnItsIntervalAndItsHitBoxGrows()
    {
        World.Run();
        var hitBox = Host.Find("Fire").GetComponentsInChildren<TrapHitBox>();
        // Before a burst the fire has no TrapHitBox child.
        Assert.Empty(hitBox);
        // Waits up to 240 frames, 4 s, for the flame to start, so the checks below are timed from
        // the start of a burst.
        for (int frame = 0; frame < 240 && !World.Get<ParticleSystem>("Flame").isPlaying; frame++) World.Wait(1 / 60f);
        var box = Host.Find("Fire").GetComponentInChildren<BoxCollider>();
        Assert.NotNull(box);
        World.Wait(0.3f);
        Assert.InRange(box.size.y, 2.3f, 2.7f);
        World.Wait(0.5f);
        // The box grows from about 2.5 high at 0.3 s to 5 at 0.8 s, and the hit box is gone by 1.3
        // s.
        Assert.Equal(5, box.size.y, 3);
        World.Wait(0.5f);
        Assert.Empty(Host.Find("Fire").GetComponentsInChildren<TrapHitBox>());
    }

    [Fact]
    public void TheCannonAimsAndShootsThePlayerInRange()
    {
        var player = World.Run();
        World.Place(player, 8, 34);
        var barrel = Host.Find("Barrel").transform;
        var aim = barrel.rotation;
        World.Wait(1);
        // With the player at (8, 34), the barrel must turn within 1 s.
        Assert.NotEqual(aim.x, barrel.rotation.x);
        World.Wait(2.5f);
        // Within 3.5 s the shot must kill, with its explosion playing and no TrapShot left.
        Assert.True(player.die);
        Assert.True(World.Get<ParticleSystem>("CannonExplosion").isPlaying);
        Assert.Empty(Object.FindObjectsOfType<TrapShot>());
    }

    [Fact]
    public void TheCannonHoldsFireBehindGroundAndOutOfRange()
    {
        var player = World.Run();
        var ridge = new GameObject("Ridge") { tag = "Ground" };
        ridge.transform.position = new Vector3(8, 0, 32);
        ridge.AddComponent<BoxCollider>().size = new Vector3(3, 3, 0.5f);
        World.Place(player, 8, 34);
        World.Wait(3.5f);
        // With a Ground-tagged 3 x 3 box at (8, 0, 32), the player at z 34 must survive 3.5 s and
        // no shot may exist.
        Assert.False(player.die);
        Assert.Empty(Object.FindObjectsOfType<TrapShot>());

        Object.Destroy(ridge);
        World.Wait(2);
        World.Place(player, 0, 20);
        World.Wait(0.2f);
        // At (0, 20) the player is out of range, and the cannon's timer must sit at about 0.
        Assert.InRange(World.Get<TrapCannon>("Cannon").timer, 0, 0.05f);
    }

    [Fact]
    public void AShotHittingSomethingElseIsRemovedAndShotsExpire()
    {
        World.Run();
        var cannon = World.Get<TrapCannon>("Cannon");
        var shot = Object.Instantiate(cannon.prefabCannon, new Vector3(0, 3, 20), Quaternion.identity);
        var wallShot = Object.Instantiate(cannon.prefabCannon, new Vector3(-12.6f, 1, 48), Quaternion.identity);
        wallShot.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        World.Wait(0.5f);
        // The shot sent along z from (-12.6, 1, 48) must be removed within 0.5 s.
        Assert.True(wallShot == null);
        Assert.True(shot != null);
        World.Wait(10);
        // The shot placed in the open survives its first 0.5 s but must be gone after 10 s more.
        Assert.True(shot == null);
    }

    [Fact]
    public void WindPushesWithinRangeAlongAClearLine()
    {
        var player = World.Run();
        World.Place(player, -5, 35);
        World.Wait(0.5f);
        // At x = -5 the wind must push the player to between -6.5 and -5.3 in 0.5 s.
        Assert.InRange(player.transform.position.x, -6.5f, -5.3f);

        World.Place(player, -2.3f, 35);
        World.Wait(0.5f);
        // At x = -2.3 the wind must leave the player in place.
        Assert.Equal(-2.3f, player.transform.position.x, 2);

        var screen = new GameObject("Screen");
        screen.transform.position = new Vector3(-6.5f, 0, 35);
        screen.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3, 3);
        World.Place(player, -5, 35);
        World.Wait(0.5f);
        // A thin box at x = -6.5 must stop the push that moved the player from x = -5.
        Assert.Equal(-5, player.transform.position.x, 2);
    }

    [Fact]
    public void TheLaunchPadChargesThenLaunches()
    {
        var player = World.Run();
        World.Place(player, 8, 40);
        World.Wait(0.5f);
        float charge = Host.Find("PadMesh").GetComponent<MeshRenderer>().materials[1].floats["Vector1_E367713E"];
        // On the pad, a float on the pad's second material must be about 0.5 after 0.5 s while the
        // player stays at z = 40. By 1.3 s the player must be past z 42.
        Assert.InRange(charge, 0.4f, 0.6f);
        Assert.Equal(40, player.transform.position.z, 2);
        World.Wait(0.8f);
        Assert.True(player.transform.position.z > 42);
    }

    [Fact]
    public void ACarKillsOnlyAPinnedPlayer()
    {
        var player = World.Run();
        World.Place(player, -11.6f, 50);
        World.Wait(3);
        // At (-11.6, 50) the car must kill the player while the Wall stands.
        Assert.True(player.die);

        player = World.Run();
        Object.Destroy(Host.Find("Wall"));
        World.Place(player, -11.6f, 50);
        World.Wait(3);
        // With the Wall destroyed, the player at the same spot must survive.
        Assert.False(player.die);
    }
}
