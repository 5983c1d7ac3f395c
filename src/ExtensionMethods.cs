using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionMethods
{
    /// <summary>
    /// Odpala metodę z czasowym opóźnieniem
    /// </summary>
    /// <param name="monobehaviour">Klasa, z której ma byc odpalona metoda</param>
    /// <param name="callback">Nazwa metody, która ma byc odpalona</param>
    /// <param name="delay">Opóźnienie wykonania metody w sekundach</param>
    public static void StartMethodDelayed(this MonoBehaviour monobehaviour, System.Action callback, float delay)
    {
        // tworzenie metody z opóźnieniem - bez parametrów

        monobehaviour.StartCoroutine(DelayFireMethod(delay, callback));
    }

    /// <summary>
    /// Same as the overload above, with the arguments in the other order.
    /// </summary>
    public static void StartMethodDelayed(this MonoBehaviour monobehaviour, float delay, System.Action callback)
    {
        //tworzenie metody z opóźnieniem - bez parametrów
        monobehaviour.StartCoroutine(DelayFireMethod(delay, callback));
    }


    public static IEnumerator DelayFireMethod(float delay, System.Action callback)
    {
        // WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale and does not
        // finish while it is 0. The callback is lost if the MonoBehaviour is destroyed or disabled
        // first.
        yield return new WaitForSeconds(delay);
        callback.Invoke();
    }

    /// <summary>
    /// The direct children of the transform, in sibling order.
    /// </summary>
    public static List<Transform> GetAllChildren(this Transform transform)
    {
        List<Transform> children = new List<Transform>(transform.childCount);
        for (int i = 0; i < transform.childCount; i++)
        {
            children.Add(transform.GetChild(i));
        }
        return children;
    }
}
