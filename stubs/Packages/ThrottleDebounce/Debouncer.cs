// Stand-in for the NuGet package ThrottleDebounce, which is not served here.
namespace ThrottleDebounce;

public static class Debouncer
{
    /// <summary>
    /// Wraps <paramref name="func"/> so that a burst of <see cref="RateLimitedFunc{TResult}.Invoke"/> calls runs it once:
    /// on the first call of the burst when <paramref name="leading"/> is set, and once <paramref name="wait"/> has passed
    /// without a call when <paramref name="trailing"/> is set. Each call restarts the wait.
    /// </summary>
    public static RateLimitedFunc<TResult> Debounce<TResult>(Func<TResult> func, TimeSpan wait, bool leading = false, bool trailing = true) =>
        new(func, wait, leading, trailing);
}
