/*
 * Wraps an enumerator coroutine so that yielded SparkCoroutine handles are polled once per frame
 * until they finish, while any other yielded value is passed on to Unity's scheduler unchanged.
 * Cancel(), or a handle whose cancel flag is set, stops the loop, after which Cancelled is raised
 * if cancelled and then Finished. Run returns the wrapper directly, while Create stores it in
 * enumerator so events can be attached before it is started.
 */
using System;
using System.Collections;
using UnityEngine;

public class SparkCoroutine
{
    public virtual bool finished { get; set; }
    public virtual bool cancel { get; set; }
}

public class SparkCoroutineManager
{
    //单例
    private static SparkCoroutineManager own = new SparkCoroutineManager();

    private bool cancel = false;
    public IEnumerator enumerator;

    public event Action Cancelled;
    public event Action Finished;

    public void Cancel()
    {
        cancel = true;
    }

    public static IEnumerator Run(IEnumerator extendedCoRoutine)
    {
        return new SparkCoroutineManager().Execute(extendedCoRoutine);
    }

    public static SparkCoroutineManager Create(IEnumerator extendedCoRoutine)
    {
        var ret = new SparkCoroutineManager();
        ret.enumerator = ret.Execute(extendedCoRoutine);
        return ret;
    }

    IEnumerator Execute(IEnumerator extendedCoRoutine)
    {
        // A null enumerator skips the loop entirely, yet Finished is still raised.
        while (!cancel && extendedCoRoutine != null && extendedCoRoutine.MoveNext())
        {
            object v = extendedCoRoutine.Current;
            SparkCoroutine cr = v as SparkCoroutine;
            if (cr != null)
            {
                if (cr.cancel)
                {
                    cancel = true;
                    break;
                }

                while (!cr.finished)
                {
                    if (cr.cancel)
                    {
                        cancel = true;
                        // This break leaves only the polling loop; the outer condition then sees
                        // cancel and ends the run.
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                yield return v;
            }
        }

        if (cancel && Cancelled != null)
        {
            Cancelled();
        }
        if (Finished != null)
        {
            Finished();
        }
    }
}
