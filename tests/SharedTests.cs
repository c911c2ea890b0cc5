/*
 * Checks three shared helpers. MultiKeyDictionary's indexer adds an inner map for an unseen key,
 * while ContainsKey only looks. Singleton hands out one lazily made instance until it is released.
 * SingletonPrefabMonoBehaviour takes over an instantiated copy of a scene object and keeps it
 * through a scene load until ReleaseInstance destroys it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SharedTests
{
    class Counter { }

    public class Hud : SingletonPrefabMonoBehaviour<Hud> { }

    /// <summary>Wakes before the Hud beside it, as Unity's Awake order may have it.</summary>
    public class HudUser : MonoBehaviour
    {
        public Hud seen;
        void Awake() { seen = Hud.Instance; }
    }

    [Fact]
    public void MultiKeyDictionaryGrowsOnReadButNotOnContainsKey()
    {
        var map = new MultiKeyDictionary<string, int, string>();
        Assert.False(map.ContainsKey("a", 1));
        Assert.False(map.ContainsKey("a"));
        map["a"][1] = "x";
        Assert.True(map.ContainsKey("a", 1));
        // Reading map["b"] is what adds "b"; the ContainsKey calls before it leave the map
        // unchanged.
        Assert.Empty(map["b"]);
        Assert.True(map.ContainsKey("b"));
    }

    [Fact]
    public void SingletonIsLazyAndFreshAfterRelease()
    {
        var first = Singleton<Counter>.Instance;
        Assert.Same(first, Singleton<Counter>.Instance);
        Singleton<Counter>.ReleaseInstance();
        Assert.NotSame(first, Singleton<Counter>.Instance);
    }

    [Fact]
    public void PrefabSingletonAdoptsTheSceneInstanceAndKeepsItAcrossLoads()
    {
        World.Lobby();
        var holder = new GameObject("Prefabs");
        // The holder is inactive, so the template under it does not wake; only the instantiated
        // copy runs Awake.
        holder.SetActive(false);
        var template = new GameObject("HUD in scene");
        template.transform.SetParent(holder.transform);
        template.AddComponent<HudUser>();
        template.AddComponent<Hud>();
        var copy = (GameObject)Object.Instantiate(template);
        var hud = copy.GetComponent<Hud>();
        // HudUser is added first and reads Hud.Instance in its own Awake, which must already
        // resolve to the copy's Hud.
        Assert.Same(hud, copy.GetComponent<HudUser>().seen);
        // The adopted object is expected to be renamed to the type name.
        Assert.Equal("Hud", copy.name);
        SceneManager.LoadNow(1);
        World.Wait(0.1f);
        // A destroyed Unity object compares equal to null through its overloaded operator, so
        // these checks use != and == rather than Assert.NotNull or Assert.Null.
        Assert.True(hud != null);
        Assert.Same(hud, Hud.Instance);
        Hud.ReleaseInstance();
        World.Wait(0.1f);
        Assert.True(hud == null);
    }
}
