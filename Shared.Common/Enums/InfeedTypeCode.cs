namespace Shared.Common.Enums;

/// <summary>
/// The type of infeed mechanism.
/// </summary>
public enum InfeedTypeCode
{
    /// <summary>Accumulator infeed</summary>
    Accumulator,
    /// <summary>Loader infeed</summary>
    Loader
}
