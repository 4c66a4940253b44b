/*
 * Runs a given callback the first time Dispose is called; every later call does nothing.
 */
namespace Shared.Common.Disposables
{
    public sealed class DisposableAction : IDisposable
    {
        private readonly Action _action;
        private int _disposed;

        public DisposableAction(Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }

        public void Dispose()
        {
            // The atomic swap lets exactly one caller see 0, even when threads call Dispose at the
            // same time.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                _action();
            }
        }
    }
}
