namespace Shared.Common.Enums;

/// <summary>
/// Specifies the classification of a packaging material within a pack specification.
/// </summary>
public enum PackSpecMaterialType
{
    /// <summary>Main packaging component (e.g., primary packaging).</summary>
    Main,
    /// <summary>Secondary or accessory packaging material (e.g., labels, inserts).</summary>
    Auxiliary
}
