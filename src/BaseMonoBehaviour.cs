using UnityEngine;


/// <summary>
/// Simple singleton based on Unity's MonoBehaviour. Just inherit from this class and call GetInstance() where you would
/// normally call "new" for the specified class.
/// </summary>
/// <typeparam name="T">The type of class being created, which should match the name of the inherited class.</typeparam>
public class BaseMonoBehaviour<T> : MonoBehaviour where T:class
{
    private static T _instance = null;

    /// <summary>
    /// Caches the first active instance found. Returns null if none exists and searches again on
    /// the next call.
    /// </summary>
    public static T GetInstance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType(typeof(T)) as T;
        }

        return _instance;
    }


    /// <summary>
    /// called when destroyed
    /// </summary>
    void OnDestroy()
    {
        // Any destroyed instance clears the cache, so the next call searches the scene again.
        _instance = null;
    }

}
