using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for static classes, and for screens that may be hidden before the coroutine
/// ends, on a GameObject of its own. It is made again after a scene load destroys it.
/// </summary>
public class Coroutiner : MonoBehaviour
{
    private static Coroutiner instance;

    public static void Start(IEnumerator routine)
    {
        if (instance == null)
        {
            GameObject coroutinerObject = new GameObject("Coroutiner");
            instance = coroutinerObject.AddComponent<Coroutiner>();
        }

        instance.StartCoroutine(routine);
    }
}
