// Stand-in for Unity's rendering, animation and audio modules (UnityEngine.CoreModule,
// AnimationModule, ParticleSystemModule, AudioModule, UnityEngine.Rendering, the Universal render
// pipeline asset and UnityEngine.Playables). Nothing is drawn or heard: each part keeps the state
// the game sets, where the host and tests can read it. A playing particle system also sends
// OnParticleCollision for what its particles reach.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class AnimationClip : Object { }

    public class Material : Object
    {
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public readonly Dictionary<string, Vector3> vectors = new Dictionary<string, Vector3>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
        }
        public void SetFloat(string key, float value) => floats[key] = value;
        public void SetColor(string key, Color value) => colors[key] = value;
        public void SetVector(string key, Vector3 value) => vectors[key] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material() };
        bool ownMaterials;

        public Material sharedMaterial { get => sharedMaterials[0]; set { sharedMaterials = new[] { value }; ownMaterials = false; } }

        /// <summary>The renderer's own copies, made on first use as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials) { sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray(); ownMaterials = true; }
                return sharedMaterials;
            }
        }

        public Material material { get => materials[0]; set { sharedMaterials = new[] { value }; ownMaterials = true; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public bool emitting; }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor;

        public static Camera main =>
            PlayerLoop.Engine.All<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        float Focal => Screen.height * 0.5f / MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>A pinhole camera at the transform, looking along its forward.</summary>
        public Ray ScreenPointToRay(Vector3 point)
        {
            // Unity starts the ray on the near clip plane. Here it starts at the transform's
            // position, and the whole Screen serves as the view rather than the camera's pixel
            // rect.
            var local = new Vector3(point.x - Screen.width * 0.5f, point.y - Screen.height * 0.5f, Focal);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(Screen.width * 0.5f + local.x * Focal / local.z, Screen.height * 0.5f + local.y * Focal / local.z, local.z);
        }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    /// <summary>
    /// Keeps bools and the triggers fired. The host hooks a trigger or bool to a method that runs
    /// after a delay in unscaled time, standing in for the controller's states and animation events;
    /// ResetTrigger drops a hook still waiting.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>
        /// updateMode is only stored: hooks wait in unscaled time in every mode, where Unity's
        /// Normal mode follows scaled time.
        /// </summary>
        public AnimatorUpdateMode updateMode;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> fired = new List<string>();
        public readonly Dictionary<string, (float delay, Action action)> events = new Dictionary<string, (float, Action)>();
        readonly List<(string name, float at, Action action)> due = new List<(string, float, Action)>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            Hook(name);
        }

        public bool GetBool(string name) => bools.TryGetValue(name, out var b) && b;
        /// <summary>
        /// Triggers stay in fired with nothing consuming them, as Unity's transitions would;
        /// ResetTrigger only drops a hook still waiting.
        /// </summary>
        public void ResetTrigger(string name) => due.RemoveAll(d => d.name == name);

        public void SetTrigger(string name)
        {
            fired.Add(name);
            Hook(name);
        }

        void Hook(string name)
        {
            if (events.TryGetValue(name, out var e)) due.Add((name, Time.unscaledTime + e.delay, e.action));
        }

        void Update()
        {
            foreach (var d in due.Where(d => Time.unscaledTime >= d.at).ToList())
            {
                due.Remove(d);
                d.action();
            }
        }
    }

    public enum WrapMode { Default, Once, Loop, PingPong }

    public class AnimationState { public string name; public float speed = 1; }

    public class Animation : Behaviour, IEnumerable
    {
        public WrapMode wrapMode;
        public bool isPlaying;
        public readonly List<AnimationState> states = new List<AnimationState>();
        /// <summary>
        /// The clip is discarded; only a state with the name is added.
        /// </summary>
        public void AddClip(AnimationClip clip, string name) => states.Add(new AnimationState { name = name });
        /// <summary>
        /// Play succeeds even with no clip, and isPlaying stays true until Stop. Unity's Play
        /// returns false without a default clip, and its isPlaying clears when a clip ends.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public float startSize = 1;
        internal MinMaxCurve startSpeedValue = 5, startLifetimeValue = 5;
        /// <summary>
        /// Shape position and scale, startSize and the bursts are only stored; Step uses none of
        /// them, and every particle leaves from the transform.
        /// </summary>
        internal Vector3 shapePosition, shapeScale = Vector3.one;
        public readonly Dictionary<int, Burst> bursts = new Dictionary<int, Burst>();
        float playedFor;
        readonly HashSet<Collider> reached = new HashSet<Collider>();

        public void Play()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>().Where(p => !p.isPlaying))
            {
                p.isPlaying = true;
                p.playedFor = 0;
                p.reached.Clear();
            }
        }

        public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false; }

        /// <summary>
        /// Each fixed step of a playing system: its particles fly along its forward at the start
        /// speed for their lifetime; the first solid collider they reach gets OnParticleCollision
        /// sent to the system's object, once a play.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var p in PlayerLoop.Engine.All<ParticleSystem>().Where(p => p.isPlaying).ToList())
            {
                p.playedFor += dt;
                float reach = p.startSpeedValue.constantMax * Math.Min(p.playedFor, p.startLifetimeValue.constantMax);
                var hit = Physics.RaycastAll(p.transform.position, p.transform.forward, reach)
                    .Where(h => !h.collider.isTrigger).OrderBy(h => h.distance).FirstOrDefault();
                if (hit.collider != null && p.reached.Add(hit.collider))
                    p.gameObject.SendMessage("OnParticleCollision", hit.collider.gameObject);
            }
        }

        public MainModule main => new MainModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float v) => new MinMaxCurve(v, v);
        }

        public struct Burst
        {
            public float time, repeatInterval;
            public MinMaxCurve count;
            public int cycleCount;
            public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval)
            {
                this.time = time; this.count = count; this.cycleCount = cycleCount; this.repeatInterval = repeatInterval;
            }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startSpeed { get => system.startSpeedValue; set => system.startSpeedValue = value; }
            public MinMaxCurve startLifetime { get => system.startLifetimeValue; set => system.startLifetimeValue = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public Vector3 position { get => system.shapePosition; set => system.shapePosition = value; }
            public Vector3 scale { get => system.shapeScale; set => system.shapeScale = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public void SetBurst(int index, Burst burst) => system.bursts[index] = burst;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public bool isPlaying;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public static readonly List<AudioClip> playedAtPoint = new List<AudioClip>();

        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop, unlike Unity, where
        /// it clears when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip shot) => oneShots.Add(shot);
        /// <summary>
        /// The position is ignored and the clip is only recorded, where Unity plays it from a
        /// temporary object at that point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip shot, Vector3 position) => playedAtPoint.Add(shot);
    }

    public static class AudioListener { public static bool pause; }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings { public static RenderPipelineAsset renderPipelineAsset; }

    public class Volume : Behaviour { public float weight = 1; }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset { }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public bool playing;
        public void Play() => playing = true;
    }
}
