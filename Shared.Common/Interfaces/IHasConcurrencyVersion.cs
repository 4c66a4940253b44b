namespace Shared.Common.Interfaces;

/// <summary>
/// Optimistic-concurrency row version support for aggregate roots and tracked entities.
/// </summary>
public interface IHasConcurrencyVersion
{
    /// <summary>Monotonic version used for optimistic concurrency / rebase retries.</summary>
    int ConcurrencyVersion { get; set; }
}
