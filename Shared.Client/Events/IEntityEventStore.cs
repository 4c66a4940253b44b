namespace Shared.Events.Interfaces;

/// <summary>
/// Passes the entity events of the API server on to the handlers that the screens register.
/// </summary>
public interface IEntityEventStore
{
    /// <summary>Registers a handler of the events of a type; disposing the result unregisters it.</summary>
    IDisposable RegisterHandler<TEvent>(Action<TEvent> handler);

    IDisposable RegisterHandler<TEvent>(Func<TEvent, Task> handler);

    Task Raise<TEvent>(TEvent @event);
}
