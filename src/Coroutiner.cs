using System.Collections;
using UnityEngine;

/// <summary>
/// Starts coroutines for code that is not a MonoBehaviour, such as Skiller and Delay. They run on one
/// CoroutinerInstance, made on demand; it belongs to the scene, so a scene load ends them.
/// </summary>
public class Coroutiner
{
    private static CoroutinerInstance m_instance;

    public static Coroutine StartCoroutine(IEnumerator iterationResult)
    {
        if (m_instance == null)
        {
            m_instance = new GameObject("Coroutiner Instance Object").AddComponent<CoroutinerInstance>();
        }

        return m_instance.ProcessWork(iterationResult);
    }
}
