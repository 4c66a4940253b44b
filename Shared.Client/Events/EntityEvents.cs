namespace Shared.Events;

/// <summary>An entity was created, updated or deleted.</summary>
public record EntityChangedEvent<TEntity>(TEntity Entity);

/// <summary>An entity was created.</summary>
public record EntityCreatedEvent<TEntity>(TEntity Entity);

/// <summary>An entity was updated.</summary>
public record EntityUpdatedEvent<TEntity>(TEntity Entity);

/// <summary>Entities of a type were created, updated or deleted.</summary>
public record EntitiesChangedEvent<TEntity>(int CreatedCount, int UpdatedCount, int DeletedCount);
