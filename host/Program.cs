// The start: registers the build list, loads the lobby and runs frames at 1/60 s, reading one
// command a line from stdin (see README.md). It prints what the analytics and ad stand-ins record.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 1 / 60f;
    static int analyticsShown, adsShown;

    public static void Main()
    {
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
    }

    /// <summary>Registers the scenes, loads the lobby and runs its first frame.</summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadNow(0);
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
        switch (words[0])
        {
            case "tap": Tap(Find(words[1]), 0); break;
            case "hold": Tap(Find(words[1]), Number(2)); break;
            case "key":
                Input.keysDown.Add(Enum.Parse<KeyCode>(words[1], true));
                Run(FrameTime);
                break;
            case "stick": Stick(Number(1), Number(2), Number(3)); break;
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
    }

    /// <summary>
    /// A Button is clicked; a pointer-down handler gets down, then up after the hold (both in the
    /// EventSystem's turn of a frame); a 3D object gets a touch at its screen point.
    /// </summary>
    public static void Tap(GameObject target, float hold)
    {
        var data = new PointerEventData(null);
        var button = target.GetComponent<Button>();
        var down = target.GetComponent<IPointerDownHandler>();
        if (button != null)
        {
            Engine.pointerEvents.Enqueue(() => button.OnPointerClick(data));
            Run(Math.Max(hold, FrameTime) + FrameTime);
        }
        else if (down != null)
        {
            Engine.pointerEvents.Enqueue(() => down.OnPointerDown(data));
            Run(Math.Max(hold, FrameTime));
            Engine.pointerEvents.Enqueue(() => target.GetComponent<IPointerUpHandler>()?.OnPointerUp(data));
            Run(2 * FrameTime);
        }
        else
        {
            Vector2 point = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.touches = new[] { new Touch { fingerId = 0, position = point, phase = TouchPhase.Began } };
            Run(Math.Max(hold, FrameTime));
            Input.touches = new[] { new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended } };
            Run(FrameTime);
        }
    }

    /// <summary>A joystick drag on the left half of the screen, 100 px in the direction given.</summary>
    public static void Stick(float dx, float dy, float seconds)
    {
        var start = new Vector2(Screen.width * 0.25f, Screen.height * 0.5f);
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
        output.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex + " " + SceneManager.GetActiveScene().name);
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
            output.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
        foreach (var label in GUI.labels) output.WriteLine("  GUI: " + label);
        var data = GameMoneyCtr.getData();
        output.WriteLine($"  money {data.money}, progress {data.gameProcess}, boxes {data.lv0_BoxCount}/{data.lv1_BoxCount}/{data.lv2_BoxCount}, skip cards {data.crossLevelCard}");
        var player = UnityEngine.Object.FindObjectOfType<CharacterCtr>();
        if (player != null) output.WriteLine($"  player {player.characterIndex} at {player.transform.position}{(player.die ? " dead" : "")}");
    }

    static void Report(TextWriter output)
    {
        foreach (var e in Umeng.Analytics.events.Skip(analyticsShown)) output.WriteLine("analytics: " + e);
        analyticsShown = Umeng.Analytics.events.Count;
        foreach (var index in Example.shown.Skip(adsShown)) output.WriteLine("ad: shown for index " + index);
        adsShown = Example.shown.Count;
    }
}
