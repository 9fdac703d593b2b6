using UnityEngine;

/// <summary>
/// Non-generic base of every scene singleton, so that all of them can be found and reset together
/// when the game restarts.
/// </summary>
public class Singleton : MonoBehaviour
{
    /// <summary>
    /// Drops the state the singleton keeps across scenes. Subclasses override it.
    /// </summary>
    public virtual void Reset()
    {
    }
}

/// <summary>
/// A component of which one object exists. Instance finds it in the loaded objects on first use and
/// keeps it until it is destroyed; it does not rely on the subclass's Awake. When none exists it
/// creates one on a new object named after the type, kept across scene loads (so IAPPurchaser and
/// ShopPurchaseManager, which RestartGame spares, are made once by their first caller).
/// </summary>
public class Singleton<T> : Singleton where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
                if (s_Instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    s_Instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                }
            }
            return s_Instance;
        }
    }
}
