// Part of the stand-in Android host: the app's one UI (main) thread, a queue with a SynchronizationContext, and idle waiting.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    public static partial class Host
    {
        static UiLoop ui;
        static readonly object uiLock = new object();
        static int httpInFlight;
        static ActivityListener httpListener;

        internal static UiLoop Ui
        {
            get
            {
                lock (uiLock)
                {
                    if (ui == null || !ui.Alive)
                        ui = new UiLoop();
                    return ui;
                }
            }
        }

        public static bool IsUiThread => ui != null && Thread.CurrentThread == ui.Thread;

        /// <summary>Queues the action on the UI thread (its next turn).</summary>
        public static void Post(Action action) => Ui.Enqueue(action);

        /// <summary>Queues the action on the UI thread after the delay.</summary>
        public static void PostDelayed(Action action, long delayMillis)
        {
            var loop = Ui;
            Interlocked.Increment(ref loop.Delayed);
            new Timer(_ => { loop.Enqueue(action); Interlocked.Decrement(ref loop.Delayed); }, null, Math.Max(0, delayMillis), Timeout.Infinite);
        }

        /// <summary>Runs the action on the UI thread and waits for it (inline when already there).</summary>
        public static void RunOnUi(Action action)
        {
            var loop = Ui;
            if (Thread.CurrentThread == loop.Thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                loop.Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
        }

        public static T RunOnUi<T>(Func<T> func)
        {
            T result = default(T);
            RunOnUi(() => { result = func(); });
            return result;
        }

        /// <summary>Waits until the UI queue has stayed empty, with no HTTP request of the app in flight and no queued
        /// or running thread-pool work, for a quiet period (300 ms), or the timeout passes.</summary>
        public static void WaitIdle(int timeoutMillis = 5000)
        {
            StartHttpTracking();
            var loop = Ui;
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < timeoutMillis)
            {
                ThreadPool.GetAvailableThreads(out int free, out _);
                ThreadPool.GetMaxThreads(out int max, out _);
                bool idle = loop.IsIdle && Volatile.Read(ref httpInFlight) == 0 && ThreadPool.PendingWorkItemCount == 0 && free == max;
                if (!idle)
                    quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= 300)
                    return;
                Thread.Sleep(15);
            }
        }

        static void StartHttpTracking()
        {
            lock (uiLock)
            {
                if (httpListener != null)
                    return;
                httpListener = new ActivityListener
                {
                    ShouldListenTo = s => s.Name == "System.Net.Http",
                    Sample = (ref ActivityCreationOptions<ActivityContext> o) => ActivitySamplingResult.AllData,
                    ActivityStarted = a => Interlocked.Increment(ref httpInFlight),
                    ActivityStopped = a => Interlocked.Decrement(ref httpInFlight),
                };
                ActivitySource.AddActivityListener(httpListener);
            }
        }

        /// <summary>Stops the UI thread (after the app's activities have been destroyed).</summary>
        internal static void StopUi()
        {
            lock (uiLock)
            {
                ui?.Stop();
                ui = null;
            }
        }

        /// <summary>An exception that reached the UI loop: on Android the app would stop; here it is printed.</summary>
        internal static void ReportCrash(Exception e)
        {
            Print("exception on the UI thread: " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }
    }

    internal sealed class UiLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public readonly Thread Thread;
        volatile bool running;
        public int Delayed;
        public bool Alive = true;

        public UiLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
            Host.StartHttpTrackingPublic();
        }

        public bool IsIdle => queue.Count == 0 && !running;

        public void Enqueue(Action action)
        {
            if (!queue.IsAddingCompleted)
                queue.Add(action);
        }

        public void Stop()
        {
            Alive = false;
            queue.CompleteAdding();
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                running = true;
                try { action(); }
                catch (Exception e) { Host.ReportCrash(e); }
                finally { running = false; }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Host.RunOnUi(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }

    public static partial class Host
    {
        internal static void StartHttpTrackingPublic() => StartHttpTracking();
    }
}
