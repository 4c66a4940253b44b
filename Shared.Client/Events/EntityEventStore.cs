/*
 * Keeps a list of async handlers for each event type and runs them when an event of that type is
 * raised. Registering returns a disposable that removes exactly that handler. Each list is locked
 * on itself for adds, removes and the copy that Raise takes.
 */
using Microsoft.Extensions.Logging;
using Shared.Common.Disposables;
using Shared.Events.Interfaces;
using System.Collections.Concurrent;

namespace Shared.Events;

public class EntityEventStore : IEntityEventStore
{
    /// <summary>
    /// Keyed by the static type argument, not the event's runtime type, so Raise&lt;Base&gt; does
    /// not reach handlers registered for a derived type.
    /// </summary>
    private readonly ConcurrentDictionary<Type, List<Func<object, Task>>> _handlers = new();
    private readonly ILogger<EntityEventStore> _logger;

    public EntityEventStore(ILogger<EntityEventStore> logger)
    {
        _logger = logger;
    }

    public IDisposable RegisterHandler<TEvent>(Action<TEvent> handler) =>
        RegisterHandler<TEvent>(e => { handler(e); return Task.CompletedTask; });

    public IDisposable RegisterHandler<TEvent>(Func<TEvent, Task> handler)
    {
        var handlers = _handlers.GetOrAdd(typeof(TEvent), _ => []);
        // Each registration gets its own wrapper, so the same handler registered twice has two
        // entries, each removed by its own disposable.
        Func<object, Task> registered = e => handler((TEvent)e);
        lock (handlers)
        {
            handlers.Add(registered);
        }

        return new DisposableAction(() =>
        {
            lock (handlers)
            {
                handlers.Remove(registered);
            }
        });
    }

    /// <summary>Runs every handler of the event's type in turn; a failing handler is logged and does not stop the others.</summary>
    public async Task Raise<TEvent>(TEvent @event)
    {
        // A null event, or a type with no handlers, does nothing.
        if (@event == null || !_handlers.TryGetValue(typeof(TEvent), out var handlers))
            return;

        List<Func<object, Task>> snapshot;
        lock (handlers)
        {
            // Raise works on a copy, so handlers may register or unregister while it runs without
            // changing this pass.
            snapshot = [.. handlers];
        }

        foreach (var handler in snapshot)
        {
            try
            {
                // Handlers run one after another, and each is awaited before the next one starts.
                await handler(@event);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erro no tratamento do evento {Event}", typeof(TEvent).Name);
            }
        }
    }
}
