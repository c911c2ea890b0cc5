/// <summary>
/// Lazily builds one T with its parameterless constructor on first access and hands out that object
/// until ReleaseInstance clears it, after which a new one is built.
/// </summary>
public class Singleton<T> where T : new()
{
    static Singleton()
    {

    }

    //唯一实例化对象
    protected static T sInstance;
    protected static bool IsCreate = false;

    /// <summary>
    /// 获取实例化对象
    /// </summary>
    public static T Instance
    {
        get
        {
            //判断是否存在
            if (!IsCreate)
            {
                CreateInstance();
            }

            //返回实例化对象
            return sInstance;
        }
    }

    /// <summary>
    /// 创建实例化对象
    /// </summary>
    public static void CreateInstance()
    {
        if (IsCreate)
        {
            return;
        }

        // Set before construction, so later calls return without creating another.
        IsCreate = true;
        //创建实例化对象
        sInstance = new T();
    }


    /// <summary>
    /// 释放实例化对象
    /// </summary>  
    public static void ReleaseInstance()
    {
        sInstance = default(T);
        IsCreate = false;
    }

}
