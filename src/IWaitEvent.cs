using System.Collections;

// Something a coroutine can wait for with EventWaiter.Wait (a popped menu until it is closed, a guide step...).
public interface IWaitEvent
{
    bool IsEventFinished(object evt);
}

public static class WaitEventExtension
{
    // target.Wait() is EventWaiter.Wait(target).
    public static IEnumerator Wait(this IWaitEvent target)
    {
        return EventWaiter.Wait(target);
    }
}
