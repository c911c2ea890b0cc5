/*
 * Drives each character's skill through World.Run, which loads level 1 with that character and
 * level set up, taps through the character and level buttons, and waits out the start. The tests
 * then tap, hold or release the "Skill" button through World.Tap and World.Command, or move with
 * Host.Stick. They check height, distance, time scale, fixed step, energy, uses and button state.
 * HighestDuring samples height frame by frame, so jump peaks are measured and not only end
 * positions.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests
{
    /// <summary>
    /// Steps the world in 60 Hz frames and keeps the largest y seen, starting from the current
    /// height. With seconds = 1 this takes about 60 samples, so a peak between two samples is not
    /// caught.
    /// </summary>
    static float HighestDuring(CharacterCtr player, float seconds)
    {
        float top = player.transform.position.y;
        for (float t = 0; t < seconds; t += 1 / 60f)
        {
            World.Wait(1 / 60f);
            top = System.Math.Max(top, player.transform.position.y);
        }
        return top;
    }

    [Fact]
    public void AGroundedTapJumpsToTheProfileHeight()
    {
        var player = World.Run(2);
        World.Tap("Skill");
        // The peak must fall between 2.6 and 3.1, and the extra second must be enough to land.
        Assert.InRange(HighestDuring(player, 1), 2.6f, 3.1f);
        World.Wait(1);
        Assert.True(player._isGrounded);
    }

    [Fact]
    public void TheSecondJumpComesInTheAirAfterAPause()
    {
        var player = World.Run(1);
        World.Tap("Skill");
        World.Wait(0.1f);
        // A second tap 0.1 s into the jump is expected to do nothing: the particle effect under
        // child 1 stays off until after the further 0.2 s wait.
        World.Tap("Skill");
        Assert.False(player.transform.GetChild(1).GetComponentInChildren<ParticleSystem>().isPlaying);
        World.Wait(0.2f);
        float before = player.transform.position.y;
        World.Tap("Skill");
        Assert.True(player.transform.GetChild(1).GetComponentInChildren<ParticleSystem>().isPlaying);
        // before is taken mid-air, so a climb of more than 2.5 above it shows a second jump and
        // not the rest of the first.
        Assert.True(HighestDuring(player, 1) > before + 2.5f);
    }

    [Fact]
    public void HoldingWhileFallingGlides()
    {
        var player = World.Run(2);
        World.Tap("Skill");
        World.Wait(0.9f);
        // After the 0.9 s wait the player is falling. Holding for half a second must keep the fall
        // no faster than 3.5 per second and the player above y = 1.
        World.Command("hold Skill 0.5");
        Assert.InRange(player._velocity.y, -3.5f, 0);
        Assert.True(player.transform.position.y > 1);
    }

    [Fact]
    public void TimeSkillsSlowOrFreezeTheWorldWhileHeld()
    {
        var player = World.Run(3);
        World.Command("press Skill");
        World.Wait(0.1f);
        // At 0.1 s into the press the scale is still 1, and it reads 0.7 only by 0.3 s. By then
        // energy must sit between 4.8 and 4.95.
        Assert.Equal(1, Time.timeScale);
        World.Wait(0.2f);
        Assert.Equal(0.7f, Time.timeScale, 3);
        Assert.InRange(World.Get<UserInput>("UserInput").energyCount, 4.8f, 4.95f);
        World.Command("release Skill");
        World.Wait(0.1f);
        Assert.Equal(1, Time.timeScale);

        player = World.Run(5);
        World.Command("press Skill");
        World.Wait(0.3f);
        // Character 5 stops time completely, with timeScale and fixedDeltaTime both 0. Host.Stick
        // must still move the player 2.5–3.2 in z, so the player's movement does not stall with
        // scaled time.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Time.fixedDeltaTime);
        Host.Stick(0, 1, 1);
        Assert.InRange(player.transform.position.z, 2.5f, 3.2f);
        // Being hit ends the freeze and restores timeScale 1 and fixedDeltaTime 0.02.
        player.getHit();
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    [Fact]
    public void TheCameraHolderMovesOnRealTimeAndTheTyrantSpeedsTheWorld()
    {
        var player = World.Run(4);
        World.Command("press Skill");
        Host.Stick(0, 1, 1);
        Assert.Equal(0.8f, Time.timeScale, 3);
        // Under a 0.8 scale the expected travel is about the same as in the frozen-time case.
        Assert.InRange(player.transform.position.z, 2.6f, 3.2f);

        // Character 11 sets the scale to 1.5 without any press, and the next Run with character 0
        // must bring it back to 1.
        World.Run(11);
        Assert.Equal(1.5f, Time.timeScale, 3);
        World.Run(0);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheDashFadesOverItsIntervalAndCoolsDown()
    {
        var player = World.Run(6);
        World.Tap("Skill");
        World.Wait(0.05f);
        // The trail is emitting 0.05 s into the dash and has stopped by 0.65 s, when the player
        // has moved about 2 forward.
        Assert.True(World.Get<TrailRenderer>("Trail").emitting);
        World.Wait(0.6f);
        Assert.InRange(player.transform.position.z, 1.7f, 2.2f);
        Assert.False(World.Get<TrailRenderer>("Trail").emitting);
        // A tap straight after the dash leaves the player where it is; after another second a tap
        // adds roughly one more dash, reaching 3.5–4.4.
        World.Tap("Skill");
        World.Wait(0.6f);
        Assert.InRange(player.transform.position.z, 1.7f, 2.2f);
        World.Wait(1);
        World.Tap("Skill");
        World.Wait(0.6f);
        Assert.InRange(player.transform.position.z, 3.5f, 4.4f);
    }

    [Fact]
    public void TheSkaterRunsFasterWhileHeld()
    {
        var player = World.Run(8);
        World.Command("press Skill");
        Host.Stick(0, 1, 1);
        // With the same stick input that moves the time-skill characters 2.5–3.2, the held skater
        // must reach 4.1–4.8.
        Assert.InRange(player.transform.position.z, 4.1f, 4.8f);
    }

    [Fact]
    public void TeleportJumpsAheadOnlyWhileTheWayIsClear()
    {
        var player = World.Run(7);
        World.Tap("Skill");
        // After one tap useTimeLimit must read 2, and the player lands about 2 forward at once.
        Assert.Equal(2, World.Get<UserInput>("UserInput").useTimeLimit);
        World.Wait(0.1f);
        Assert.InRange(player.transform.position.z, 1.95f, 2.05f);

        var wall = new GameObject("TestWall");
        wall.transform.position = new Vector3(0, 1, 4);
        // The box spans z 3.5 to 4.5, just ahead of the player at about 2. This must clear
        // ableToTel and ableToUseSkill, so the next tap leaves the player in place.
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 2, 1);
        World.Wait(0.1f);
        Assert.False(player.ableToTel);
        Assert.False(World.Get<UserInput>("UserInput").ableToUseSkill);
        World.Tap("Skill");
        World.Wait(0.1f);
        Assert.InRange(player.transform.position.z, 1.95f, 2.05f);
    }

    [Fact]
    public void TheStopperHaltsNearTrapsForItsTime()
    {
        var player = World.Run(9, 1);
        player.transform.position = new Vector3(6, 0, 12);
        World.Wait(0.1f);
        // At (6, 0, 12) the tap must stop the rotator only. Both its damage and its TrapRotate are
        // stopped, the fire is untouched, and the blade's angle must not change over 0.5 s.
        World.Tap("Skill");
        var rotator = World.Get<TrapDamage>("Rotator");
        Assert.True(rotator.stopDamage);
        Assert.False(World.Get<TrapRotate>("Rotator").enabled);
        Assert.False(World.Get<TrapDamage>("Fire").stopDamage);
        var angle = Host.Find("Blade").transform.localEulerAngles;
        World.Wait(0.5f);
        Assert.Equal(angle, Host.Find("Blade").transform.localEulerAngles);

        player.transform.position = new Vector3(6, 0, 22);
        World.Wait(0.1f);
        // At z = 22 the next tap stops the fire instead and releases the rotator. The fire's stop
        // wears off within 1.1 s and TrapFire is re-enabled.
        World.Tap("Skill");
        Assert.False(rotator.stopDamage);
        Assert.True(World.Get<TrapDamage>("Fire").stopDamage);
        World.Wait(1.1f);
        Assert.False(World.Get<TrapDamage>("Fire").stopDamage);
        Assert.True(World.Get<TrapFire>("Fire").enabled);
    }

    [Fact]
    public void TheHeavyCharacterIgnoresWindAndTheLaunchPad()
    {
        var heavy = World.Run(10);
        // At (-5, 35), where the wind pushes the default character to x -6.5…-5.3, the heavy one
        // must stay at x = -5.
        World.Place(heavy, -5, 35);
        World.Wait(1);
        Assert.Equal(-5, heavy.transform.position.x, 2);
        // At (8, 0, 40), the pad that launches the default character past z 42 must leave the
        // heavy one at z = 40.
        heavy.transform.position = new Vector3(8, 0, 40);
        World.Wait(2);
        Assert.Equal(40, heavy.transform.position.z, 1);
    }

    [Fact]
    public void TheSkillButtonGatesByCooldownUsesAndEnergy()
    {
        World.Run(0);
        Assert.False(World.Get<Image>("Skill").enabled);
        // Character 0's button image is disabled, and tapping it must report false.
        Assert.False(World.Tap("Skill"));
        var player = World.Run(7);
        World.Command("press Skill");
        World.Wait(1 / 60f);
        // startPressSkillBtn is true only on the first frame of the press.
        Assert.True(player.startPressSkillBtn);
        World.Wait(1 / 60f);
        Assert.False(player.startPressSkillBtn);
        // The fill reads 2/3 right after the press; in the teleport test one tap leaves
        // useTimeLimit at 2.
        Assert.Equal(2f / 3, World.Get<Image>("Skill").fillAmount, 3);
        World.Wait(0.15f);
        // stayPressSkillBtn stays off at about 0.18 s into the press and is on by about 0.28 s.
        // Release clears it at once.
        Assert.False(player.stayPressSkillBtn);
        World.Wait(0.1f);
        Assert.True(player.stayPressSkillBtn);
        World.Command("release Skill");
        Assert.False(player.stayPressSkillBtn);

        // With no uses left, the image must be disabled by the next frame.
        World.Get<UserInput>("UserInput").useTimeLimit = 0;
        World.Wait(1 / 60f);
        Assert.False(World.Get<Image>("Skill").enabled);

        World.Run(6);
        World.Tap("Skill");
        World.Wait(0.5f);
        // The dash's button is disabled 0.5 s after use and back on, with a full fill, by 2.1 s.
        Assert.False(World.Get<Image>("Skill").enabled);
        World.Wait(1.6f);
        Assert.True(World.Get<Image>("Skill").enabled);
        Assert.Equal(1, World.Get<Image>("Skill").fillAmount);
    }

    [Fact]
    public void SkinsEquipmentAndDebugKeysFollowTheCharacter()
    {
        var player = World.Run(4, 2);
        // Of the first twelve children only child 4, the chosen character, is active, and its
        // Animator runs on unscaled time. At level 2, Equip2 is shown and Equip0 hidden.
        for (int i = 0; i < 12; i++) Assert.Equal(i == 4, player.transform.GetChild(i).gameObject.activeSelf);
        Assert.Equal(AnimatorUpdateMode.UnscaledTime, player.transform.GetChild(4).GetComponent<Animator>().updateMode);
        Assert.True(Host.Find("Equip2").activeSelf);
        Assert.False(Host.Find("Equip0").activeSelf);

        World.Level(1);
        // World.Level only loads the level, so the level button is tapped here without a character
        // tap. A float on Skin0's material must then be about 0.5 after 2 s and about 1 after 4.5
        // s.
        World.Tap("SetPlayer0");
        World.Wait(2);
        float shown = Host.Find("Skin0").GetComponent<SkinnedMeshRenderer>().sharedMaterial.floats["Vector1_C399F504"];
        Assert.InRange(shown, 0.4f, 0.6f);
        World.Wait(2.5f);
        Assert.InRange(Host.Find("Skin0").GetComponent<SkinnedMeshRenderer>().sharedMaterial.floats["Vector1_C399F504"], 0.99f, 1.05f);
        Host.Stick(0, 1, 0.2f);
        // The player is looked up again rather than reused from the earlier Run.
        player = World.Player;
        World.Command("key E");
        // Key E must switch to character 11, show child 11 and set scaleTime to 1.5.
        Assert.Equal(11, player.characterIndex);
        Assert.True(player.transform.GetChild(11).gameObject.activeSelf);
        Assert.Equal(1.5f, player.scaleTime);
        World.Command("key Q");
        // From 11, Q gives 0 and two more Qs give 2, so Q steps up by one and wraps after 11.
        // Three R presses must end on characterLevel 0.
        Assert.Equal(0, player.characterIndex);
        World.Command("key R");
        World.Command("key R");
        World.Command("key R");
        Assert.Equal(0, player.characterLevel);
        World.Command("key Q");
        World.Command("key Q");
        Assert.Equal(2, player.characterIndex);
        World.Wait(1 / 60f);
        // A frame later ColorLight takes the dieCol entry for the new index, and MoveAni's move
        // flag is cleared.
        Assert.Equal(World.Get<VEFHandler>("VEFHandler").dieCol[2], World.Get<Light>("ColorLight").color);
        Assert.False(World.Get<Animator>("MoveAni").GetBool("move"));
    }
}
