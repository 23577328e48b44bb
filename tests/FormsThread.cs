using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Helpers of the tests that make forms. They run on one thread of their own: Mono's Windows Forms
/// contexts all post to the thread that made the first one, and xunit may run each test on another
/// thread.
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

    public static void Click(Form form, string button)
    {
        ((Button)form.Controls[button]).PerformClick();
    }

    /// <summary>
    /// Pumps the thread's messages until the condition holds, for five seconds at most.
    /// </summary>
    public static void PumpUntil(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < 5000)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
