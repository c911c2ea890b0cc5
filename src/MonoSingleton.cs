using UnityEngine;

/// <summary>
/// MonoBehaviour的单实例基类: Instance is the live scene instance, found again after a scene load
/// destroys the cached one; with none in the scene a new GameObject named after T gets one.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    protected static T sInstance;
    public static bool isCreate = false;

    public static T Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<T>();
                if (sInstance == null)
                {
                    sInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                isCreate = true;
            }
            return sInstance;
        }
    }

    /// <summary>
    /// The waking instance claims the slot.
    /// </summary>
    protected virtual void Awake()
    {
        sInstance = this as T;
        isCreate = true;
    }
}
