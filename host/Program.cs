// The start: registers the build list, loads the lobby and runs frames at 1/60 s, reading one
// command a line from stdin (see README.md). It prints what the analytics and ad stand-ins record.
// PlayerPrefs are kept in PlayerPrefs.json beside the program between runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 1 / 60f;
    static int analyticsShown, adsShown;
    static readonly string prefsFile = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

    public static void Main()
    {
        // Each value is kept as text after a letter for its type: i, f or s.
        if (File.Exists(prefsFile))
            foreach (var (key, value) in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(prefsFile)))
                PlayerPrefs.values[key] = value[0] switch
                {
                    'i' => int.Parse(value[1..]),
                    'f' => float.Parse(value[1..], CultureInfo.InvariantCulture),
                    _ => value[1..],
                };
        Start();
        Report(Console.Out);
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "") continue;
            try
            {
                Command(line, Console.Out);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Out.WriteLine("? " + e.Message);
            }
            Report(Console.Out);
        }
        File.WriteAllText(prefsFile, JsonSerializer.Serialize(PlayerPrefs.values.ToDictionary(p => p.Key, p => p.Value switch
        {
            int i => "i" + i,
            float f => "f" + f.ToString(CultureInfo.InvariantCulture),
            _ => "s" + p.Value,
        })));
    }

    /// <summary>Registers the scenes, loads the lobby, places the analytics lifecycle object and runs the first frame.</summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadNow(0);
        new GameObject("UmengAndroidLifeCycleCallBack").AddComponent<UmengAndroidLifeCycleCallBack>();
        Run(FrameTime);
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f && !Engine.quitRequested; t += FrameTime) Engine.Frame(FrameTime);
    }

    public static GameObject Find(string name) =>
        Engine.All<Transform>().Select(t => t.gameObject).Distinct()
            .Where(g => g.name == name).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault()
        ?? throw new ArgumentException("no object named " + name);

    public static void Command(string line, TextWriter output)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        bool shown = true;
        switch (words[0])
        {
            case "tap": shown = Tap(Find(words[1]), 0); break;
            case "hold": shown = Tap(Find(words[1]), Number(2)); break;
            case "press": shown = Press(Find(words[1])); break;
            case "release": Release(Find(words[1])); break;
            case "key":
                Input.keysDown.Add(Enum.Parse<KeyCode>(words[1], true));
                Run(FrameTime);
                break;
            case "stick": Stick(Number(1), Number(2), Number(3)); break;
            case "drag": Drag(new Vector2(Screen.width * 0.75f, Screen.height * 0.5f), Number(1), Number(2), Number(3)); break;
            case "slide":
                var slider = Find(words[1]).GetComponent<Slider>() ?? throw new ArgumentException(words[1] + " is no slider");
                if (shown = Shown(slider.gameObject))
                {
                    float value = Number(2);
                    Engine.pointerEvents.Enqueue(() => slider.value = value);
                    Run(2 * FrameTime);
                }
                break;
            case "wait": Run(Number(1)); break;
            case "background":
                foreach (var b in Engine.All<MonoBehaviour>().ToList()) Engine.Send(b, "OnApplicationPause", true);
                Run(FrameTime);
                foreach (var b in Engine.All<MonoBehaviour>().ToList()) Engine.Send(b, "OnApplicationPause", false);
                Run(FrameTime);
                break;
            case "show": Show(output); break;
            case "quit": Application.Quit(); break;
            default: throw new ArgumentException("unknown command " + words[0]);
        }
        if (!shown) output.WriteLine(words[1] + " is not shown");
    }

    /// <summary>As in Unity, an inactive object, or a UI object whose Image is off, takes no touch.</summary>
    static bool Shown(GameObject target) => target.activeInHierarchy && target.GetComponent<Image>()?.enabled != false;

    /// <summary>Press, hold, release; false, and nothing done, when the target is not shown.</summary>
    public static bool Tap(GameObject target, float hold)
    {
        if (!Press(target)) return false;
        Run(hold - FrameTime);
        Release(target);
        return true;
    }

    /// <summary>
    /// The pointer goes down on the target: a pointer-down handler (the skill button) gets it in the
    /// EventSystem's turn of the next frame; a 3D object gets a touch at its screen point.
    /// </summary>
    public static bool Press(GameObject target)
    {
        if (!Shown(target)) return false;
        var down = target.GetComponent<IPointerDownHandler>();
        if (down != null) Engine.pointerEvents.Enqueue(() => down.OnPointerDown(new PointerEventData(null)));
        else if (target.GetComponent<Button>() == null) Touch(target, TouchPhase.Began);
        Run(FrameTime);
        return true;
    }

    /// <summary>The pointer comes up: a Button is clicked, a pointer-up handler is told, a 3D touch ends.</summary>
    public static void Release(GameObject target)
    {
        var button = target.GetComponent<Button>();
        var up = target.GetComponent<IPointerUpHandler>();
        if (button != null) Engine.pointerEvents.Enqueue(() => button.OnPointerClick(new PointerEventData(null)));
        else if (up != null) Engine.pointerEvents.Enqueue(() => up.OnPointerUp(new PointerEventData(null)));
        else Touch(target, TouchPhase.Ended);
        Run(button != null || up != null ? 2 * FrameTime : FrameTime);
    }

    static void Touch(GameObject target, TouchPhase phase) =>
        Input.touches = new[] { new Touch { fingerId = 0, position = Camera.main.WorldToScreenPoint(target.transform.position), phase = phase } };

    /// <summary>A joystick drag on the left half of the screen.</summary>
    public static void Stick(float dx, float dy, float seconds) =>
        Drag(new Vector2(Screen.width * 0.25f, Screen.height * 0.5f), dx, dy, seconds);

    /// <summary>A touch from start that moves 100 px in the direction given, then stays, for the seconds given.</summary>
    public static void Drag(Vector2 start, float dx, float dy, float seconds)
    {
        var end = start + new Vector2(dx, dy) * 100;
        Input.touches = new[] { new Touch { fingerId = 0, position = start, phase = TouchPhase.Began } };
        Run(FrameTime);
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
        {
            Input.touches = new[] { new Touch { fingerId = 0, position = end, deltaPosition = t == 0 ? end - start : new Vector2(0, 0), phase = t == 0 ? TouchPhase.Moved : TouchPhase.Stationary } };
            Run(FrameTime);
        }
        Input.touches = new[] { new Touch { fingerId = 0, position = end, phase = TouchPhase.Ended } };
        Run(FrameTime);
    }

    public static void Show(TextWriter output)
    {
        output.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex + " " + SceneManager.GetActiveScene().name + ", time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
            output.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
        foreach (var label in GUI.labels) output.WriteLine("  GUI: " + label);
        var data = GameMoneyCtr.getData();
        output.WriteLine($"  money {data.money}, progress {data.gameProcess}, boxes {data.lv0_BoxCount}/{data.lv1_BoxCount}/{data.lv2_BoxCount}, skip cards {data.crossLevelCard}");
        output.WriteLine($"  camera at {Camera.main.transform.position}, field of view {Camera.main.fieldOfView.ToString(CultureInfo.InvariantCulture)}");
        var player = UnityEngine.Object.FindObjectOfType<CharacterCtr>();
        if (player != null) output.WriteLine($"  player {player.characterIndex} at {player.transform.position}{(player.die ? " dead" : "")}");
        var skill = UnityEngine.Object.FindObjectOfType<Skill>()?.GetComponent<Image>();
        if (skill != null) output.WriteLine($"  skill button {(skill.enabled ? "shown" : "hidden")}, fill {skill.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)}");
        foreach (var animation in UnityEngine.Object.FindObjectsOfType<Animation>().Where(a => a.isPlaying && a.states.Count > 0))
            output.WriteLine($"  {animation.name} animation at speed {string.Join("/", animation.states.Select(s => s.speed.ToString("0.###", CultureInfo.InvariantCulture)))}");
    }

    static void Report(TextWriter output)
    {
        foreach (var e in Umeng.Analytics.events.Skip(analyticsShown)) output.WriteLine("analytics: " + e);
        analyticsShown = Umeng.Analytics.events.Count;
        foreach (var index in Example.shown.Skip(adsShown)) output.WriteLine("ad: shown for index " + index);
        adsShown = Example.shown.Count;
    }
}
