using Microsoft.Extensions.Caching.Memory;
using Shared.Interfaces;
using System.Collections.Concurrent;

namespace Shared.Common.Caching
{
    /// <summary>
    /// Cache thread‑safe in‑memory concreta per evitare duplicati in applicazioni .NET
    /// </summary>
    public sealed class MemoryServiceCache : IServiceCache, IDisposable
    {
        private readonly IMemoryCache _cache;
        /// <summary>
        /// One gate per key ever requested. Gates are kept until Dispose, and Remove leaves them in
        /// place.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _gates = new();

        public MemoryServiceCache(IMemoryCache cache) => _cache = cache;

        public bool TryGet<T>(string key, out T value) => _cache.TryGetValue(key, out value);

        /// <summary>
        /// Only a value of type T counts as a hit. A stored null, or a value of another type under
        /// the same key, is computed again and overwritten.
        /// </summary>
        public async Task<T> GetOrCreateAsync<T>(
            string key,
            TimeSpan? ttl,
            Func<CancellationToken, Task<T>> factory,
            CancellationToken ct = default)
        {
            // 1) fast‑path: già in cache
            if (_cache.TryGetValue(key, out var obj) && obj is T cached)
                return cached;

            // 2) gate per key: evita che N richieste rifacciano la factory
            var gate = _gates.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));

            // The wait is outside the try, so a cancellation before the gate is taken never
            // reaches Release.
            await gate.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                // 3) double check dopo aver preso il gate
                if (_cache.TryGetValue(key, out obj) && obj is T cachedAfterWait)
                    return cachedAfterWait;

                // 4) esegue la query e memorizza
                var val = await factory(ct).ConfigureAwait(false);

                var opts = new MemoryCacheEntryOptions();
                // Without ttl there is no absolute expiration; the entry stays until removed or
                // evicted by the cache.
                if (ttl.HasValue) opts.SetAbsoluteExpiration(ttl.Value);

                // If the factory throws, nothing is stored and the gate is still released, so the
                // next caller runs the factory again.
                _cache.Set(key, val, opts);
                return val;
            }
            finally
            {
                gate.Release();
            }
        }

        public void Remove(string key) => _cache.Remove(key);
        /// <summary>
        /// Only the gates are disposed; the IMemoryCache passed in is left alone.
        /// </summary>
        public void Dispose()
        {
            foreach (var g in _gates.Values)
                g.Dispose();
            _gates.Clear();
        }
        // --- Key builders (nuove API) ---

        /// <summary>
        /// Builds a canonical cache key with scope, includes and soft-delete flag.
        /// </summary>
        /// <param name="scope">Short scope identifier (typically the target type name, e.g. "ActivityStatus").</param>
        /// <param name="operation">Logical operation that produced the data (e.g. "GetAllAsync").</param>
        /// <param name="includes">Optional navigation properties included in the query.</param>
        /// <param name="includeDeleted">Whether soft-deleted entities are included.</param>
        public string BuildCacheKey(string scope, string operation, string[]? includes = null, bool includeDeleted = false)
        {
            // ("Product", "GetAllAsync", [" Lines", "lines", "BOM"]) gives
            // "Product;GetAllAsync;includes=bom|lines;includeDeleted=False".
            var includesKey = NormalizeIncludes(includes);
            // Prefix per partitioning, seguito dal path logico
            return $"{scope};{operation};includes={includesKey};includeDeleted={includeDeleted}";
        }

        /// <summary>
        /// Convenience overload using the <typeparamref name="TScope"/> type name as scope.
        /// </summary>
        public string BuildCacheKey<TScope>(string operation, string[]? includes = null, bool includeDeleted = false)
            => BuildCacheKey(typeof(TScope).Name, operation, includes, includeDeleted);

        // --- Helpers ---

        private static string NormalizeIncludes(IEnumerable<string>? includes)
        {
            if (includes == null) return "<none>";

            // trim, lowercase, distinct e ordinamento per stabilizzare la chiave
            var normalized = includes
                .Select(s => s?.Trim())
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s!.ToLowerInvariant())
                .Distinct()
                .OrderBy(s => s)
                .ToArray();

            return normalized.Length == 0 ? "<none>" : string.Join("|", normalized);
        }
    }
}
