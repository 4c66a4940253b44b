namespace Shared.Events.Interfaces;

/// <summary>
/// Passes the entity events of the API server on to the handlers that the screens register.
/// </summary>
public interface IEntityEventStore
{
    void RegisterHandler<TEvent>(Action<TEvent> handler);

    void RegisterHandler<TEvent>(Func<TEvent, Task> handler);

    Task Raise<TEvent>(TEvent @event);
}
