// Stand-in of the Android platform (Java.Lang, Android.Runtime, Android.OS) for running the app here:
// Java objects as plain .NET objects, and the main looper that the device drives.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Java.Lang
{
    // A Java object; a string or number given where one is wanted is wrapped, as Xamarin does.
    public class Object : IDisposable
    {
        readonly object value;

        public Object()
        {
        }

        Object(object value)
        {
            this.value = value;
        }

        public static implicit operator Object(string value) => value == null ? null : new Object(value);

        public override string ToString() => value != null ? value.ToString() : base.ToString();

        public virtual void Dispose()
        {
        }
    }

    public static class JavaSystem
    {
        // Ends the app's process: the device closes every activity of the app.
        public static void Exit(int status) => Android.App.Device.Exit(status);
    }
}

namespace Android.Runtime
{
    public class JavaList<T> : List<T>
    {
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Lollipop = 21, M = 23, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => Android.App.Device.SdkInt;
        }
    }

    // Android's answer to a Java network call on the main thread.
    public class NetworkOnMainThreadException : Exception
    {
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
    }

    // Runs posted work on the app's main thread, in order of due time on the device's clock.
    public sealed class Looper
    {
        readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
        long seq;
        int requests;

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; internal set; }

        public long Now { get; private set; }

        public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        // A new start of the app drops what the last one left queued.
        internal void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        public void Post(Action action, long delayMillis = 0)
        {
            lock (queue)
            {
                queue.Add((Now + delayMillis, seq++, action));
                Monitor.PulseAll(queue);
            }
        }

        // Network requests of the app in flight: their answers are work to come.
        internal void Request(int change)
        {
            lock (queue)
            {
                requests += change;
                Monitor.PulseAll(queue);
            }
        }

        // Runs what is due now, then waits for work that other threads post, until none has come
        // for quietMillis and no request is in flight. Delayed work waits for Advance.
        public void RunUntilIdle(int quietMillis = 300)
        {
            while (true)
            {
                Action next = null;
                lock (queue)
                {
                    next = TakeDue();
                    if (next == null)
                    {
                        bool woken = Monitor.Wait(queue, quietMillis);
                        next = TakeDue();
                        if (next == null && (woken || requests > 0))
                        {
                            continue;
                        }
                        if (next == null)
                        {
                            return;
                        }
                    }
                }
                Run(next);
            }
        }

        // Moves the device clock on, running each delayed action when its time comes.
        public void Advance(long millis)
        {
            long end = Now + millis;
            while (true)
            {
                RunUntilIdle(50);
                lock (queue)
                {
                    long due = long.MaxValue;
                    foreach (var item in queue)
                    {
                        due = Math.Min(due, item.due);
                    }
                    if (due > end)
                    {
                        Now = end;
                        return;
                    }
                    Now = due;
                }
            }
        }

        Action TakeDue()
        {
            int best = -1;
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i].due <= Now && (best < 0 || queue[i].due < queue[best].due || (queue[i].due == queue[best].due && queue[i].seq < queue[best].seq)))
                {
                    best = i;
                }
            }
            if (best < 0)
            {
                return null;
            }
            var action = queue[best].action;
            queue.RemoveAt(best);
            return action;
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Android.App.Device.Crash(ex);
            }
        }
    }

    // The main thread's context, so that awaited code comes back to the looper.
    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Looper.MainLooper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.Post(action, delayMillis);
            return true;
        }
    }
}
