/*
 * Each test gets a new MemoryServiceCache over its own MemoryCache, since xUnit builds a new class
 * instance per test. _calls counts how many times any factory ran.
 */
using Microsoft.Extensions.Caching.Memory;
using Shared.Common.Caching;
using Shared.Common.Entities;

namespace Shared.Tests.Common;

// Service results cached in memory.
public class MemoryServiceCacheTests
{
    private readonly MemoryServiceCache _cache = new(new MemoryCache(new MemoryCacheOptions()));
    private int _calls;

    /// <summary>
    /// The count uses Interlocked because concurrent callers run factories on pool threads. The
    /// delay keeps the first run in flight while the others arrive.
    /// </summary>
    private Func<CancellationToken, Task<string>> Factory(string value, int delayMs = 0) => async ct =>
    {
        Interlocked.Increment(ref _calls);
        await Task.Delay(delayMs, ct);
        return value;
    };

    [Fact]
    public async Task ConcurrentCallersOfOneKeyRunTheFactoryOnce()
    {
        // Twenty callers on one key during a 50 ms factory all get v from a single run.
        var results = await Task.WhenAll(Enumerable.Range(0, 20).Select(_ => Task.Run(() => _cache.GetOrCreateAsync("k", null, Factory("v", 50)))));

        Assert.All(results, r => Assert.Equal("v", r));
        Assert.Equal(1, _calls);
    }

    [Fact]
    public async Task EachKeyHasItsOwnValue()
    {
        Assert.Equal("a", await _cache.GetOrCreateAsync("a", null, Factory("a")));
        Assert.Equal("b", await _cache.GetOrCreateAsync("b", null, Factory("b")));
        // Key a is already cached, so the x factory never runs and the count stays at 2.
        Assert.Equal("a", await _cache.GetOrCreateAsync("a", null, Factory("x")));
        Assert.True(_cache.TryGet<string>("b", out var b));
        Assert.Equal("b", b);
        Assert.Equal(2, _calls);
    }

    [Fact]
    public async Task RemovedOrExpiredValuesAreCreatedAgain()
    {
        await _cache.GetOrCreateAsync("r", null, Factory("1"));
        _cache.Remove("r");
        Assert.Equal("2", await _cache.GetOrCreateAsync("r", null, Factory("2")));

        await _cache.GetOrCreateAsync("t", TimeSpan.FromMilliseconds(30), Factory("3"));
        await Task.Delay(100);
        Assert.Equal("4", await _cache.GetOrCreateAsync("t", null, Factory("4")));
        // One run each for 1, for 2 after Remove, for 3, and for 4 after the 30 ms entry expired
        // during the 100 ms wait.
        Assert.Equal(4, _calls);
    }

    [Fact]
    public async Task AFailingFactoryIsNotCachedAndReleasesTheKey()
    {
        await Assert.ThrowsAsync<InvalidOperationException>(() => _cache.GetOrCreateAsync<string>("f", null, _ => throw new InvalidOperationException()));

        var second = _cache.GetOrCreateAsync("f", null, Factory("ok"));
        // If the failure had left the key held, the second call would wait and the 5 s delay would
        // win.
        Assert.Same(second, await Task.WhenAny(second, Task.Delay(5000)));
        Assert.Equal("ok", await second);
    }

    [Fact]
    public void CacheKeysIgnoreOrderCaseBlanksAndRepeatsOfIncludes()
    {
        var key = _cache.BuildCacheKey<Product>("GetAllAsync", ["UOM", " ProductType", "uom", ""]);

        // Includes are trimmed, lowercased, deduplicated, stripped of blanks and sorted. So UOM,
        // ProductType, uom and an empty entry become producttype|uom.
        Assert.Equal("Product;GetAllAsync;includes=producttype|uom;includeDeleted=False", key);
        Assert.Equal(key, _cache.BuildCacheKey("Product", "GetAllAsync", ["producttype", "UOM"]));
        Assert.Equal("Product;GetAllAsync;includes=<none>;includeDeleted=True", _cache.BuildCacheKey<Product>("GetAllAsync", [], true));
        Assert.Equal("Product;GetAllAsync;includes=<none>;includeDeleted=False", _cache.BuildCacheKey<Product>("GetAllAsync"));
    }
}
