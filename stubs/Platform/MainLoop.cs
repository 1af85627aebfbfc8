// Stand-in for a phone's Xamarin.Forms platform (renderer and touch screen): the main thread. Work
// posted to it (async continuations, BeginInvokeOnMainThread, timers) waits in a queue until the
// Screen pumps it on the thread that calls the Screen, one item at a time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Stubs.Platform
{
    sealed class MainLoop : SynchronizationContext
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(400);
        static readonly TimeSpan LongQuiet = TimeSpan.FromSeconds(10);
        static readonly TimeSpan Cap = TimeSpan.FromSeconds(20);

        readonly object _gate = new object();
        readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<Timer> _timers = new List<Timer>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        TimeSpan _lastActivity;
        int _operations;
        bool _stopped;

        /// <summary>
        /// Runs app code; what it throws is written to stderr, as a phone's log would show a crash.
        /// </summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (_gate)
            {
                if (_stopped)
                    return;
                _queue.Enqueue((callback, state));
                _lastActivity = _clock.Elapsed;
                Monitor.PulseAll(_gate);
            }
        }

        // Counts async void methods in flight (button handlers, OnAppearing overrides).
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
        public int Operations => Volatile.Read(ref _operations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                var again = callback();
                lock (_gate)
                {
                    if (again && !_stopped)
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else if (_timers.Remove(timer))
                        timer.Dispose();
                }
            }, null));
            lock (_gate)
            {
                if (_stopped)
                    return;
                _timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (_gate)
            {
                _stopped = true;
                _queue.Clear();
                _timers.ForEach(timer => timer.Dispose());
                _timers.Clear();
            }
        }

        /// <summary>
        /// Runs posted work until the app has settled: nothing posted for a while (longer while async
        /// void methods are still running, unless the app waits for the user), at most for Cap.
        /// Runs on the calling thread, which must have this context installed.
        /// </summary>
        public void Pump(Func<bool> waitingForUser)
        {
            var start = _clock.Elapsed;
            lock (_gate)
                _lastActivity = _clock.Elapsed;
            while (_clock.Elapsed - start < Cap)
            {
                (SendOrPostCallback Callback, object State) item;
                lock (_gate)
                {
                    if (_queue.Count == 0)
                    {
                        var quiet = _clock.Elapsed - _lastActivity;
                        if (quiet >= Quiet && (Volatile.Read(ref _operations) <= 0 || quiet >= LongQuiet || waitingForUser()))
                            return;
                        Monitor.Wait(_gate, 20);
                        continue;
                    }
                    item = _queue.Dequeue();
                }
                Guard(() => item.Callback(item.State));
                lock (_gate)
                    _lastActivity = _clock.Elapsed;
            }
        }
    }
}
