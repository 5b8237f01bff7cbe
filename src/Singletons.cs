using UnityEngine;

/// <summary>
/// Base for the singleton components. Caches the transform lookup.
/// </summary>
public class BetterBehaviour : MonoBehaviour
{
    #region Static Access Methods
    private Transform _transform = null;

    /// <summary> Returns the attached transform. This getter is slightly faster than playing with the default transform. </summary>
    public Transform Transform { get { if (_transform == null) _transform = transform; return _transform; } }

    #endregion
}

/// <summary> Static GlobalSingleton implementation. This particular one is open between different scenes. Careful with this one, may
/// cause problems if script is not reset in the loaded scenes. </summary>
/// <typeparam name="T"> The script that will have singleton implementation. </typeparam>
public class GlobalSingleton<T> : BetterBehaviour where T : BetterBehaviour
{
    #region Variables
    // Keep track of the instance
    private static T _instance = null;

    // Determines if this singleton has been destroyed
    private static bool _destroyed = false;
    #endregion

    #region Static Access Methods
    /// <summary> Instance of the current singleton. Trying to access the instance null will create one automatically. </summary>
    public static T Instance
    {
        get
        {
            CreateInstance();
            return _instance;
        }
    }

    /// <summary> Simple boolean that returns if there is an instance in scene or not. </summary>
    public static bool HasInstance { get { return _instance != null; } }
    #endregion

    #region Builtin Methods
    private static void CreateInstance()
    {
        // Only execute if the object is not destroyed and has no reference
        if (!_destroyed && _instance == null)
        {
            // Reuses an instance already present in a loaded scene. Only if none exists does it
            // create a GameObject named after T.
            _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                // We'll add to gameobject with the same name of the singleton
                GameObject go = new GameObject(typeof(T).Name);
                _instance = go.AddComponent<T>();
            }
            // Unlike Singleton<T>, the instance survives scene loads. This applies to a found
            // instance as well as a created one.
            DontDestroyOnLoad(_instance.gameObject);
        }
    }

    /// <summary> Base awake method, will be called on derived classes if needed. Please do base.Awake(). </summary>
    protected virtual void Awake()
    {
        // Only the first component of T becomes the instance. Later ones stay alive, but Instance
        // keeps returning the first.
        CreateInstance();
    }

    /// <summary> Since singletons are all instantiated on first use, they are all destroyed when application quits. </summary>
    private void OnApplicationQuit()
    {
        _instance = null;
        // Once quitting, CreateInstance stops running, so Instance returns null instead of
        // spawning a new object during shutdown.
        _destroyed = true;
    }
    #endregion
}

/// <summary> Static singleton implementation. Can be used to derive for any class that needs singleton instantiation. This particular one is just in scene. </summary>
/// <typeparam name="T"> The script that will have singleton implementation. </typeparam>
public class Singleton<T> : BetterBehaviour where T : BetterBehaviour
{
    #region Variables
    // Keep track of the instance
    private static T _instance = null;

    // Determines if this singleton has been destroyed
    private static bool _destroyed = false;
    #endregion

    #region Static Access Methods
    /// <summary> Instance of the current singleton. Trying to access the instance null will create one automatically. </summary>
    public static T Instance
    {
        get
        {
            CreateInstance();
            return _instance;
        }
    }

    /// <summary> Simple boolean that returns if there is an instance in scene or not. </summary>
    public static bool HasInstance { get { return _instance != null; } }
    #endregion

    #region Builtin Methods
    private static void CreateInstance()
    {
        // Only execute if the object is not destroyed and has no reference
        if (!_destroyed && _instance == null)
        {
            // Static fields are separate for each closed generic type, so every T has its own
            // instance and flag.
            _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                // We'll add to gameobject with the same name of the singleton
                GameObject go = new GameObject(typeof(T).Name);
                // The instance belongs to its scene. After a scene load destroys it, Unity's ==
                // reports it as null, so the next access finds or creates a new one.
                _instance = go.AddComponent<T>();
            }
        }
    }

    /// <summary> Base awake method, will be called on derived classes if needed. Please do base.Awake(). </summary>
    protected virtual void Awake()
    {
        CreateInstance();
    }

    /// <summary> Since singletons are all instantiated on first use, they are all destroyed when application quits. </summary>
    private void OnApplicationQuit()
    {
        // Later access to Instance returns null rather than creating an object during quit.
        _instance = null;
        _destroyed = true;
    }
    #endregion
}
