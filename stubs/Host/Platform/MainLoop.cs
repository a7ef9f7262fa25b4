// Stands in for the phone's UI thread (Android's main looper): one thread runs what is queued for
// it, in order; awaits on it come back to it through its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Host.Platform
{
    /// <summary>
    /// The main-thread loop. The thread that calls <see cref="Attach"/> (or pumps) is the main thread;
    /// it runs the queue only while it pumps, so between two commands of the screen nothing runs on it.
    /// </summary>
    public class MainLoop
    {
        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private readonly AutoResetEvent queued = new AutoResetEvent(false);
        private readonly List<Timer> timers = new List<Timer>();
        private int mainThreadId;
        private int pendingFirstTimers;

        public MainLoop()
        {
            this.SynchronizationContext = new MainLoopSynchronizationContext(this);
        }

        public SynchronizationContext SynchronizationContext { get; }

        /// <summary>
        /// Exceptions that escaped an action on the main thread (on a phone these end the app); the
        /// screen shows them.
        /// </summary>
        public ConcurrentQueue<Exception> UnhandledExceptions { get; } = new ConcurrentQueue<Exception>();

        /// <summary>
        /// A timer whose first tick comes within this time is waited for by <see cref="RunUntilIdle"/>.
        /// </summary>
        public static readonly TimeSpan ShortTimer = TimeSpan.FromSeconds(3);

        /// <summary>
        /// After this long without work on the main thread the loop counts as idle even while worker
        /// threads of the pool stay busy (a test runner keeps some busy).
        /// </summary>
        public TimeSpan PoolBusyGrace { get; set; } = TimeSpan.FromSeconds(3);

        public bool IsMainThread => Thread.CurrentThread.ManagedThreadId == this.mainThreadId;

        /// <summary>
        /// Called after every batch of queued work, while the loop pumps: the platform uses it to send
        /// page appearing and disappearing.
        /// </summary>
        public Action AfterBatch { get; set; }

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public void Attach()
        {
            this.mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(this.SynchronizationContext);
        }

        public void Post(Action action)
        {
            this.queue.Enqueue(action);
            this.queued.Set();
        }

        /// <summary>
        /// Device.StartTimer: the callback runs on the main thread after each interval while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // A first tick that is near counts as work still to come; a far one (or a later tick of a
            // repeating timer) does not keep the loop from being idle.
            bool first = interval <= ShortTimer;
            if (first)
            {
                Interlocked.Increment(ref this.pendingFirstTimers);
            }

            timer = new Timer(_ => this.Post(() =>
            {
                if (first)
                {
                    first = false;
                    Interlocked.Decrement(ref this.pendingFirstTimers);
                }

                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    again = false;
                    timer.Dispose();
                    throw;
                }

                if (again)
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                    lock (this.timers)
                    {
                        this.timers.Remove(timer);
                    }
                }
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (this.timers)
            {
                this.timers.Add(timer);
            }

            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs queued work until nothing has run for <paramref name="quiet"/>, no worker thread of the
        /// pool is busy and no timer waits for its first tick; at the latest after <paramref name="max"/>.
        /// </summary>
        public void RunUntilIdle(TimeSpan? quiet = null, TimeSpan? max = null)
        {
            this.RunUntil(null, quiet ?? TimeSpan.FromMilliseconds(300), max ?? TimeSpan.FromSeconds(60));
        }

        /// <summary>
        /// Runs queued work until <paramref name="condition"/> holds (checked on the main thread between
        /// actions) or the loop is idle (when condition is null); returns whether it ended before
        /// <paramref name="max"/>.
        /// </summary>
        public bool RunUntil(Func<bool> condition, TimeSpan quiet, TimeSpan max)
        {
            this.Attach();
            Stopwatch total = Stopwatch.StartNew();
            Stopwatch sinceWork = Stopwatch.StartNew();
            this.Run(this.AfterBatch);
            while (total.Elapsed < max)
            {
                bool ran = false;
                while (this.queue.TryDequeue(out Action action))
                {
                    this.Run(action);
                    ran = true;
                }

                if (ran)
                {
                    this.Run(this.AfterBatch);
                    sinceWork.Restart();
                    continue;
                }

                if (condition != null)
                {
                    if (condition())
                    {
                        return true;
                    }
                }
                else if (sinceWork.Elapsed >= quiet
                    && (sinceWork.Elapsed >= this.PoolBusyGrace || !IsPoolBusy())
                    && Volatile.Read(ref this.pendingFirstTimers) == 0)
                {
                    return true;
                }

                this.queued.WaitOne(TimeSpan.FromMilliseconds(20));
            }

            return false;
        }

        private void Run(Action action)
        {
            if (action == null)
            {
                return;
            }

            try
            {
                action();
            }
            catch (Exception e)
            {
                this.UnhandledExceptions.Enqueue(e);
            }
        }

        private static bool IsPoolBusy()
        {
            ThreadPool.GetAvailableThreads(out int availableWorkers, out _);
            ThreadPool.GetMaxThreads(out int maxWorkers, out _);
            int busy = maxWorkers - availableWorkers - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
            return ThreadPool.PendingWorkItemCount > 0 || busy > 0;
        }

        private class MainLoopSynchronizationContext : SynchronizationContext
        {
            private readonly MainLoop loop;

            public MainLoopSynchronizationContext(MainLoop loop)
            {
                this.loop = loop;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                this.loop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (this.loop.IsMainThread)
                {
                    d(state);
                    return;
                }

                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    this.loop.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                    if (error != null)
                    {
                        throw error;
                    }
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
