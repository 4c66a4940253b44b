namespace Shared.Common.ValueObjects;

/// <summary>
/// Specifies the sort direction for query result ordering.
/// </summary>
public enum SortDirection
{
    /// <summary>Ascending sort order (A-Z, 0-9).</summary>
    Ascending,
    /// <summary>Descending sort order (Z-A, 9-0).</summary>
    Descending
}
