using UnityEngine;

/// <summary>
/// One instance per scene: the scene object sets Instance in Awake; it stays null until then,
/// and reads as null again once that object is destroyed with its scene.
/// </summary>
public class SingletonObject<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    public static T Instance { get { return instance; } }

    protected virtual void Awake()
    {
        instance = (T)(object)this;
    }
}

/// <summary>
/// Survives scene loads; a second copy, brought by the next load of its scene, destroys itself.
/// </summary>
public class SingletonDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    public static T Instance { get { return instance; } }

    protected virtual void Awake()
    {
        if (instance != null && instance != (object)this)
        {
            Destroy(gameObject);
            return;
        }
        instance = (T)(object)this;
        DontDestroyOnLoad(gameObject);
    }
}

/// <summary>
/// Created on first use when no scene holds one, and kept across scene loads.
/// </summary>
public class SingletonPersistent<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != (object)this)
        {
            Destroy(gameObject);
            return;
        }
        instance = (T)(object)this;
        DontDestroyOnLoad(gameObject);
    }
}

/// <summary>
/// An inventory item that keeps data of its own under "item.data".
/// </summary>
public interface ISerializableObjectJson
{
    string GetDataInJson();
    void LoadDataFromJson(string json);
}
