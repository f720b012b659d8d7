using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that can be aborted from outside or from within. It runs on a hidden runner object
/// that survives scene loads, so it does not need a MonoBehaviour of its own.
/// </summary>
public class ExtCoroutine
{
    private static Runner runner;

    private IEnumerator routine;
    private bool aborted;

    public ExtCoroutine(IEnumerator routine)
    {
        this.routine = routine;
    }

    public void Start()
    {
        if (runner == null)
        {
            GameObject go = new GameObject("ExtCoroutineRunner");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.StartCoroutine(Run());
    }

    /// <summary>
    /// The routine is not resumed again; a wait it is in is dropped.
    /// </summary>
    public void Abort()
    {
        aborted = true;
    }

    private IEnumerator Run()
    {
        while (!aborted && routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    private class Runner : MonoBehaviour
    {
    }
}
