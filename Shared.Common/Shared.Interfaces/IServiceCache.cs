/*
 * Declares a keyed cache used by services. GetOrCreateAsync returns a cached value or awaits the
 * factory, with an optional time-to-live; BuildCacheKey forms a key from a scope type, operation,
 * includes and deleted flag.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Interfaces;

public interface IServiceCache
{
    Task<T> GetOrCreateAsync<T>(string key, TimeSpan? ttl, Func<CancellationToken, Task<T>> factory, CancellationToken ct = default);
    string BuildCacheKey<TScope>(string operation, string[]? includes = null, bool includeDeleted = false);
    bool TryGet<T>(string key, out T value);
    void Remove(string key);
}
