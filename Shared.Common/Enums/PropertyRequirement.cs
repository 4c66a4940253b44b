namespace Shared.Common.Enums;

/// <summary>
/// Expresses the requirement level for a property value on a given egg type.
/// </summary>
public enum PropertyRequirement
{
    /// <summary>Property is not applicable and should be disabled in UI.</summary>
    None,
    /// <summary>Property is optional and may be omitted.</summary>
    Optional,
    /// <summary>Property is required.</summary>
    Required
}
