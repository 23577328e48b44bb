using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

/// <summary>
/// Runs the tests that make forms on one thread of their own. Mono's Windows Forms contexts all post
/// to the thread that made the first one, and xunit may run each test on another thread.
/// </summary>
static class FormsThread
{
    private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

    static FormsThread()
    {
        new Thread(() =>
        {
            foreach (Action action in work.GetConsumingEnumerable())
                action();
        }) { IsBackground = true }.Start();
    }

    public static void Run(Action test)
    {
        ExceptionDispatchInfo failure = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            work.Add(() =>
            {
                try
                {
                    test();
                }
                catch (Exception e)
                {
                    failure = ExceptionDispatchInfo.Capture(e);
                }
                done.Set();
            });
            done.Wait();
        }
        if (failure != null)
            failure.Throw();
    }
}
