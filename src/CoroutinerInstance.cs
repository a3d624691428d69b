/*
 * MonoBehaviour host that starts and stops coroutines given as IEnumerators. ProcessWork runs each
 * one inside RunToCompletion, so the returned Coroutine finishes only when the inner work
 * finishes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutiner Instance Object.
/// </summary>
public class CoroutinerInstance : MonoBehaviour
{
    public Coroutine ProcessWork(IEnumerator iterationResult)
    {
        return StartCoroutine(RunToCompletion(iterationResult));
    }

    /// <summary>
    /// Processes the work.
    /// </summary>
    /// <returns>The work.</returns>
    /// <param name="iterationResult">Iteration result.</param>
    public IEnumerator RunToCompletion( IEnumerator iterationResult)
    {
		yield return StartCoroutine(iterationResult);
    }

    public void StopWork(IEnumerator iterationResult)
    {
        StopCoroutine(iterationResult);
    }

    public void StopWork(Coroutine iterationResult)
    {
        StopCoroutine(iterationResult);
    }

    void OnDestroy()
    {
    }

    void OnDisable()
    {
        OnDestroy();
    }
}
