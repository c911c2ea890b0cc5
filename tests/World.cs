using System.Linq;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes afresh for a test, and reaches into them as the host does.</summary>
static class World
{
    public static void Lobby(int seed = 1)
    {
        Engine.Reset();
        Example.shown.Clear();
        GameMoneyCtr.isInit = false;
        Random.InitState(seed);
        Host.Start();
    }

    /// <summary>Starts at the lobby with the given progress saved, then loads a level.</summary>
    public static void Level(int index, System.Action<GameData> save = null)
    {
        Lobby();
        var data = GameMoneyCtr.getData();
        save?.Invoke(data);
        GameMoneyCtr.setData(data);
        SceneManager.LoadNow(index);
        Host.Run(Host.FrameTime);
    }

    /// <summary>Taps the character's button and its level's button, and waits out the fade and countdown.</summary>
    public static CharacterCtr Play(int character = 0, int level = 0)
    {
        Tap(character.ToString());
        Tap("SetPlayer" + level);
        Wait(4);
        return Player;
    }

    /// <summary>Level 1 running with the character at the level, given one use of it.</summary>
    public static CharacterCtr Run(int character = 0, int level = 0)
    {
        Level(1, d => SelectPlayer.AddPlayer(character, level));
        return Play(character, level);
    }

    public static void Place(Component c, float x, float z)
    {
        c.transform.position = new Vector3(x, 0, z);
        Wait(1 / 60f);
    }

    public static CharacterCtr Player => Object.FindObjectOfType<CharacterCtr>();
    public static GameData Data => GameMoneyCtr.getData();
    public static void Wait(float seconds) => Host.Run(seconds);
    public static bool Tap(string name, float hold = 0) => Host.Tap(Host.Find(name), hold);
    public static void Command(string line) => Host.Command(line, System.IO.TextWriter.Null);
    public static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
    public static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;
    public static bool Active(string name) => Host.Find(name).activeInHierarchy;
    public static void NoErrors() => Assert.Empty(Engine.exceptions.Select(e => e.ToString()));
}
