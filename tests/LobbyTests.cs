/*
 * Covers the lobby: the daily gift, crate slots and their timers, level cards and the skip card,
 * settings, character unlocks, reported lifecycle events and debug helpers. Save edits World.Data
 * and writes it back with GameMoneyCtr.setData. Most tests then reload scene 0 so the lobby
 * rebuilds from the saved values, while others check that the running lobby follows the data. Slot
 * and unlock times are stored as DateTime strings, and the checks allow a window of seconds or
 * minutes for the clock moving on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// The change runs before setData, so the edited object is what gets stored. The same instance
    /// is returned to the caller.
    /// </summary>
    static GameData Save(Action<GameData> change)
    {
        var data = World.Data;
        change(data);
        GameMoneyCtr.setData(data);
        return data;
    }

    [Fact]
    public void FirstStartOfTheDayGivesTenMoneyGiftsOnce()
    {
        World.Lobby();
        var data = World.Data;
        var shown = Enumerable.Range(0, 10).Select(i => Host.Find("Gift" + i)).ToList();
        Assert.All(shown, g => Assert.True(g.activeSelf));
        // Ten gifts total 500 to 1490, which is ten gifts of 50 to 149 each. The money equals that
        // sum, one skip card is given and today's date is saved as lastFreeTime.
        int total = shown.Sum(g => int.Parse(g.transform.GetChild(0).GetComponent<Text>().text));
        Assert.InRange(total, 500, 1490);
        Assert.Equal(total, data.money);
        Assert.Equal(1, data.crossLevelCard);
        Assert.Equal(DateTime.Today.ToString(), data.lastFreeTime);

        var show = World.Get<Animator>("EveryDayProcessAdd");
        // The daily Show trigger fires between 1.3 s and 1.6 s after the lobby opens.
        World.Wait(1.3f);
        Assert.DoesNotContain("Show", show.fired);
        World.Wait(0.3f);
        Assert.Contains("Show", show.fired);

        // A reload on the same day grants nothing more: money and cards stay as they were.
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        Assert.Equal(total, World.Data.money);
        Assert.Equal(1, World.Data.crossLevelCard);
        World.NoErrors();
    }

    [Fact]
    public void SkipCardsStopAtOneHundred()
    {
        World.Lobby();
        // lastFreeTime is set to something other than today so the grant is due again, yet the
        // card count stays at its limit of 100.
        Save(d => { d.crossLevelCard = 100; d.lastFreeTime = "yesterday"; });
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        Assert.Equal(100, World.Data.crossLevelCard);
    }

    [Fact]
    public void UnlockingACrateSpendsABoxAndRunsTheTimer()
    {
        World.Lobby();
        Save(d => d.lv1_BoxCount = 2);
        // Before a slot starts, neither its open button nor its ad button can be tapped.
        Assert.False(World.Tap("SlotOpen1"));
        Assert.False(World.Tap("SlotAD1"));
        World.Tap("SlotStart1");
        // Starting slot 1 with tier 1 spends one of the two boxes. It stores level 1 and a
        // pos1_startTime about two hours ahead (118 to 120 minutes), which is when the unlock
        // ends.
        World.Tap("Tier1_1");
        Assert.True(World.Active("SlotAD1"));
        var data = World.Data;
        Assert.Equal(1, data.lv1_BoxCount);
        Assert.True(data.pos1_unlockEnable);
        Assert.Equal(1, data.pos1_unlockLev);
        Assert.InRange((DateTime.Parse(data.pos1_startTime) - DateTime.Now).TotalMinutes, 118, 120);

        World.Wait(0.3f);
        var timer = World.Get<Timer>("Timer1");
        // Finds the single active child out of ten on a wheel; Single fails if none or several are
        // active. The four wheels read 0, 1, 5, 9 for just under two hours left.
        int Digit(int wheel) => Enumerable.Range(0, 10).Single(i => timer.Part[wheel].transform.GetChild(i).gameObject.activeSelf);
        Assert.Equal(new[] { 0, 1, 5, 9 }, new[] { Digit(0), Digit(1), Digit(2), Digit(3) });

        // After a reload, the running slot plays UIStartCancle and shows the lv1 crate material.
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        var device = World.Get<Animator>("Unlocker1");
        Assert.Contains("UIStartCancle", device.fired);
        Assert.Equal("lv1", World.Get<Unlocker>("Unlocker1").box.sharedMaterial.name);
    }

    [Fact]
    public void TheLastMinuteStillShowsOneMinute()
    {
        World.Lobby();
        // Slot 1 has two whole hours left, from the start of a second.
        System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond);
        Save(d =>
        {
            d.pos2_unlockEnable = true; d.pos2_startTime = DateTime.Now.AddSeconds(20).ToString();
            d.pos1_unlockEnable = true; d.pos1_startTime = DateTime.Now.AddHours(2).AddSeconds(1).ToString();
        });
        SceneManager.LoadNow(0);
        World.Wait(0.3f);
        var timer = World.Get<Timer>("Timer2");
        // With 20 seconds left, slot 2's last wheel shows 1 and the slot is not finished.
        Assert.True(timer.Part[3].transform.GetChild(1).gameObject.activeSelf);
        Assert.DoesNotContain("UIToFinish", World.Get<Animator>("Unlocker2").fired);
        // Slot 1, just over two hours out, shows 2 on its second wheel and is not finished.
        Assert.True(World.Get<Timer>("Timer1").Part[1].transform.GetChild(2).gameObject.activeSelf);
        Assert.DoesNotContain("UIToFinish", World.Get<Animator>("Unlocker1").fired);
    }

    [Fact]
    public void OpeningAFinishedCrateGivesItsGiftsAndRollsTheMoney()
    {
        World.Lobby();
        // Slot 2, holding a tier 2 crate that ended a minute ago, plays UIToFinish and reads 0 on
        // its last wheel.
        Save(d => { d.pos2_unlockEnable = true; d.pos2_unlockLev = 2; d.pos2_startTime = DateTime.Now.AddMinutes(-1).ToString(); d.money = 0; });
        SceneManager.LoadNow(0);
        World.Wait(0.3f);
        var device = World.Get<Animator>("Unlocker2");
        Assert.Contains("UIToFinish", device.fired);
        Assert.True(World.Get<Timer>("Timer2").Part[3].transform.GetChild(0).gameObject.activeSelf);

        World.Wait(2);
        var before = World.Text("Money");
        // Opening it frees the slot and pays ten gifts of 50 to 149 each, with money set to their
        // exact sum, starting from 0.
        World.Tap("SlotOpen2");
        var data = World.Data;
        Assert.False(data.pos2_unlockEnable);
        var gifts = Enumerable.Range(0, 10).Select(i => int.Parse(Host.Find("Gift" + i).transform.GetChild(0).GetComponent<Text>().text)).ToList();
        Assert.All(gifts, g => Assert.InRange(g, 50, 149));
        Assert.Equal(gifts.Sum(), data.money);

        World.Wait(0.6f);
        var burst = World.Get<Unlocker>("Unlocker2").GetComponentInChildren<ParticleSystem>();
        Assert.True(burst.isPlaying);
        // The burst count is the sum divided by 50 as integers; for example, 1000 gives 20.
        Assert.Equal(gifts.Sum() / 50, burst.bursts[0].count.constantMin);
        // The money label holds its old text at 0.6 s, starts changing by 1.8 s and reaches the
        // saved money by 9.8 s.
        Assert.Equal(before, World.Text("Money"));
        World.Wait(1.2f);
        Assert.NotEqual(before, World.Text("Money"));
        World.Wait(8);
        Assert.Equal("发条：" + data.money, World.Text("Money"));
    }

    [Fact]
    public void OneGiftCrateSizesTheBurstByFive()
    {
        World.Lobby();
        Save(d => { d.pos0_unlockEnable = true; d.pos0_unlockLev = 0; d.pos0_startTime = DateTime.Now.AddMinutes(-1).ToString(); });
        SceneManager.LoadNow(0);
        World.Wait(0.3f);
        int money = World.Data.money;
        World.Tap("SlotOpen0");
        // A tier 0 crate pays a single gift of 50 to 149, with Gift1 hidden. Its burst is gift /
        // 5; for example, 120 gives 24.
        int gift = World.Data.money - money;
        Assert.InRange(gift, 50, 149);
        Assert.False(Host.Find("Gift1").activeSelf);
        World.Wait(0.6f);
        Assert.Equal(gift / 5, World.Get<Unlocker>("Unlocker0").GetComponentInChildren<ParticleSystem>().bursts[0].count.constantMin);
    }

    [Fact]
    public void AnAdTakesTwelveHoursOffTheRunningSlot()
    {
        World.Lobby();
        var finish = DateTime.Now.AddHours(3);
        Save(d =>
        {
            d.pos0_unlockEnable = true; d.pos0_startTime = finish.ToString();
            d.pos1_unlockEnable = true; d.pos1_startTime = finish.ToString();
        });
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        World.Tap("SlotAD0");
        // The ad on slot 0 shows ad 0 and moves that slot's end time 12 hours earlier, from 3
        // hours ahead to 9 hours past, so it finishes. Slot 1 keeps its end time.
        Assert.Equal(new[] { 0 }, Example.shown);
        World.Wait(0.3f);
        Assert.Equal(finish.AddHours(-12).ToString(), World.Data.pos0_startTime);
        Assert.Equal(finish.ToString(), World.Data.pos1_startTime);
        Assert.Contains("UIToFinish", World.Get<Animator>("Unlocker0").fired);
    }

    [Fact]
    public void BoxCountsFollowTheSavedData()
    {
        World.Lobby();
        Save(d => { d.lv0_BoxCount = 0; d.lv1_BoxCount = 3; d.lv2_BoxCount = 1; });
        // Buttons are named Tier<slot>_<tier>. Tier2_1 is slot 2's tier 1 button, so its count of
        // 3 comes from lv1_BoxCount.
        foreach (var slot in "012") World.Tap("SlotStart" + slot);
        World.Wait(0.1f);
        Assert.Equal("普通(0)", World.Text("Tier0_0"));
        Assert.False(World.Get<Button>("Tier0_0").interactable);
        Assert.Equal("高级(3)", World.Text("Tier2_1"));
        Assert.True(World.Get<Button>("Tier2_1").interactable);
        // Without a reload, zeroing lv2_BoxCount updates slot 1's tier 2 label and disables it
        // within 0.1 s.
        Save(d => d.lv2_BoxCount = 0);
        World.Wait(0.1f);
        Assert.Equal("稀有(0)", World.Text("Tier1_2"));
        Assert.False(World.Get<Button>("Tier1_2").interactable);
    }

    [Fact]
    public void LevelCardsFollowProgressAndPages()
    {
        World.Lobby();
        Save(d => d.gameProcess = 5);
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        // With progress 5, cards up to Card6 are playable, which is one past the progress.
        Assert.True(World.Get<Button>("Card6").interactable);
        Assert.False(World.Get<Button>("Card7").interactable);
        Assert.False(World.Active("PageLeft"));
        Assert.True(World.Active("PageRight"));

        World.Tap("PageRight");
        World.Tap("PageRight");
        // The third page starts at level 65. Only Card1 to Card16 are shown, which covers levels
        // 65 to 80, and there is no page further right.
        Assert.Equal("65", World.Text("Card1"));
        Assert.True(World.Active("Card16"));
        Assert.False(World.Active("Card17"));
        Assert.True(World.Active("PageLeft"));
        Assert.False(World.Active("PageRight"));
    }

    [Fact]
    public void ASkipCardRaisesProgressUpToSeventyNine()
    {
        World.Lobby();
        Assert.Equal("使用跳关卡（剩余1）", World.Text("SkipLevel"));
        // The first-day card raises progress from 0 to 1, which unlocks Card2, and leaves no card,
        // so the button disables.
        World.Tap("SkipLevel");
        Assert.Equal(1, World.Data.gameProcess);
        Assert.True(World.Get<Button>("Card2").interactable);
        Assert.False(World.Get<Button>("SkipLevel").interactable);

        Save(d => { d.gameProcess = 79; d.crossLevelCard = 2; });
        World.Wait(0.1f);
        World.Tap("SkipLevel");
        // At progress 79 a card is accepted but progress stays 79.
        Assert.Equal(79, World.Data.gameProcess);
    }

    [Fact]
    public void APlayableCardLoadsItsLevelAfterTheSwap()
    {
        World.Lobby();
        World.Tap("Card1");
        Assert.True(World.Get<Animator>("SwapSceneCanvas").GetBool("GoIn"));
        World.Wait(0.8f);
        // The lobby is still active 0.8 s after the tap, and level 1 is loaded by 1.1 s.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        World.Wait(0.3f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        World.NoErrors();
    }

    [Fact]
    public void SettingsToggleTheirSavedValueAndLabel()
    {
        World.Lobby();
        Assert.Equal("开启", World.Text("CtrAudio"));
        World.Tap("CtrAudio");
        // The read uses a default of 1, so it returns 0 only if the toggle stored that value.
        Assert.Equal(0, PlayerPrefs.GetInt(ConstData.PlayCtrAudio, 1));
        Assert.Equal("关闭", World.Text("CtrAudio"));
        Assert.Equal(ConstData.offColor, World.Get<Text>("CtrAudio").color);
        World.Tap("Music");
        // Two taps on Music bring it back to its on label and onColor.
        World.Tap("Music");
        Assert.Equal("开启", World.Text("Music"));
        Assert.Equal(ConstData.onColor, World.Get<Text>("Music").color);

        // At start the high pipeline asset is used at 30 fps. One tap each on Graph and Frame
        // switches to the low asset and 60 fps.
        Assert.Same(Resources.Load("Pipeline/HighAsset"), GraphicsSettings.renderPipelineAsset);
        Assert.Equal(30, Application.targetFrameRate);
        World.Tap("Graph");
        World.Tap("Frame");
        Assert.Equal("低", World.Text("Graph"));
        Assert.Equal("60", World.Text("Frame"));
        Assert.Same(Resources.Load("Pipeline/LowAsset"), GraphicsSettings.renderPipelineAsset);
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void StartAndBackDriveTheLobbyViewsWithAClick()
    {
        World.Lobby();
        World.Tap("Start");
        World.Tap("Back");
        // Only the last two triggers are compared, so triggers fired earlier in the lobby do not
        // matter. The camera's AudioSource is playing after the taps.
        Assert.Equal(new[] { "Select", "Deselect" }, World.Get<Animator>("MainLoobyFlow").fired.TakeLast(2));
        Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void AnAdUnlocksALockedCharacterAndThenWaitsThreeMinutes()
    {
        World.Lobby();
        World.Tap("Model3");
        Assert.True(World.Active("Warning"));
        // Confirming the unlock shows ad 13 and sets lastUnlockCharacterTime 170 to 180 seconds
        // ahead, which starts the wait.
        World.Tap("UnlockConfirm");
        Assert.Equal(new[] { 13 }, Example.shown);
        Assert.True(World.Active("Unlocking"));
        Assert.False(World.Active("Warning"));
        Assert.InRange((DateTime.Parse(World.Data.lastUnlockCharacterTime) - DateTime.Now).TotalSeconds, 170, 180);
        World.Wait(0.1f);
        Assert.True(World.Data.chr3_Unlock);
        // Each of the three crate slots hears the callback and grants a use.
        Assert.Equal(3, World.Data.chr3_Count);
        // Character 3 moves from the locked list to the unlocked list, while character 4 stays
        // locked.
        Assert.True(Host.Find("UnlockedPlayers").transform.GetChild(3).gameObject.activeSelf);
        Assert.False(Host.Find("LockedPlayers").transform.GetChild(3).gameObject.activeSelf);
        Assert.True(Host.Find("LockedPlayers").transform.GetChild(4).gameObject.activeSelf);

        World.Tap("Model4");
        Assert.True(World.Active("Wait"));
        Assert.Equal("请等待3分钟后解锁", World.Text("WaitText"));
        // With 30 seconds left on the wait, the text reads one minute and character 4 stays
        // locked.
        Save(d => d.lastUnlockCharacterTime = DateTime.Now.AddSeconds(30).ToString());
        World.Tap("Model4");
        Assert.Equal("请等待1分钟后解锁", World.Text("WaitText"));
        Assert.False(World.Data.chr4_Unlock);
    }

    [Fact]
    public void ExitQuitsAndTheLifecycleIsReportedAcrossLoads()
    {
        World.Lobby();
        // Two background round trips on either side of a scene load give two onPause and onResume
        // pairs in order.
        Host.Command("background 1", TextWriter.Null);
        SceneManager.LoadNow(1);
        World.Wait(0.1f);
        Host.Command("background 1", TextWriter.Null);
        Assert.Equal(new[] { "onPause", "onResume", "onPause", "onResume" },
            Umeng.Analytics.events.Where(e => e.StartsWith("on")));
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        World.Tap("Exit");
        Assert.True(Engine.quitRequested);
        // The Exit button requests a quit and records onKillProcess exactly once.
        Assert.Equal("onKillProcess", Assert.Single(Umeng.Analytics.events, e => e.StartsWith("onKill")));
    }

    [Fact]
    public void DebugDataSeedsOnceAndItsKeysResetAndRefill()
    {
        World.Lobby();
        new GameObject("Debug").AddComponent<DebugShowData>();
        World.Wait(0.1f);
        // The first DebugShowData seeds money 90000, progress 79, character 1 only and 10 rare
        // boxes.
        Assert.Equal(90000, World.Data.money);
        Assert.Equal(79, World.Data.gameProcess);
        Assert.True(World.Data.chr1_Unlock);
        Assert.False(World.Data.chr2_Unlock);
        Assert.Equal(10, World.Data.lv2_BoxCount);

        Save(d => d.money = 5);
        // A second DebugShowData leaves money at 5, so seeding happens only once.
        new GameObject("Debug2").AddComponent<DebugShowData>();
        World.Wait(0.1f);
        Assert.Equal(5, World.Data.money);

        // The Insert key zeroes progress and box counts. The Home key sets all three box counts to
        // 10.
        Host.Command("key Insert", TextWriter.Null);
        Assert.Equal(0, World.Data.gameProcess);
        Assert.Equal(0, World.Data.lv0_BoxCount);
        Host.Command("key Home", TextWriter.Null);
        Assert.Equal(new[] { 10, 10, 10 }, new[] { World.Data.lv0_BoxCount, World.Data.lv1_BoxCount, World.Data.lv2_BoxCount });
    }

    [Fact]
    public void TheAnalyticsDemoMenuAsksForScenesNotInTheBuild()
    {
        World.Lobby();
        new GameObject("Entry").AddComponent<Entry>();
        var errors = new StringWriter();
        var saved = Console.Error;
        // Captures Console.Error so the failed scene loads can be read back. The finally block
        // restores it even when a frame throws.
        Console.SetError(errors);
        try
        {
            foreach (var y in new[] { 150, 350, 550 })
            {
                // Clicks the three menu rows at y = 150, 350 and 550, one frame apart. Each click
                // asks for a scene outside the build, and the lobby stays active.
                GUI.pendingClick = new Vector2(200, y);
                World.Wait(1 / 60f);
            }
        }
        finally { Console.SetError(saved); }
        Assert.Contains("'AnalyticsEntry'", errors.ToString());
        Assert.Contains("'PushDemo'", errors.ToString());
        Assert.Contains("'SocialDemo'", errors.ToString());
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheFpsLabelShowsTheSmoothedFrameTime()
    {
        World.Lobby();
        World.Wait(4);
        // At steady 1/60 s frames, 1000 / 60 = 16.67 ms is shown as 16.7 ms, or 60 fps, after four
        // seconds of smoothing.
        Assert.Contains("16.7 ms (60 fps)", GUI.labels);
    }

    [Fact]
    public void LobbyColoursLayoutAndTheBonusButton()
    {
        World.Lobby();
        Save(d => d.gameProcess = 42);
        SceneManager.LoadNow(0);
        World.Wait(0.1f);
        // At progress 42 the track colour is the ProcessColor gradient at 41/82, exactly halfway.
        var color = World.Get<ProcessColor>("ProcessColor").color.Evaluate(41f / 82);
        Assert.Equal(color, Host.Find("Track").GetComponent<MeshRenderer>().sharedMaterial.colors["_BaseColor"]);
        // Half the screen height less 100, split into thirds, gives one row step. On a screen 1080
        // high the step is 146.67, so Upper2 sits at 833.3 and Down2 at 246.7.
        float unit = (Screen.height * 0.5f - 100) / 3;
        Assert.Equal(Screen.height * 0.5f + 2 * unit, World.Get<RectTransform>("Upper2").position.y, 3);
        Assert.Equal(Screen.height * 0.5f - 2 * unit, World.Get<RectTransform>("Down2").position.y, 3);

        // Special loads scene 81 within 1.1 s, and that scene contains a SpecialReward.
        World.Tap("Special");
        World.Wait(1.1f);
        Assert.Equal(81, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SpecialReward>());
    }
}
