namespace Shared.Common.Enums;

/// <summary>
/// Categorizes the purpose of a line within an operational document.
/// </summary>
public enum DocumentLineType
{
    /// <summary>Document Note (Section) used for organizational grouping.</summary>
    Section,
    /// <summary>Generic Document Note used for informational communication.</summary>
    Note,
    /// <summary>Material line that does not participate in inventory constraints.</summary>
    Item,
    /// <summary>Packaging Material consumed in a production plan.</summary>
    Component,
    /// <summary>Type of Component Product consumed by a production plan.</summary>
    EggInputComponent,
    /// <summary>Target product manufactured by a production plan.</summary>
    FinishedProduct,
    /// <summary>Collateral product of the production process.</summary>
    ByProduct
}
