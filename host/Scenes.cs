// The engine's part of the start: the build list and a builder per scene, made as the scripts
// expect to find them (components, inspector values, references, child orders and names, the
// persistent listeners left to the inspector, the animation events and the Animator controllers'
// states that show or hide buttons). Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every scene of the program as a graph of GameObjects and components, wired as the game's
/// scripts expect to find them. Register hands SceneManager one builder per scene name, and each
/// builder runs when that scene loads. The lobby builder sets up the start flow, the unlock
/// devices, the level cards and the character models. The shared Level builder sets up the player,
/// the camera rig, the UI, the effects and the egg, then adds traps, enemies, drones and bombs
/// through helper builders, and adds an ad and a reward panel for the bonus scene only. The small
/// helpers at the top make named objects, UI pieces, colliders, bodies, clips, curves and movement
/// paths, and every builder uses them. The two layer constants and the registered flag are the only
/// state kept between calls.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The player object goes on this layer, and the player's ground check uses ~(1 &lt;&lt; 10),
    /// so every layer except 10 (value 1024) is tested and the player's own collider is left out.
    /// </summary>
    public const int PlayerLayer = 10;
    /// <summary>
    /// The eleven lobby models go on this layer, and each model's click mask is 1 &lt;&lt; 9 = 512,
    /// so touch ray tests count only those models.
    /// </summary>
    public const int ModelLayer = 9;
    /// <summary>
    /// Set by the first Register call, so later calls, such as a second Host.Start, add no names to
    /// the build list.
    /// </summary>
    static bool registered;

    /// <summary>82 scenes: 0 the lobby, 1 to 80 levels, 81 the bonus level.</summary>
    public static void Register()
    {
        if (registered) return;
        registered = true;
        // The lobby is registered first, which matches the summary's index 0 and the
        // SceneManager.LoadNow(0) call in Host.Start.
        SceneManager.Register("Lobby", Lobby);
        // The lambda ignores i, so all eighty levels get the same objects, and the level number
        // appears only in the scene name.
        for (int i = 1; i <= 80; i++) SceneManager.Register("Level" + i, () => Level(false));
        // Passing true adds the ad and reward objects and sets specialEnd on the settings UI.
        SceneManager.Register("Special", () => Level(true));
    }

    // ------------------------------------------------------------------ helpers

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // Passing false keeps the new local values, so x, y and z are relative to the parent, or
        // world coordinates when the parent is null.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static GameObject Ui(string name, Transform parent)
    {
        var go = Obj(name, parent);
        // Rect casts transform to RectTransform, so that cast relies on this call.
        go.AddComponent<RectTransform>();
        return go;
    }

    static RectTransform Rect(string name, Transform parent) => (RectTransform)Ui(name, parent).transform;

    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, string text = null, UnityAction click = null)
    {
        var go = Ui(name, parent);
        // The Image is added before the Button because Host.Shown treats an object with a disabled
        // Image as untouchable. Every button therefore needs one for taps to reach it.
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        // The label sits on the button's own object. Host.Show prints only enabled, non-empty
        // texts, so the many buttons given "" print nothing.
        if (text != null) go.AddComponent<Text>().text = text;
        // The click listener is added in code, which stands in for a listener set in the
        // inspector.
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default)
    {
        var b = go.AddComponent<BoxCollider>();
        b.size = size;
        b.isTrigger = trigger;
        b.center = center;
        return b;
    }

    static Rigidbody Body(GameObject go, bool kinematic)
    {
        var r = go.AddComponent<Rigidbody>();
        r.isKinematic = kinematic;
        return r;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };
    /// <summary>
    /// Names run from 0 to n-1. For example, Clips("win", 12) gives win0 through win11, one per
    /// character.
    /// </summary>
    static AudioClip[] Clips(string name, int n) => Enumerable.Range(0, n).Select(i => Clip(name + i)).ToArray();
    /// <summary>
    /// The curve has two keys: v0 at time 0 and v1 at time 1. Curve(1, 0) starts at 1 and ends at
    /// 0.
    /// </summary>
    static AnimationCurve Curve(float v0, float v1) => new AnimationCurve(new Keyframe(0, v0), new Keyframe(1, v1));
    static Gradient Fade(Color a, Color b) => new Gradient { colorKeys = new[] { new GradientColorKey(a, 0), new GradientColorKey(b, 1) } };
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// Each tuple becomes one MoveData leg in order. Path((V(0,0,4),2),(V(3,0,0),1)) gives two
    /// legs: 4 units along z at speed 2, then 3 along x at speed 1.
    /// </summary>
    static List<MoveData> Path(params (Vector3 move, float speed)[] legs) =>
        legs.Select(l => new MoveData { localMove = l.move, speed = l.speed }).ToList();

    static Camera MainCamera(float x, float y, float z)
    {
        var go = Obj("Main Camera", null, x, y, z);
        // Camera.main finds the camera by this tag. Host's Touch, Show and 3D presses all use
        // Camera.main, so the tag must stay.
        go.tag = "MainCamera";
        go.AddComponent<AudioSource>();
        return go.AddComponent<Camera>();
    }

    static SettingDetailUI Settings(Transform canvas, out GameObject basePanel, out GameObject pausePanel)
    {
        // The child order of this object matters. The level builder reaches Options with
        // GetChild(3), so any child inserted before it changes which panel gets the field-of-view
        // slider.
        var go = Ui("SettingDetailUI", canvas);
        var s = go.AddComponent<SettingDetailUI>();
        basePanel = Ui("Base", go.transform);                       // 0
        pausePanel = Ui("Pause", go.transform);                     // 1
        pausePanel.SetActive(false);
        var dead = Ui("Dead", go.transform);                        // 2
        var deadPanel = Ui("DeadPanel", dead.transform);
        // Restart is a code listener, but the lobby button gets a ToLobby component instead of a
        // listener.
        Btn("DeadRestart", deadPanel.transform, "", s.RestartLevel);
        Btn("DeadLobby", deadPanel.transform, "").gameObject.AddComponent<ToLobby>();
        Btn("DeadExtra", deadPanel.transform, "");
        dead.SetActive(false);
        var options = Ui("Options", go.transform);                  // 3
        Ui("LevelInfo", go.transform).SetActive(false);             // 4, shown in levels
        // This comes after LevelInfo, so it is child 5.
        Ui("SwapSceneCanvas", go.transform).AddComponent<Animator>();
        // These option buttons are only assigned to fields here and get no listeners.
        s.btnCtr = Btn("CtrAudio", options.transform, "");
        s.btnMusic = Btn("Music", options.transform, "");
        s.btnAudio = Btn("Sound", options.transform, "");
        s.btnGraph = Btn("Graph", options.transform, "");
        s.btnFrame = Btn("Frame", options.transform, "");
        return s;
    }

    // ------------------------------------------------------------------ lobby

    static void Lobby()
    {
        var cam = MainCamera(0, 1, -10);
        Obj("EventSystem").AddComponent<EventSystem>();
        // The lobby flag is set on the same LevelManager type that the level scenes use with their
        // full references.
        Obj("LevelManager").AddComponent<LevelManager>().lobby = true;
        var canvas = Ui("Canvas", null).transform;

        var flowGo = Ui("MainLoobyFlow", canvas);
        flowGo.AddComponent<Animator>();
        // The five views come first so that the gift view lands at child index 5.
        for (int i = 0; i < 5; i++) Ui("View" + i, flowGo.transform);
        var giftView = Ui("GiftView", flowGo.transform).transform;   // child 5
        Ui("GiftTitle", giftView);
        // Ten gift slots sit two levels below GiftView, each with an Image and an Amount label.
        var slots = Ui("Slots", Ui("GiftList", giftView).transform).transform;
        for (int i = 0; i < 10; i++)
        {
            var slot = Ui("Gift" + i, slots);
            slot.AddComponent<Image>();
            Label("Amount", slot.transform);
        }
        // The flow component is added only after its children exist, so its scripts can find all
        // of them.
        var flow = flowGo.AddComponent<MainLoobyFlow>();
        flow.btnStart = Btn("Start", canvas, "");
        flow.btnStart.gameObject.AddComponent<ButtonClick>();
        flow.btnBack = Btn("Back", canvas, "");
        flow.camSelect = Obj("CamSelect").transform;
        flow.camMain = Obj("CamMain").transform;
        flow.selectCanvas = Ui("SelectCanvas", canvas).AddComponent<CanvasGroup>();
        // Twelve character sprites are indexed 0 to 11, the same count as the unlocked players and
        // the select buttons in levels.
        flow.indexImage = Enumerable.Range(0, 12).Select(i => new Sprite { name = "Character" + i }).ToArray();
        flow.money = new Sprite { name = "Money" };

        var money = Ui("Money", canvas);
        money.AddComponent<Text>();
        money.AddComponent<Money>().interval = 0.02f;

        for (int s = 0; s < 3; s++)
        {
            // The devices stand side by side at z 5. For s = 0, 1, 2, (s - 1) * 3 gives x = -3, 0
            // and 3.
            var go = Obj("Unlocker" + s, null, (s - 1) * 3, 0, 5);
            var device = go.AddComponent<Animator>();
            go.AddComponent<AudioSource>();
            var u = go.AddComponent<Unlocker>();
            u.deviceIndex = s;
            var ui = Ui("SlotUI", go.transform).transform;
            u.startChooseBtn = Btn("SlotStart" + s, ui, "");
            // Each tier button sits inside its own BoxCountShow parent. The state list below
            // toggles that parent, so the box counter hides together with its button.
            Button Tier(int level)
            {
                var show = Ui("BoxCount" + s + "_" + level, ui);
                show.AddComponent<BoxCountShow>().level = level;
                return Btn("Tier" + s + "_" + level, show.transform, "");
            }
            u.upDevice01 = Tier(0);
            u.upDevice02 = Tier(1);
            u.upDevice03 = Tier(2);
            u.cancelDecode = Btn("SlotAD" + s, ui, "");
            u.openBox = Btn("SlotOpen" + s, ui, "");
            u.box = Obj("Box", go.transform).AddComponent<SkinnedMeshRenderer>();
            u.lv0 = new Material { name = "lv0" };
            u.lv1 = new Material { name = "lv1" };
            u.lv2 = new Material { name = "lv2" };
            u.open = Clip("open");
            u.textShow = Ui("GiftNotice" + s, ui).transform;
            u.textShow.gameObject.SetActive(false);
            var timer = Ui("Timer" + s, ui).AddComponent<Timer>();
            // There are four wheels, each with ten children Digit0 to Digit9 in order, so a
            // digit's child index equals its value.
            timer.Part = new GameObject[4];
            for (int w = 0; w < 4; w++)
            {
                timer.Part[w] = Ui("Wheel" + w, timer.transform);
                for (int d = 0; d < 10; d++) Ui("Digit" + d, timer.Part[w].transform);
            }
            timer.warn = Label("Warn", timer.transform);
            Obj("Burst", go.transform).AddComponent<ParticleSystem>();
            // The Animator's OpenBox event is paired with 0.5 and runs ShowOpenGift.
            device.events["OpenBox"] = (0.5f, u.ShowOpenGift);
            // The controller's states: each shows its own buttons and hides the others'.
            var parts = new[] { u.startChooseBtn.gameObject, u.upDevice01.transform.parent.gameObject, u.upDevice02.transform.parent.gameObject,
                u.upDevice03.transform.parent.gameObject, timer.gameObject, u.cancelDecode.gameObject, u.openBox.gameObject };
            // A part is active only when its index is listed. For example, State(4, 5) shows the
            // timer and the cancel button and hides the start, tier and open buttons.
            void State(params int[] shown) { for (int p = 0; p < parts.Length; p++) parts[p].SetActive(shown.Contains(p)); }
            // Before any controller state fires, only the start button shows.
            State(0);
            device.events["UIToStart"] = (0, () => State(0));
            device.events["UIToType"] = (0, () => State(1, 2, 3));
            // Both event names share one entry: the timer and the cancel button.
            device.events["UIToCancel"] = device.events["UIStartCancle"] = (0, () => State(4, 5));
            device.events["UIToFinish"] = (0, () => State(6));
        }

        var levels = Ui("LevelPlageChoose", canvas);
        // There are thirty-two card slots, each with a StartGameLevelBtn and a button child named
        // Card1 to Card32.
        for (int i = 1; i <= 32; i++)
        {
            var card = Ui("CardSlot" + i, levels.transform);
            Btn("Card" + i, card.transform, "");
            card.AddComponent<StartGameLevelBtn>();
        }
        var choose = levels.AddComponent<LevelPlageChoose>();
        // The page buttons call the chooser directly as code listeners, so they work even though
        // the chooser is added after the cards.
        choose.btnR = Btn("PageRight", canvas, ">", choose.AddPage);
        choose.btnL = Btn("PageLeft", canvas, "<", choose.DownPage);
        choose.btnChangeProcess = Btn("SkipLevel", canvas, "");

        // The lobby keeps the settings UI but discards its Base and Pause panels, which only
        // levels wire up.
        Settings(canvas, out _, out _);

        var panels = Ui("UnlockPanels", canvas).transform;
        // All three unlock panels start hidden. The warning panel is also given to every model's
        // click handler.
        Ui("Unlocking", panels).SetActive(false);
        var warning = Ui("Warning", panels);
        Label("WarningText", warning.transform);
        Btn("UnlockConfirm", warning.transform, "");
        warning.SetActive(false);
        var wait = Ui("Wait", panels);
        Label("WaitText", wait.transform);
        wait.SetActive(false);
        // One ad object is shared by all eleven models.
        var ad = Obj("AD").AddComponent<Example>();
        var unlocked = Obj("UnlockedPlayers");
        for (int i = 0; i < 12; i++) Obj("Player" + i, unlocked.transform);
        var locked = Obj("LockedPlayers");
        // Player0 fills child 0, so Model n lands at child n.
        Obj("Player0", locked.transform);
        // The locked list's children 1 to 11 are the models that a touch unlocks.
        for (int n = 1; n <= 11; n++)
        {
            // The models spread along x at y 1. For n = 1, (n - 6) * 1.2 gives -6, and for n = 11
            // it gives 6.
            var model = Obj("Model" + n, locked.transform, (n - 6) * 1.2f, 1, 0);
            model.layer = ModelLayer;
            Box(model, V(1, 1, 1));
            var click = model.AddComponent<ClickUnlockCharacter>();
            click.num = n;
            click.warning = warning;
            click.example = ad;
            click.mask = 1 << ModelLayer;
        }
        unlocked.AddComponent<UnlockedPlayerShow>();
        // Both lists use the same script, and only invert differs between them.
        locked.AddComponent<UnlockedPlayerShow>().invert = true;

        var daily = Obj("EveryDayProcessAdd");
        var dailyAdd = daily.AddComponent<EveryDayProcessAdd>();
        dailyAdd.ani = daily.AddComponent<Animator>();
        // Both the Animator and the Animation sit on the same object as the script.
        dailyAdd.ani2 = daily.AddComponent<Animation>();

        var track = Obj("ProcessColor");
        Obj("Track", track.transform).AddComponent<MeshRenderer>();
        track.AddComponent<ProcessColor>().color = Fade(Color.green, Color.red);

        Btn("Exit", canvas, "").gameObject.AddComponent<ExitGame>();
        Btn("Special", canvas, "").gameObject.AddComponent<SpecialStart>();
        var center = Ui("CalcuCenter", canvas).AddComponent<CalcuCenter>();
        // This makes three Upper and three Down rects, filled in index order.
        center.upper = Enumerable.Range(0, 3).Select(i => Rect("Upper" + i, center.transform)).ToArray();
        center.downner = Enumerable.Range(0, 3).Select(i => Rect("Down" + i, center.transform)).ToArray();
        Obj("FPSDisplay").AddComponent<FPSDisplay>();
    }

    // ------------------------------------------------------------------ levels

    static void Level(bool bonus)
    {
        MainCamera(0, 3, -6);
        var es = Obj("EventSystem").AddComponent<EventSystem>();
        var canvas = Ui("Canvas", null).transform;
        // The prefab root is inactive, so templates under it, such as the cannon Shot, take no
        // part in the scene until they are copied.
        var prefabs = Obj("Prefabs");
        prefabs.SetActive(false);

        var ground = Obj("Ground", null, 0, -0.5f, 40);
        ground.tag = "Ground";
        // The ground's top face is at y 0 and it spans x -15 to 15 and z -10 to 90, covering the
        // start at z 0 and the end at z 80.
        Box(ground, V(30, 1, 100));
        var map = Obj("RandomMap");
        map.AddComponent<NavMeshSurface>();
        map.AddComponent<NavBuildStart>();
        map.AddComponent<RandomMap>().all = new[] { Obj("MapA", map.transform), Obj("MapB", map.transform) };
        var start = Obj("StartPoint").transform;
        var end = Obj("EndPoint", null, 0, 0, 80).transform;
        Obj("Flag", end).AddComponent<Animator>();
        Obj("Mark", end).AddComponent<LookToCam>();

        // The player under UserInput, with the follow camera beside it.
        var inputGo = Obj("UserInput");
        var player = Obj("Player", inputGo.transform);
        player.tag = "Player";
        player.layer = PlayerLayer;
        player.AddComponent<CharacterController>().center = V(0, 1, 0);
        player.AddComponent<AudioSource>();
        var skinMaterial = new Material { name = "Skin" };
        // There are twelve skins, with only Skin0 active at first. All of them share one material,
        // and only Skin1 gets the JumpFx particles.
        for (int i = 0; i < 12; i++)
        {
            var skin = Obj("Skin" + i, player.transform);
            skin.AddComponent<Animator>();
            skin.AddComponent<SkinnedMeshRenderer>().sharedMaterial = skinMaterial;
            if (i == 1) Obj("JumpFx", skin.transform).AddComponent<ParticleSystem>();
            skin.SetActive(i == 0);
        }
        // The twelve skins take children 0 to 11, which puts Equip, Checker and EggMark at 12, 13
        // and 14. Adding a child above them would shift those indexes.
        var equip = Obj("Equip", player.transform);                                     // 12
        equip.AddComponent<ExtraEquip>().all = Enumerable.Range(0, 3).Select(i => Obj("Equip" + i, equip.transform).transform).ToArray();
        var checker = Obj("Checker", player.transform);                                 // 13
        // The capsule spans y 0.3 to 1.9 above the player. Its kinematic body lets the checker
        // take part in trigger contacts without being pushed.
        var capsule = checker.AddComponent<CapsuleCollider>();
        capsule.radius = 0.3f;
        capsule.height = 1.6f;
        capsule.center = V(0, 1.1f, 0);
        Body(checker, true);
        checker.AddComponent<TeleporterChecker>();
        Obj("EggMark", player.transform).SetActive(false);                              // 14
        var trail = Obj("Trail", player.transform);
        trail.AddComponent<TrailRenderer>();
        trail.AddComponent<SpeedTrail>().rushTrail = true;
        var light = Obj("ColorLight", player.transform);
        light.AddComponent<Light>();
        light.AddComponent<TrackColorLight>();
        var moveAni = Obj("MoveAni", player.transform);
        moveAni.AddComponent<Animator>();
        moveAni.AddComponent<MovePlayAni>();
        var ctr = player.AddComponent<CharacterCtr>();
        ctr.goundCheckMask = ~(1 << PlayerLayer);
        ctr.showSpeed = 1;
        ctr.walkAd = Clip("walk");
        ctr.dieAd = Clip("die");
        // There are twelve win and twelve defeat clips, one per character.
        ctr.winAd = Clips("win", 12);
        ctr.defeateAd = Clips("defeat", 12);

        var look = Obj("FreeLook", inputGo.transform);
        var freeLook = look.AddComponent<CinemachineFreeLook>();
        look.AddComponent<CameraCtr>();
        // UserInput is wired only after the player controller and the FreeLook rig exist, because
        // it gets references to both.
        var input = inputGo.AddComponent<UserInput>();
        input.Vcam = freeLook;
        input.es = es;
        input.characterCtr = ctr;

        // Level manager, its intro camera, win timeline and chests.
        var lmGo = Obj("LevelManager");
        // The select screen reads this camera with GetChild(0).GetChild(0), so Intro must stay
        // first under LevelManager and CM vcam1 first under Intro.
        Obj("CM vcam1", Obj("Intro", lmGo.transform).transform);                        // 0
        var win = Obj("Win", lmGo.transform);                                           // 1
        win.AddComponent<PlayableDirector>();
        win.AddComponent<AudioSource>();
        // The three WinParts take children 0 to 2 of Win, so Chest and OpenChest land at indexes 3
        // and 4.
        for (int i = 0; i < 3; i++) Obj("WinPart" + i, win.transform);
        Obj("Chest", win.transform).AddComponent<MeshRenderer>();                       // 1/3
        var openChest = Obj("OpenChest", win.transform);                                // 1/4
        Obj("Lid", openChest.transform).AddComponent<SkinnedMeshRenderer>();
        openChest.SetActive(false);
        var lm = lmGo.AddComponent<LevelManager>();
        lm.startPoint = start;
        lm.endPoint = end;
        lm.player = ctr;
        lm.gold = new Material { name = "gold" };
        lm.slive = new Material { name = "slive" };
        lm.black = new Material { name = "black" };
        lm.spawnMachine = Obj("SpawnMachine").AddComponent<Animator>();

        var settings = Settings(canvas, out var basePanel, out var pausePanel);
        settings.specialEnd = bonus;
        lm.baseUI = basePanel.transform;
        // The base panel starts hidden. The LevelManager holds it as baseUI.
        basePanel.SetActive(false);
        Btn("Pause", basePanel.transform, "", settings.PaulseGame);
        input.uiPos = Rect("Joystick", basePanel.transform);
        // The knob is a child of the joystick rect.
        input.uiPos2 = Rect("Knob", input.uiPos);
        var skill = Ui("Skill", basePanel.transform);
        skill.AddComponent<Image>();
        // The Image on Skill is what Host.Show reports as shown or hidden and filled. The three
        // child images come before the Skill component is added.
        for (int i = 0; i < 3; i++) Ui("SkillImage" + i, skill.transform).AddComponent<Image>();
        skill.AddComponent<Skill>();
        Btn("Resume", pausePanel.transform, "", settings.RecoverGame);
        Btn("Restart", pausePanel.transform, "", settings.RestartLevel);
        Btn("NextLevel", pausePanel.transform, "", settings.NextLevel).gameObject.AddComponent<NextLevelShowLimit>();
        Btn("Lobby", pausePanel.transform, "").gameObject.AddComponent<ToLobby>();
        // This is the Options panel, because of the child order set in Settings.
        var fovGo = Ui("Fov", settings.transform.GetChild(3));
        var slider = fovGo.AddComponent<Slider>();
        // Host's slide command sets slider.value, which is clamped to 40 to 80, and the change
        // then reaches fovChange through the listener added below.
        slider.minValue = 40;
        slider.maxValue = 80;
        var fov = fovGo.AddComponent<FovChange>();
        fov.fakeShowPos = Rect("FovShow", fovGo.transform);
        fov.UpperPos = Rect("FovUpper", fovGo.transform);
        fov.UpperPos.position = V(0, 300, 0);
        fov.DOWNPos = Rect("FovDown", fovGo.transform);
        slider.onValueChanged.AddListener(fov.fovChange);

        var endUI = Ui("EndUI", canvas);
        var endShow = endUI.AddComponent<Animator>();
        var endPanel = Ui("EndPanel", endUI.transform);
        foreach (var n in new[] { "Money", "Time", "FastTime", "Extra" }) Label(n, endPanel.transform);
        var winButtons = Ui("WinButtons", endUI.transform);
        winButtons.SetActive(false);
        // When the Animator's Show event fires, the win buttons follow its Show bool: true shows
        // them and false hides them again.
        endShow.events["Show"] = (0, () => winButtons.SetActive(endShow.GetBool("Show")));
        Btn("WinOK", winButtons.transform, "", lm.endShow);
        Btn("WinNext", winButtons.transform, "", settings.NextLevel).gameObject.AddComponent<NextLevelShowLimit>();
        Btn("WinLobby", winButtons.transform, "").gameObject.AddComponent<ToLobby>();
        lm.endUI = endUI.transform;

        // Effects
        var vefGo = Obj("VEFHandler");
        Obj("CannonExplosion", vefGo.transform).AddComponent<ParticleSystem>();
        var vef = vefGo.AddComponent<VEFHandler>();
        vef.ground = new Material { name = "Ground" };
        vef.dieVef = Obj("DieVef");
        Obj("Shell", vef.dieVef.transform).AddComponent<SkinnedMeshRenderer>();
        // Three loose bits are stacked at y 0, 0.5 and 1, each with a body that is not kinematic.
        for (int i = 0; i < 3; i++) Body(Obj("Bit" + i, vef.dieVef.transform, 0, 0.5f * i, 0), false);
        vef.dieVef.SetActive(false);
        // This makes twelve colors, one per character, moving from green toward red. For i = 0 the
        // color is (0, 1, 0.5), and for i = 6 it is (0.5, 0.5, 0.5).
        vef.dieCol = Enumerable.Range(0, 12).Select(i => new Color(i / 12f, 1 - i / 12f, 0.5f)).ToArray();
        vef.spearteForce = 300;
        vef.empWave = Obj("EmpWave").AddComponent<ParticleSystem>();
        Obj("Ring", vef.empWave.transform).AddComponent<ParticleSystem>();
        var flash = Obj("Flash", vef.empWave.transform);
        flash.AddComponent<Light>();
        var flashCurve = flash.AddComponent<VEFrLight>();
        // The flash curve drops from 1 to 0, and totaltime is 0.5.
        flashCurve.lightCurve = Curve(1, 0);
        flashCurve.totaltime = 0.5f;
        vef.thread = Obj("Thread").AddComponent<ParticleSystem>();
        vef.dust = Obj("Dust").transform;
        vef.backColorGrading = Fade(Color.white, Color.black);
        vef.camBackColorGrading = Fade(Color.white, Color.black);

        // Character select and its fade into the run.
        var selGo = Ui("SelectPlayer", canvas);
        selGo.AddComponent<CanvasGroup>();
        var sel = selGo.AddComponent<SelectPlayer>();
        sel.ctrName = Label("Name", selGo.transform);
        sel.ctrIntrioduce = Label("Story", selGo.transform);
        sel.ctrSkill = Label("SkillText", selGo.transform);
        Button LevelButton(int i)
        {
            var b = Btn("SetPlayer" + i, selGo.transform);
            // The labels run from Lv1 to Lv3 for i = 0 to 2.
            Label("Level", b.transform, "Lv" + (i + 1));
            Label("Price", b.transform);
            return b;
        }
        sel.setPlayer0 = LevelButton(0);
        sel.setPlayer1 = LevelButton(1);
        sel.setPlayer2 = LevelButton(2);
        sel.btns = Enumerable.Range(0, 12).Select(i =>
        {
            // The buttons are named "0" to "11", and each carries a ChooseCharaterBtn.
            var b = Btn(i.ToString(), selGo.transform);
            b.gameObject.AddComponent<ChooseCharaterBtn>();
            return b;
        }).ToArray();
        Btn("NextCharacter", selGo.transform, ">", sel.NextCtr);
        Btn("LastCharacter", selGo.transform, "<", sel.LastCtr);
        sel.vcam = lmGo.transform.GetChild(0).GetChild(0).gameObject;
        var trans = Ui("Trans", canvas);
        sel.trans2 = trans.AddComponent<Animator>();
        // The Trans Animator's Fade event is paired with 0.5 and runs StartGame on the trigger
        // added to the same object.
        sel.trans2.events["Fade"] = (0.5f, trans.AddComponent<StartGameTrigger>().StartGame);

        Label("CountTimer", canvas).gameObject.AddComponent<CountTimer>();
        var dof = Obj("PauseDof");
        // Both volumes start without effect: the pause one is disabled and the time one has weight
        // 0.
        dof.AddComponent<Volume>().enabled = false;
        dof.AddComponent<PaulseDof>();
        var timeColor = Obj("TimeColor");
        timeColor.AddComponent<Volume>().weight = 0;
        timeColor.AddComponent<TimeColorDown>();
        var transTrack = Obj("TransTrack").AddComponent<TransTrack>();
        transTrack.sm = new Material { name = "Track" };
        transTrack.sm2 = new Material { name = "Track2" };
        // A mask of 1 selects layer 0 only.
        transTrack.mask = 1;
        Obj("Follow").AddComponent<TrackPos>().target = player.transform;
        Obj("RandomAddCharacter").AddComponent<Animator>().gameObject.AddComponent<RandomAddCharacter>();

        // The egg: its trigger, mover and the egg that grows.
        var egg = Obj("Egg", null, 4, 0, 10);
        // The trigger spans y 0 to 2 at (4, 0, 10).
        Box(egg, V(1, 2, 1), true, V(0, 1, 0));
        egg.AddComponent<AudioSource>();
        var eggMove = egg.AddComponent<TrapMove>();
        eggMove.moveTo = Path((V(0, 2, 0), 1));
        // The egg's mover starts disabled. The Trigger holds it in active.
        eggMove.enabled = false;
        var caiDan = Obj("CaiDan", egg.transform, 0, 1, 0);
        caiDan.AddComponent<CaiDanMove>().moveTo = Path((V(0, 0.5f, 0), 1));
        var trigger = egg.AddComponent<Trigger>();
        trigger.active = eggMove;
        trigger.caiDan = caiDan;
        trigger.bigCurve = Curve(1, 2);
        trigger.animator = egg.AddComponent<Animator>();

        // Traps gets the inactive prefab root so that the cannon's Shot template goes there.
        Traps(prefabs.transform);
        // The four enemies stand between z 55 and 65 at alternating x ±6, and only the last one
        // gets BoomberAI.
        Enemy("Boomer", AIType.boomers, V(6, 0, 55), false);
        Enemy("Firer", AIType.firer, V(-6, 0, 58), false);
        Enemy("Puncher", AIType.puncher, V(6, 0, 62), false);
        Enemy("BoomberAI", AIType.boomers, V(-6, 0, 65), true);
        Drones();
        Bombs();

        if (bonus)
        {
            var ad = Obj("AD").AddComponent<Example>();
            var reward = Obj("SpecialReward").AddComponent<SpecialReward>();
            reward.total = Label("RewardTotal", canvas);
            reward.interval = 0.02f;
            reward.endShow = new[] { Ui("RewardEnd", canvas).transform, Ui("RewardEnd2", canvas).transform };
            // The reward ad button calls ShowAD(0) on the bonus scene's own ad object.
            Btn("RewardAD", reward.endShow[0], "", () => ad.ShowAD(0));
            // Both reward end panels start hidden.
            foreach (var t in reward.endShow) t.gameObject.SetActive(false);
        }
    }

    static TrapDamage Trap(string name, float x, float z)
    {
        var go = Obj(name, null, x, 0, z);
        var d = go.AddComponent<TrapDamage>();
        // Each trap counts its own object as its center.
        d.trapCenter = go;
        return d;
    }

    static TrapHitBox HitBox(Transform parent, Vector3 size, bool trigger = true)
    {
        var go = Obj("HitBox", parent);
        // Lifting the center by half the height puts the box's bottom at the parent's origin. For
        // a size y of 0.5, the center is 0.25 and the box spans y 0 to 0.5.
        Box(go, size, trigger, V(0, size.y / 2, 0));
        return go.AddComponent<TrapHitBox>();
    }

    static TrapAudio Audio(GameObject go, int clips, bool loop = false, bool byRotation = false)
    {
        go.AddComponent<AudioSource>();
        var a = go.AddComponent<TrapAudio>();
        a.clips = Clips(go.name, clips);
        a.autoLoopPlay = loop;
        a.affectByRot = byRotation;
        // matchAni depends on a TrapAnimation already being present, so Audio must be called after
        // that component is added, as the hammer does.
        a.matchAni = byRotation || go.GetComponent<TrapAnimation>() != null;
        return a;
    }

    static void Traps(Transform prefabs)
    {
        // The platform moves 4 units along z at speed 2, then 3 along x at speed 1.
        var mover = Trap("Mover", -6, 10).gameObject;
        Box(mover, V(3, 0.5f, 3), false, V(0, 0.25f, 0));
        mover.AddComponent<TrapMove>().moveTo = Path((V(0, 0, 4), 2), (V(3, 0, 0), 1));

        var rotator = Trap("Rotator", 6, 15).gameObject;
        var blade = Obj("Blade", rotator.transform);
        HitBox(blade.transform, V(4, 0.5f, 0.5f));
        // The blade, not the trap root, turns about the Y axis at 90.
        var rotate = rotator.AddComponent<TrapRotate>();
        rotate.YAxis = true;
        rotate.speed = 90;
        rotate.rotateTarget = blade.transform;
        // Passing true for byRotation also sets matchAni, and the clip is named Rotator0.
        Audio(rotator, 1, true, true);

        var hammer = Trap("Hammer", -6, 20).gameObject;
        HitBox(hammer.transform, V(1, 1, 1));
        var clips = hammer.AddComponent<Animation>();
        clips.AddClip(new AnimationClip(), "Swing");
        clips.AddClip(new AnimationClip(), "Back");
        var swing = hammer.AddComponent<TrapAnimation>();
        swing.speed = 1;
        swing.startPlayDelay = 0.5f;
        // This call comes after the TrapAnimation is added, so matchAni is true for the hammer's
        // two clips.
        Audio(hammer, 2, true);

        var fire = Trap("Fire", 6, 25).gameObject;
        Audio(fire, 1);
        var trapFire = fire.AddComponent<TrapFire>();
        trapFire.effect = Obj("Flame", fire.transform).AddComponent<ParticleSystem>();
        trapFire.fireHitBox.Add(HitBox(fire.transform, V(0.8f, 1, 0.8f)).gameObject);
        trapFire.interval = 2;

        var cannon = Trap("Cannon", 8, 30);
        // This overrides Trap's y of 0 and raises the cannon to y 1.
        cannon.transform.position = V(8, 1, 30);
        cannon.damage = 1;
        var barrel = Obj("Barrel", cannon.transform, 0, 1, 0);
        // The Shot template sits under the inactive prefab root, and its body does not use
        // gravity.
        var shot = Obj("Shot", prefabs);
        Box(shot, V(0.3f, 0.3f, 0.3f));
        Body(shot, false).useGravity = false;
        shot.AddComponent<TrapShot>();
        Audio(cannon.gameObject, 1);
        var trapCannon = cannon.gameObject.AddComponent<TrapCannon>();
        trapCannon.prefabCannon = shot.transform;
        trapCannon.launchPoint = Obj("Muzzle", barrel.transform, 0, 0, 0.8f).transform;
        trapCannon.power = 10;
        trapCannon.vef = Obj("Smoke", cannon.transform).AddComponent<ParticleSystem>();
        trapCannon.interval = 2;
        // This large trigger, 12 by 4 by 12 around the cannon, sits on the same object as
        // TrapAutoAim.
        Box(cannon.gameObject, V(12, 4, 12), true);
        cannon.gameObject.AddComponent<TrapAutoAim>();

        var wind = Trap("Wind", -8, 35).gameObject;
        Box(wind, V(12, 3, 4), true, V(0, 1.5f, 0));
        var trapWind = wind.AddComponent<TrapWind>();
        trapWind.Power = 10;
        trapWind.maxDistance = 5;
        trapWind.windMulti = Curve(0, 1);

        var pad = Trap("LaunchPad", 8, 40).gameObject;
        Box(pad, V(2, 1, 2), true, V(0, 0.5f, 0));
        // The pad mesh has two material slots, and the second one is named Charge.
        Obj("PadMesh", pad.transform).AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(), new Material { name = "Charge" } };
        var launch = pad.AddComponent<TrapAddFroce>();
        launch.MaxTime = 1;
        launch.Power = 20;
        launch.upperRate = 5;
        launch.continueForceCurve = Curve(1, 1);

        HitBox(Trap("Spikes", -6, 45).transform, V(1, 0.5f, 1));

        var rush = Trap("CarRush", -8, 50).gameObject;
        // The car leg starts at x -8 and moves 4 left to x -12. There the car's 1.5-wide box
        // reaches x -12.75, inside the wall's span of -13.1 to -12.1 placed below.
        rush.AddComponent<TrapMove>().moveTo = Path((V(-4, 0, 0), 4));
        var car = Obj("Car", rush.transform);
        Box(car, V(1.5f, 1, 1), false, V(0, 0.5f, 0));
        Body(car, true);
        car.AddComponent<TrapCarRush>();
        Box(Obj("Wall", null, -12.6f, 0, 50), V(1, 2, 3), false, V(0, 1, 0));
    }

    static void Enemy(string name, AIType type, Vector3 position, bool boomberAI)
    {
        var go = Obj(name, null, position.x, position.y, position.z);
        // Every enemy carries the AI tag.
        go.tag = "AI";
        Box(go, V(1, 2, 1), false, V(0, 1, 0));
        Body(go, false);
        go.AddComponent<NavMeshAgent>().speed = 2;
        go.AddComponent<AudioSource>();
        Obj("Model", go.transform).AddComponent<Animator>();
        Obj("Light", go.transform, 0, 2, 0).AddComponent<Light>();
        var equipment = Obj("Equipment", go.transform);
        // The fuse starts hidden under Equipment, and the AI's Equipment field points at that
        // parent.
        Obj("Fuse", equipment.transform).SetActive(false);
        var sense = Obj("Sense", go.transform);
        // The sense box is an 8 by 3 by 8 trigger around the enemy, driven by TriggerEnemy.
        Box(sense, V(8, 3, 8), true, V(0, 1, 0));
        sense.AddComponent<TriggerEnemy>();
        for (int i = 0; i < 2; i++)
        {
            var piece = Obj("Piece" + i, go.transform, 0, 0.5f + i, 0);
            // Each piece has its collider disabled and a kinematic body.
            Box(piece, V(0.8f, 0.8f, 0.8f)).enabled = false;
            Body(piece, true);
        }
        // The type decides the extras: boomers get particles, firers get an aiming child, and
        // punchers get a rotor turning on Y.
        if (type == AIType.boomers) Obj("Fx", go.transform, 0, 1, 0).AddComponent<ParticleSystem>();
        if (type == AIType.firer)
        {
            var aim = Obj("Aim", go.transform, 0, 1, 0);
            Box(aim, V(0.2f, 0.2f, 0.2f), true);
            aim.AddComponent<AutoAim>();
            var fx = Obj("Fx", aim.transform);
            var main = fx.AddComponent<ParticleSystem>().main;
            main.startLifetime = 1;
            fx.AddComponent<ParticleFireDamage>();
        }
        if (type == AIType.puncher)
        {
            var rotor = Obj("Rotor", go.transform, 0, 2, 0).AddComponent<TrapRotate>();
            rotor.rotateTarget = rotor.transform;
            rotor.YAxis = true;
        }
        // The same fields are set whichever component is chosen.
        var ai = boomberAI ? go.AddComponent<BoomberAI>() : go.AddComponent<BaseAI>();
        ai.type = type;
        ai.followDistance = 10;
        ai.boomerDistance = 3;
        ai.autoDestroy = true;
        // The force curve falls from 2 to 0.
        ai.forceTrans = Curve(2, 0);
        ai.Equipment = equipment.transform;
        ai.laughAt = Clip("laugh");
        ai.die = Clip("die");
        ai.explosive = Clip("explosive");
        ai.attack = Clip("attack");
    }

    static void Drones()
    {
        var go = Obj("DroneManager", null, 0, 0, 75);
        // The lane's world position is (-10, 6, 75), facing +x, and its box is disabled.
        var lane = Obj("Lane0", Obj("Lanes", go.transform).transform, -10, 6, 0);
        lane.transform.forward = Vector3.right;
        Box(lane, V(4, 1, 1)).enabled = false;
        var drones = Obj("Drones", go.transform);
        for (int i = 0; i < 2; i++)
        {
            var drone = Obj("Drone" + i, drones.transform, 0, 6, 0);
            drone.AddComponent<Drone>().gunshipSpeed = 3;
            Obj("Hull", drone.transform).AddComponent<SkinnedMeshRenderer>();
            Obj("Rotor", drone.transform).AddComponent<MeshRenderer>();
            Obj("Glow", drone.transform).AddComponent<ParticleSystem>();
            Obj("Beam", drone.transform).AddComponent<AttackLine>();
            // Both drones start inactive at y 6 under Drones.
            drone.SetActive(false);
        }
        var manager = go.AddComponent<DroneManager>();
        manager.spawnInterval = 4;
        manager.stayTime = 3;
    }

    static void Bombs()
    {
        var go = Obj("BoombSpawner", null, 0, 0, 70);
        // The area's world position is (0, 10, 70), and its 6 by 1 by 6 box is disabled.
        var area = Obj("Area0", Obj("Areas", go.transform).transform, 0, 10, 0);
        Box(area, V(6, 1, 6)).enabled = false;
        var bombs = Obj("Bombs", go.transform);
        for (int i = 0; i < 3; i++)
        {
            // Three bombs wait inactive at y 30, tagged Boom, with kinematic bodies.
            var bomb = Obj("Bomb" + i, bombs.transform, 0, 30, 0);
            bomb.tag = "Boom";
            var capsule = bomb.AddComponent<CapsuleCollider>();
            capsule.radius = 0.3f;
            capsule.height = 0.6f;
            Body(bomb, true);
            bomb.AddComponent<MeshRenderer>();
            bomb.AddComponent<AudioSource>();
            Obj("Blast", bomb.transform).AddComponent<ParticleSystem>();
            bomb.AddComponent<Boomb>().ads = Clip("boom");
            bomb.SetActive(false);
        }
        var warning = Obj("Warning", go.transform);
        warning.AddComponent<LineRenderer>();
        warning.AddComponent<AudioSource>();
        Obj("Siren", warning.transform).AddComponent<ParticleSystem>();
        var spawner = go.AddComponent<BoombSpawner>();
        spawner.spawnInterval = 3;
        // The spawner's mask of 1 selects layer 0 only.
        spawner.mask = 1;
        spawner.airWARN = Clip("warn");
    }
}
