// Stand-in for Unity's object model (UnityEngine.CoreModule): Object with Unity null, GameObject,
// Component, Behaviour, MonoBehaviour and Transform. Messages are found by name through reflection
// and run by the player loop in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o) => Engine.Destroy(o);
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            // A child passed in marks the root of its hierarchy to be kept here, while Unity keeps
            // only root objects and warns for a child.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = (T)Engine.Clone(original, position, rotation);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.Live(type).ToArray();
            var array = Array.CreateInstance(type, found.Length);
            Array.Copy(found, array, found.Length);
            return (Object[])array;
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool keepOnLoad;
        internal bool activeSelfValue = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            var before = Engine.Subtree(this).Where(g => g.activeInHierarchy).ToList();
            activeSelfValue = value;
            Engine.ActiveChanged(before, Engine.Subtree(this).Where(g => g.activeInHierarchy).ToList());
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t)
            {
                // RectTransform takes the place of the plain Transform, keeping its hierarchy.
                t.CopyFrom(transform);
                Engine.Forget(transform);
                components[0] = t;
            }
            else
            {
                components.Add(c);
            }
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public bool CompareTag(string t) => tag == t;

        public void SendMessage(string method, object value) => Engine.SendToAll(this, method, value);

        public static GameObject FindGameObjectWithTag(string t) => FindGameObjectsWithTag(t).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string t) =>
            Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == t).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => !destroyed && enabledValue && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string method) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.FindMethod(GetType(), method).Invoke(this, null));
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public void InvokeRepeating(string method, float delay, float rate) => Engine.InvokeRepeating(this, method, delay, rate);
    }

    public class Transform : Component
    {
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3? localEulerHint;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            parentValue = t.parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(t)] = this;
            children.AddRange(t.children);
            foreach (var c in children) c.parentValue = this;
            localPositionValue = t.localPositionValue;
            localRotationValue = t.localRotationValue;
            localScale = t.localScale;
        }

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root => parentValue is null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        /// <summary>
        /// Only a direct child with exactly this name matches here; Unity's Transform.Find also
        /// takes a path such as a/b through nested children.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentValue == p) return;
            Vector3 pos = position; Quaternion rot = rotation;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            // Only position and rotation keep their world values here; Unity's SetParent with
            // worldPositionStays also changes the local scale to keep the world scale, which this
            // leaves as it was.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public Vector3 lossyScale => parentValue is null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set { localRotationValue = value; localEulerHint = null; } }

        public Vector3 localEulerAngles
        {
            get => localEulerHint ?? localRotationValue.eulerAngles;
            set { localRotationValue = Quaternion.Euler(value); localEulerHint = value; }
        }

        public Vector3 position
        {
            get => parentValue is null ? localPositionValue : parentValue.TransformPoint(localPositionValue);
            set => localPositionValue = parentValue is null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue is null ? localRotationValue : parentValue.rotation * localRotationValue;
            set => localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public void LookAt(Vector3 target) => forward = target - position;
        public void LookAt(Transform target) => LookAt(target.position);

        /// <summary>Self first, then children depth first; only active objects.</summary>
        internal IEnumerable<Component> Below(bool includeInactive = false)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            foreach (var c in gameObject.components.ToList()) if (!c.destroyed) yield return c;
            foreach (var child in children.ToList())
                foreach (var c in child.Below(includeInactive)) yield return c;
        }

        public new T GetComponentInChildren<T>() => (T)(object)Below().FirstOrDefault(c => c is T);
        public new T[] GetComponentsInChildren<T>() => Below().OfType<T>().ToArray();
        /// <summary>
        /// Every object up the chain is searched here whether it is active or not, while Unity's
        /// GetComponentInParent without includeInactive skips inactive objects.
        /// </summary>
        public new T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t.parentValue)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && o.destroyed)) return c;
            }
            return default;
        }
    }

    public sealed class RectTransform : Transform { }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
    /// <summary>
    /// AddComponent here reads no attributes, so RequireComponent adds nothing, while Unity adds
    /// the required component along with the one that asks for it.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class ExecuteInEditMode : Attribute { }
}
