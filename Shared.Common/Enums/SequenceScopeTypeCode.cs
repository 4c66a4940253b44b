namespace Shared.Common.Enums;

/// <summary>
/// Scope used to isolate main numbering orderings.
/// </summary>
public enum SequenceScopeTypeCode
{
    /// <summary>Global scope for lot main numbering in the whole tenant.</summary>
    Lot,
    /// <summary>Global scope for handling unit identifiers in the whole tenant.</summary>
    Sscc,
    /// <summary>Global scope for logistic handling unit codes in the whole tenant.</summary>
    Lpn
}
