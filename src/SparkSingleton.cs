using UnityEngine;

// Base of the managers: Instance finds the object in the scene, or creates one named after T that is kept across
// scene loads (not a level's own settings). instance stays null while there is none (a subclass's Awake reads it to
// know whether it is the first).
// Subclasses declare their own Awake, so nothing here depends on Awake.
public class SparkSingleton<T> : SparkBehaviour where T : SparkSingleton<T>
{
    private static T _instance;
    private static bool _creating;
    // a level's own settings are in its scene or nowhere: the teach levels hold a PlayerConfig, the others none
    private static readonly bool _sceneOnly = typeof(T) == typeof(PlayerConfig);

    public static T instance
    {
        get
        {
            return _instance;
        }
    }

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null && !_creating && !_sceneOnly)
                {
                    // The new component's Awake runs inside AddComponent: there instance is still null
                    // and Instance finds the component being added.
                    _creating = true;
                    try
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        _instance = go.AddComponent<T>();
                    }
                    finally
                    {
                        _creating = false;
                    }
                }
            }
            return _instance;
        }
    }
}

// SparkSingleton<T>.Instance under the name SelectLevelMenu uses.
public static class Sys
{
    public static T Single<T>() where T : SparkSingleton<T>
    {
        return SparkSingleton<T>.Instance;
    }
}
