using Microsoft.Extensions.Logging;
using Shared.Events.Interfaces;
using System.Collections.Concurrent;

namespace Shared.Events;

public class EntityEventStore : IEntityEventStore
{
    private readonly ConcurrentDictionary<Type, List<Func<object, Task>>> _handlers = new();
    private readonly ILogger<EntityEventStore> _logger;

    public EntityEventStore(ILogger<EntityEventStore> logger)
    {
        _logger = logger;
    }

    public void RegisterHandler<TEvent>(Action<TEvent> handler) =>
        RegisterHandler<TEvent>(e => { handler(e); return Task.CompletedTask; });

    public void RegisterHandler<TEvent>(Func<TEvent, Task> handler)
    {
        var handlers = _handlers.GetOrAdd(typeof(TEvent), _ => []);
        lock (handlers)
        {
            handlers.Add(e => handler((TEvent)e));
        }
    }

    /// <summary>Runs every handler of the event's type in turn; a failing handler is logged and does not stop the others.</summary>
    public async Task Raise<TEvent>(TEvent @event)
    {
        if (@event == null || !_handlers.TryGetValue(typeof(TEvent), out var handlers))
            return;

        List<Func<object, Task>> snapshot;
        lock (handlers)
        {
            snapshot = [.. handlers];
        }

        foreach (var handler in snapshot)
        {
            try
            {
                await handler(@event);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erro no tratamento do evento {Event}", typeof(TEvent).Name);
            }
        }
    }
}
