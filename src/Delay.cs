/*
 * Runs a callback once on a coroutine started through Coroutiner. The callback runs after the
 * given number of seconds, or on the next frame when the delay is zero or less.
 */
using UnityEngine.Events;
using UnityEngine;
using System.Collections;

public class Delay : MonoBehaviour
{
    public static Coroutine Do(UnityAction action, float delay = 0f)
    {
        return Coroutiner.StartCoroutine(DelayCoroutine(action, delay));
    }

    static IEnumerator DelayCoroutine(UnityAction action, float delay)
    {
        // A null action ends at once without waiting.
        if (action == null)
            yield break;

        if (delay <= 0f)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }

        action.Invoke();
        yield break;
    }

}
