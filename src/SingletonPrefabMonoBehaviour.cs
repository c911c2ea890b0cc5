/*
 * Gives a MonoBehaviour type one shared instance; the static fields of a generic class are
 * separate for each T. On access it adopts a single copy already in the scene, or it destroys any
 * duplicates and instantiates the prefab named by originPrefab from Resources. Awake registers the
 * first instance and calls Init, and destruction or quitting clears the static state, so a later
 * access creates a fresh one.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour的单实例基类
/// </summary>

public abstract class SingletonPrefabMonoBehaviour<T> : MonoBehaviour where T : SingletonPrefabMonoBehaviour<T>
{
    public static string originPrefab = "ADShow";//需要指定Resources下预制体的实例化
    public static bool s_debugDestroy = false;//用于调试时候进行销毁的判断

    protected static T sInstance = default(T);
    protected static bool IsCreate = false;

    public static T Instance
    {
        get
        {
            // While this is true, every access returns null and nothing is created.
            if (s_debugDestroy)
            {
                //需要调试时将s_debugDestroy需要设置为true
                return default(T);
            }
            CreateInstance();
            return sInstance;
        }
    }


    /// <summary>
    /// 当类实例化时被调用的生命周期函数
    /// 该函数执行前类实例还未创建
    /// </summary>
    protected virtual void Awake()
    {
        // Only the first instance to wake registers itself; later ones leave the stored reference
        // unchanged.
        if (sInstance == null)
        {
            sInstance = this as T;
            IsCreate = true;
            Init();
        }
    }
    /// <summary>
    /// 用于初始化的 
    /// 这样可以防止子类需要操作Awake函数
    /// </summary>
    protected virtual void Init()
    {

    }

    /// <summary>
    /// 类实例即将被销毁前调用
    /// 用于状态的重置 
    /// 即如果类实例被手动销毁 需要通过此类实例化新的类 需要重写该方法
    /// </summary> 
    protected virtual void OnDestroy()
    {
        sInstance = default(T);
        IsCreate = false;
    }


    //程序退出时 OnDestory会报错 需要额外重写该方法才有效  
    private void OnApplicationQuit()
    {
        sInstance = default(T);
        IsCreate = false;
    }


    public static void CreateInstance()
    {
        if (IsCreate)
        {
            return;
        }
        //创建实例化对象
        IsCreate = true;

        //注意FindObjectsOfType返回所有场景中类型为typeof(T)的对象集合
        //从场景里面寻找一次，如果只找到一个说明直接上
        T[] allInstaces = FindObjectsOfType(typeof(T)) as T[];

        if (allInstaces.Length > 0)
        {
            // A single match is renamed after the type and kept across scene loads.
            if (allInstaces.Length == 1)
            {
                sInstance = allInstaces[0];
                sInstance.gameObject.name = typeof(T).Name;
                DontDestroyOnLoad(sInstance.gameObject);
                return;
            }
            else
            {
                // With several matches none is kept; all are destroyed and a new copy is made from
                // the prefab.
                foreach (var v in allInstaces)
                {
                    Destroy(v.gameObject);
                }
            }
        }
        Debug.Log(originPrefab);
        //实例化预制体 创建单例对象
        sInstance = (Instantiate(Resources.Load(originPrefab)) as GameObject).GetComponent<T>();
    }

    /// <summary>
    /// 不删除该物体并销毁
    /// 需要的时候重新生成
    /// </summary>
    public static void ReleaseInstance()
    {
        if (sInstance != null)
        {
            // The reference is cleared here at once, because Unity runs OnDestroy only later.
            Destroy(sInstance.gameObject);//引用用来保存对象，销毁时把对象也销毁
            sInstance = default(T);
            IsCreate = false;
        }
    }
}
