// Stand-in for the NuGet package ThrottleDebounce, which is not served here.
using System.Diagnostics;

namespace ThrottleDebounce;

/// <summary>A debounced function, made by <see cref="Debouncer.Debounce{TResult}"/>.</summary>
public sealed class RateLimitedFunc<TResult> : IDisposable
{
    private readonly Func<TResult> _func;
    private readonly TimeSpan _wait;
    private readonly bool _leading;
    private readonly bool _trailing;
    private readonly Timer _timer;
    private readonly Lock _gate = new();

    private bool _waiting;      // inside a burst: a call came less than _wait ago
    private bool _pending;      // a call of this burst has not run yet
    private long _dueTimestamp; // when the burst's quiet time ends
    private TResult? _lastResult;
    private bool _disposed;

    internal RateLimitedFunc(Func<TResult> func, TimeSpan wait, bool leading, bool trailing)
    {
        _func = func;
        _wait = wait;
        _leading = leading;
        _trailing = trailing;
        _timer = new Timer(_ => OnWaitElapsed());
    }

    /// <summary>
    /// Asks for a run and restarts the wait. Returns the result of the run this call started (leading edge),
    /// otherwise the result of the latest finished run, or default when there was none yet.
    /// </summary>
    public TResult? Invoke()
    {
        bool runNow;
        lock (_gate)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            runNow = _leading && !_waiting;
            _pending = !runNow;
            _waiting = true;
            _dueTimestamp = Stopwatch.GetTimestamp() + (long)(_wait.TotalSeconds * Stopwatch.Frequency);
            _timer.Change(_wait, Timeout.InfiniteTimeSpan);
            if (!runNow) return _lastResult;
        }
        return Run();
    }

    private void OnWaitElapsed()
    {
        lock (_gate)
        {
            if (_disposed || !_waiting) return;

            // A call may have restarted the wait just as this callback was queued: wait for the rest.
            var left = Stopwatch.GetElapsedTime(Stopwatch.GetTimestamp(), _dueTimestamp);
            if (left > TimeSpan.Zero)
            {
                _timer.Change(left, Timeout.InfiniteTimeSpan);
                return;
            }

            _waiting = false;
            var run = _pending && _trailing;
            _pending = false;
            if (!run) return;
        }
        Run();
    }

    private TResult Run()
    {
        var result = _func();
        lock (_gate) _lastResult = result;
        return result;
    }

    public void Dispose()
    {
        lock (_gate)
        {
            _disposed = true;
            _timer.Dispose();
        }
    }
}
