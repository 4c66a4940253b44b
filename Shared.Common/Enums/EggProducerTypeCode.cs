namespace Shared.Common.Enums;

/// <summary>
/// Specifies whether the egg producer is internal or external to the organization.
/// </summary>
public enum EggProducerTypeCode
{
    /// <summary>Internal egg producer.</summary>
    Internal,
    /// <summary>External egg producer.</summary>
    External,
    /// <summary>Laying house that feeds the egg grader's accumulator directly.</summary>
    AccumulatorDirect
}
