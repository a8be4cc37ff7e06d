using UnityEngine;

/// <summary>
/// Base of the scripts that have one live instance; instance finds the live object of type T when
/// none is set yet or the last one was destroyed with its scene.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }
            return _instance;
        }
    }
}
