/*
 * Drives whole levels from character choice through the countdown, touch input, win and death
 * panels, pause and scene changes to level extras. After each step it checks the saved GameData,
 * PlayerPrefs keys, UI text, and the recorded analytics and audio calls. World.Level opens a level
 * after optional edits to the saved data, World.Play and World.Run return the player, and Win
 * teleports that player onto the end point. Several tests load another scene with
 * SceneManager.LoadNow partway through to check that saved values carry over.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    [Fact]
    public void SelectOpensOnTheLastCharacterAndShowsItsButtons()
    {
        // With last use set to character 3 and money at 250, the selection opens on character 3.
        // The 200 price on SetPlayer0 is affordable, chr3_1_Count of 2 appears as two left on
        // SetPlayer1, and SetPlayer2 is not interactable.
        World.Level(1, d => { d.chr3_Unlock = true; d.chr3_1_Count = 2; d.money = 250; PlayerPrefs.SetInt("LAST USE Player", 3); });
        Assert.Equal("时间学徒", World.Text("Name"));
        Assert.Equal("整体时间变慢", World.Text("SkillText"));
        Assert.Equal("[200发条]", Host.Find("SetPlayer0").transform.GetChild(1).GetComponent<Text>().text);
        Assert.True(World.Get<Button>("SetPlayer0").interactable);
        Assert.Equal("[剩余2]", Host.Find("SetPlayer1").transform.GetChild(1).GetComponent<Text>().text);
        Assert.False(World.Get<Button>("SetPlayer2").interactable);
        Assert.True(World.Active("3"));
        Assert.False(World.Active("4"));

        // Choosing character 0 relabels SetPlayer0 and hides SetPlayer1. The LastCharacter and
        // NextCharacter buttons then step the shown character while SetPlayer1 stays hidden.
        World.Tap("0");
        Assert.Equal("[免费]", Host.Find("SetPlayer0").transform.GetChild(1).GetComponent<Text>().text);
        Assert.False(World.Active("SetPlayer1"));
        World.Tap("LastCharacter");
        Assert.Equal("霸者", World.Text("Name"));
        Assert.False(World.Active("SetPlayer1"));
        World.Tap("NextCharacter");
        Assert.Equal("不死小强", World.Text("Name"));
    }

    [Fact]
    public void BuyingARunStartsTheLevelWithThatCharacter()
    {
        World.Level(1, d => { d.chr1_Unlock = true; d.money = 1000; });
        // Buying a run of character 1 costs 400 (1000 → 600), grants one use, saves 1 as the last
        // used character and closes the selection.
        World.Tap("1");
        World.Tap("SetPlayer0");
        Assert.Equal(600, World.Data.money);
        Assert.Equal(1, World.Data.chr1_Count);
        Assert.Equal(1, PlayerPrefs.GetInt("LAST USE Player"));
        Assert.False(World.Active("SelectPlayer"));
        // StartLevel is not recorded at the tap but appears by 0.6 s, together with character 1's
        // model (child 1) and a jumpHeight of 3.
        Assert.DoesNotContain("StartLevel level1", Umeng.Analytics.events);

        World.Wait(0.6f);
        var player = World.Player;
        Assert.Contains("StartLevel level1", Umeng.Analytics.events);
        Assert.True(player.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(player.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(3, player.jumpHeight);
        Assert.False(World.Active("CM vcam1"));
        Assert.True(World.Get<Animator>("SpawnMachine").GetBool("Start"));
        World.NoErrors();
    }

    [Fact]
    public void TheCountdownHoldsTheWorldFrozenThenTheRunStarts()
    {
        World.Level(1);
        World.Wait(1);
        // Time stays frozen before the pick and for 2.5 s after it, with the timer at 0.0. By 3.7
        // s time runs, Base is shown and the timer has reached 0.2.
        Assert.Equal(0, Time.timeScale);
        World.Tap("SetPlayer0");
        World.Wait(2.5f);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("关卡1用时 ：0.0", World.Text("CountTimer"));
        Assert.False(World.Active("Base"));
        World.Wait(1.2f);
        Assert.Equal(1, Time.timeScale);
        Assert.True(World.Active("Base"));
        Assert.True(World.Player.start);
        Assert.Equal("关卡1用时 ：0.2", World.Text("CountTimer"));
    }

    [Fact]
    public void TheStickMovesThePlayerAndTheKnobStaysWithinReach()
    {
        World.Level(1);
        var player = World.Play();
        // Holding the stick fully forward for one second moves the player 2.7 to 3.3 units along
        // z, with almost no drift in x.
        Host.Stick(0, 1, 1);
        Assert.InRange(player.transform.position.z, 2.7f, 3.3f);
        Assert.InRange(Mathf.Abs(player.transform.position.x), 0, 0.01f);

        var knob = World.Get<RectTransform>("Knob");
        // Pushing 5 units to the side keeps the knob 175 pixels from a quarter of the screen
        // width, so its reach is capped.
        Host.Stick(5, 0, 0.1f);
        Assert.Equal(Screen.width * 0.25f + 175, knob.position.x, 2);
    }

    [Fact]
    public void RightHalfTurnsTheCameraAndUiTouchesAreIgnored()
    {
        World.Level(1);
        var player = World.Play();
        World.Command("drag 1 0 0.1");
        // The expected axis value is 100 × (1/60) × 7.5 = 12.5.
        Assert.Equal(100 * (1 / 60f) * 7.5f, World.Get<CinemachineFreeLook>("FreeLook").m_XAxis.Value, 3);

        var start = player.transform.position;
        // While touch 0 is marked as over the UI, the stick moves nothing. The mark is cleared
        // right after so later input is unaffected.
        Input.overUI.Add(0);
        Host.Stick(0, 1, 0.5f);
        Input.overUI.Clear();
        Assert.Equal(start, player.transform.position);
    }

    [Fact]
    public void TheFovSliderIsSavedAndTheNextLevelStartsWithIt()
    {
        World.Level(1);
        // The slider starts at 40. A slide to 60 is stored under FOV, and the next scene's slider
        // opens at 60.
        Assert.Equal(40, World.Get<Slider>("Fov").value);
        World.Command("slide Fov 60");
        Assert.Equal(60, PlayerPrefs.GetFloat("FOV"));
        SceneManager.LoadNow(2);
        World.Wait(0.1f);
        Assert.Equal(60, World.Get<Slider>("Fov").value);
    }

    static void Win(CharacterCtr player)
    {
        // Offsets the player half a unit in x from EndPoint, then waits 0.1 s for the win to
        // register before the caller asserts.
        player.transform.position = Host.Find("EndPoint").transform.position + new Vector3(0.5f, 0, 0);
        World.Wait(0.1f);
    }

    [Fact]
    public void AFirstClearRaisesProgressAndPaysAndAReplayPaysAQuarter()
    {
        World.Level(1, d => d.money = 0);
        var player = World.Play();
        // World.Tap returns false for WinNext before the level is won.
        Assert.False(World.Tap("WinNext"));
        Win(player);
        var data = World.Data;
        Assert.Equal(1, data.gameProcess);
        // A first clear raises gameProcess from 0 to 1 and pays between 100 and 119.
        Assert.InRange(data.money, 100, 119);
        Assert.Equal("发条奖励 : " + data.money, World.Text("Money"));
        Assert.False(World.Get<Text>("FastTime").enabled);
        Assert.True(World.Get<PlayableDirector>("Win").playing);
        Assert.True(World.Get<Animator>("EndUI").GetBool("Show"));
        Assert.Contains("FinishLevel level1", Umeng.Analytics.events);
        Assert.False(World.Active("Base"));
        World.Wait(0.5f);
        Assert.Contains(player.winAd[0], AudioSource.playedAtPoint);
        float best = PlayerPrefs.GetFloat("1SPEED");
        Assert.True(best > 0);
        int boxes = data.lv0_BoxCount + data.lv1_BoxCount + data.lv2_BoxCount;
        // The Chest is active exactly when the win added no crate of any tier.
        Assert.Equal(boxes == 0, World.Active("Chest"));

        int money = data.money;
        SceneManager.LoadNow(1);
        World.Wait(0.1f);
        Win(World.Play());
        Assert.Equal(1, World.Data.gameProcess);
        // A replay leaves progress at 1 and pays 25 to 29, a quarter of 100 to 119 (25 to 29.75)
        // as a whole number. This time it shows the stored best time.
        Assert.InRange(World.Data.money - money, 25, 29);
        Assert.True(World.Get<Text>("FastTime").enabled);
        Assert.StartsWith("记录最快用时 : ", World.Text("FastTime"));
        World.Tap("WinOK");
        Assert.False(World.Get<Animator>("EndUI").GetBool("Show"));
        World.Wait(0.1f);
        Assert.False(World.Active("WinNext"));
    }

    [Theory]
    [InlineData(1, "", -1, "")]
    [InlineData(2, "额外奖励 : 普通宝箱", 0, "black")]
    [InlineData(3, "额外奖励 : 高级宝箱", 1, "slive")]
    [InlineData(4, "额外奖励 : 稀有宝箱", 2, "gold")]
    public void TheCrateRewardFollowsTheRoll(int seed, string extra, int tier, string lid)
    {
        World.Level(1);
        // Seeding Random fixes the crate roll, so each seed yields one outcome: no crate, or one
        // crate of tier 0, 1 or 2. Each outcome has its own Extra text and lid material.
        Random.InitState(seed);
        Win(World.Play());
        var data = World.Data;
        // Exactly the rolled tier's box count becomes 1. The other counts do not equal 1.
        Assert.Equal(new[] { tier == 0, tier == 1, tier == 2 }, new[] { data.lv0_BoxCount == 1, data.lv1_BoxCount == 1, data.lv2_BoxCount == 1 });
        Assert.Equal(extra, World.Text("Extra"));
        Assert.Equal(tier >= 0, World.Active("Extra"));
        Assert.Equal(lid, Host.Find("Lid").GetComponent<SkinnedMeshRenderer>().sharedMaterial?.name);
    }

    [Fact]
    public void FallingKillsThePlayerAndShowsTheDeathPanel()
    {
        World.Level(1, d => { d.chr1_Unlock = true; d.chr1_Count = 1; });
        var player = World.Play(1);
        // Dropping to y = -16 kills character 1. Its model is hidden, its shell takes dieCol[1],
        // DeadTime1 becomes 1, defeateAd[1] plays and FailLevel is recorded.
        player.transform.position = new Vector3(0, -16, 0);
        World.Wait(0.1f);
        Assert.True(player.die);
        Assert.False(player.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(World.Active("DieVef"));
        Assert.Equal(World.Get<VEFHandler>("VEFHandler").dieCol[1], Host.Find("Shell").GetComponent<SkinnedMeshRenderer>().material.colors["Color_BB04F0FA"]);
        Assert.Equal(1, PlayerPrefs.GetInt("DeadTime1"));
        Assert.Contains(player.defeateAd[1], AudioSource.playedAtPoint);
        Assert.Contains("FailLevel level1", Umeng.Analytics.events);
        // The one bought use of character 1 is spent on the death (1 → 0). The Dead panel shows
        // without DeadExtra.
        Assert.Equal(0, World.Data.chr1_Count);
        Assert.True(World.Active("Dead"));
        Assert.False(World.Active("DeadExtra"));
        var dof = World.Get<Volume>("PauseDof");
        Assert.True(dof.enabled);
        // The depth-of-field volume starts near weight 0 and fades to about 1 within three
        // seconds.
        Assert.InRange(dof.weight, 0, 0.1f);
        World.Wait(3);
        Assert.InRange(dof.weight, 0.95f, 1.01f);
    }

    [Fact]
    public void TheExtraOptionShowsOnTheNewestLevelAfterThreeDeaths()
    {
        // With DeadTime1 preset to 2, this death is the third one, which brings up DeadExtra.
        World.Level(1, d => PlayerPrefs.SetInt("DeadTime1", 2));
        // With PlayCtrAudio at 0, the death plays no clip at a point.
        PlayerPrefs.SetInt(ConstData.PlayCtrAudio, 0);
        var player = World.Play();
        player.getHit();
        World.Wait(0.1f);
        Assert.True(World.Active("DeadExtra"));
        Assert.Empty(AudioSource.playedAtPoint);
    }

    [Fact]
    public void PauseFreezesAndResumeGoesOnASecondLater()
    {
        World.Level(1);
        var player = World.Play();
        World.Tap("Pause");
        Assert.True(World.Active("Pause"));
        Assert.True(World.Get<UserInput>("UserInput").isPaulseGame);
        Assert.Equal(0, Time.timeScale);
        // Pausing sets timeScale to 0 and the depth-of-field weight to 1, and the stick is ignored
        // while paused.
        Assert.Equal(1, World.Get<Volume>("PauseDof").weight);
        var at = player.transform.position;
        Host.Stick(0, 1, 0.5f);
        Assert.Equal(at, player.transform.position);

        World.Tap("Resume");
        // Resume takes about a second. At 0.5 s the blur is near half weight and the game still
        // counts as paused. By 1.1 s the pause flag is off, the volume is disabled and time runs
        // at 1.
        World.Wait(0.5f);
        Assert.InRange(World.Get<Volume>("PauseDof").weight, 0.4f, 0.6f);
        Assert.True(World.Get<UserInput>("UserInput").isPaulseGame);
        World.Wait(0.6f);
        Assert.False(World.Get<UserInput>("UserInput").isPaulseGame);
        Assert.False(World.Get<Volume>("PauseDof").enabled);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RestartNextLobbyAndTheReloadKeyLeaveTheLevel()
    {
        World.Level(1);
        World.Play();
        World.Tap("Pause");
        // From level 1, NextLevel loads scene 2. Restart reloads scene 2 with the player not yet
        // started.
        World.Tap("NextLevel");
        World.Wait(0.1f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        World.Play();
        World.Tap("Pause");
        World.Tap("Restart");
        World.Wait(0.1f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.False(World.Player.start);

        // The P key reloads the level within 1.1 s with gameTimer back at 0. TextWriter.Null
        // discards the command's output.
        Host.Command("key P", TextWriter.Null);
        World.Wait(1.1f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, World.Get<LevelManager>("LevelManager").gameTimer);

        World.Play();
        World.Tap("Pause");
        World.Tap("Lobby");
        // Lobby returns to scene 0 between 0.9 s and 1.1 s after the tap.
        World.Wait(0.9f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        World.Wait(0.2f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        // Level 80 offers no NextLevel, and NextLevel on level 81 leads back to scene 0.
        SceneManager.LoadNow(80);
        World.Wait(0.1f);
        World.Tap("Pause");
        Assert.False(World.Active("NextLevel"));

        SceneManager.LoadNow(81);
        World.Wait(0.1f);
        World.Play();
        World.Tap("Pause");
        World.Tap("NextLevel");
        World.Wait(0.1f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void MilestoneWinsGrantALockedCharacterOnce()
    {
        // With progress at 9, clearing level 10 unlocks exactly one of the eleven characters, sets
        // levelReward10 to 1 and fires Show. Replaying level 10 fires nothing, because the reward
        // is granted only once.
        World.Level(10, d => d.gameProcess = 9);
        Win(World.Play());
        var d1 = World.Data;
        var unlocked = new[] { d1.chr1_Unlock, d1.chr2_Unlock, d1.chr3_Unlock, d1.chr4_Unlock, d1.chr5_Unlock, d1.chr6_Unlock, d1.chr7_Unlock, d1.chr8_Unlock, d1.chr9_Unlock, d1.chr10_Unlock, d1.chr11_Unlock };
        Assert.Single(unlocked, true);
        Assert.Equal(1, PlayerPrefs.GetInt("levelReward10"));
        Assert.Contains("Show", World.Get<Animator>("RandomAddCharacter").fired);

        SceneManager.LoadNow(10);
        World.Wait(0.1f);
        Win(World.Play());
        Assert.Empty(World.Get<Animator>("RandomAddCharacter").fired);
    }

    [Fact]
    public void TheEggGivesARareBoxOncePerLevel()
    {
        World.Level(1);
        var player = World.Play();
        var enemy = Object.FindObjectOfType<BaseAI>();
        // While an enemy stands at (4, 10), no rare box is given. The enemy is destroyed before
        // the player steps there.
        World.Place(enemy, 4, 10);
        World.Wait(0.1f);
        Assert.Equal(0, World.Data.lv2_BoxCount);
        Object.Destroy(enemy.gameObject);
        player.transform.position = new Vector3(1, 0, 10);
        World.Wait(0.1f);
        // Coming within reach of (4, 0, 10) from (1, 0, 10) shows EggMark. Stepping onto it gives
        // one rare box, sets 1EGG to 1, starts the Egg's TrapMove and grows CaiDan past scale 1.
        Assert.True(World.Active("EggMark"));
        player.transform.position = new Vector3(4, 0, 10);
        World.Wait(0.2f);
        Assert.Equal(1, World.Data.lv2_BoxCount);
        Assert.Equal(1, PlayerPrefs.GetInt("1EGG"));
        Assert.True(World.Get<TrapMove>("Egg").enabled);
        World.Wait(0.5f);
        Assert.True(Host.Find("CaiDan").transform.localScale.x > 1);

        // After a reload of level 1, the same step gives no second box and the mark stays hidden.
        SceneManager.LoadNow(1);
        World.Wait(0.1f);
        player = World.Play();
        player.transform.position = new Vector3(4, 0, 10);
        World.Wait(0.2f);
        Assert.Equal(1, World.Data.lv2_BoxCount);
        Assert.False(World.Active("EggMark"));
    }

    [Fact]
    public void AMovingFloorCarriesThePlayer()
    {
        World.Level(1);
        var player = World.Play();
        var floor = Host.Find("Mover").transform;
        player.transform.position = floor.position + new Vector3(0, 0.5f, 0);
        World.Wait(0.5f);
        // The player's z offset from the floor holds to one decimal while the floor moves past z =
        // -5.5.
        var offset = player.transform.position - floor.position;
        World.Wait(1);
        Assert.True(floor.position.z > -6 + 0.5f);
        Assert.Equal(offset.z, (player.transform.position - floor.position).z, 1);

        // Off the floor and back onto it: landing adds none of the floor's motion meanwhile.
        player.transform.position += Vector3.up * 3;
        // Holds the largest horizontal (x, z) move of any single 1/60 s frame across the 90
        // frames, or 1.5 s, of the fall.
        float step = 0;
        for (int i = 0; i < 90; i++)
        {
            var at = player.transform.position;
            World.Wait(1 / 60f);
            var moved = player.transform.position - at;
            step = System.Math.Max(step, new Vector2(moved.x, moved.z).magnitude);
        }
        // The player lands within one unit above the floor, and no frame moved more than 0.05
        // horizontally.
        Assert.InRange(player.transform.position.y - floor.position.y, 0, 1);
        Assert.InRange(step, 0, 0.05f);
    }

    [Fact]
    public void CameraAndColourEffectsFollow()
    {
        var player = World.Run(3);
        World.Command("press Skill");
        World.Wait(1.2f);
        // 1.2 s after character 3's skill, the TimeColor volume weight is between 0.25 and 0.3 and
        // ColorLight carries dieCol[3].
        Assert.InRange(World.Get<Volume>("TimeColor").weight, 0.25f, 0.3f);
        Assert.Equal(player.transform.position, Host.Find("Follow").transform.position);
        Assert.Equal(World.Get<VEFHandler>("VEFHandler").dieCol[3], World.Get<Light>("ColorLight").color);
        var mark = Host.Find("Mark").transform;
        // The Mark faces away from the camera, so its forward and the camera-to-mark direction
        // agree.
        Assert.True(Vector3.Dot(mark.forward, mark.position - Camera.main.transform.position) > 0);
        Assert.True(World.Get<TransTrack>("TransTrack").sm.vectors.ContainsKey("Vector3_3639EF89"));
    }
}
