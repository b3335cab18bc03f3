using System;
using System.Collections;
using UnityEngine;

public static class Helper
{
    // Runs the action after the delay, on the behaviour's coroutines.
    public static void DelayExecution(MonoBehaviour behaviour, float delay, Action action)
    {
        behaviour.StartCoroutine(Delay(delay, action));
    }

    static IEnumerator Delay(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);

        action();
    }
}
