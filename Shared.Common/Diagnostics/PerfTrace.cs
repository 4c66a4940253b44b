/*
 * Times the stages of an operation against a single stopwatch that starts when the trace is
 * created. The constructor records a "start" mark. Each Mark call appends an entry with the
 * elapsed milliseconds and optional tags. Finish records an "end" mark, stops the stopwatch and
 * returns the trace id, name, total time and the entry list.
 */
using System.Diagnostics;

namespace Shared.Common.Diagnostics;

public sealed class PerfTrace
{
    public string TraceId { get; } = Guid.NewGuid().ToString("N");
    public string Name { get; }
    private readonly Stopwatch _sw = Stopwatch.StartNew();
    private readonly List<Entry> _entries = new(capacity: 32);

    public PerfTrace(string name, params (string Key, string Value)[] tags)
    {
        Name = name;
        Mark("start", tags);
    }

    public void Mark(string label, params (string Key, string Value)[] tags)
    {
        // Tags become a dictionary, or null when none are given; a repeated tag key makes
        // ToDictionary throw.
        _entries.Add(new Entry
        {
            ElapsedMs = _sw.Elapsed.TotalMilliseconds,
            Label = label,
            Tags = tags is { Length: > 0 } ? tags.ToDictionary(x => x.Key, x => x.Value) : null
        });
    }

    public PerfTraceResult Finish(params (string Key, string Value)[] tags)
    {
        Mark("end", tags);
        _sw.Stop();
        return new PerfTraceResult
        {
            TraceId = TraceId,
            Name = Name,
            TotalMs = _sw.Elapsed.TotalMilliseconds,
            Entries = _entries
        };
    }

    public sealed class Entry
    {
        public string Label { get; set; } = "";
        public double ElapsedMs { get; set; }  // ms da inizio trace
        public Dictionary<string, string>? Tags { get; set; }
    }

    public sealed class PerfTraceResult
    {
        public string TraceId { get; set; } = "";
        public string Name { get; set; } = "";
        public double TotalMs { get; set; }
        public List<Entry> Entries { get; set; } = new();
    }
}
