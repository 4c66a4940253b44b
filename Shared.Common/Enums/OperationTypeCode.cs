namespace Shared.Common.Enums;
/// <summary>
/// Defines high-level business intent of an operational document, influencing default routing and constraints.
/// </summary>
public enum OperationTypeCode
{
    /// <summary>
    /// Transitional area for goods entering the warehouse (receipts, returns).
    /// </summary>
    Incoming,

    /// <summary>
    /// Transitional area for shipments leaving the warehouse.
    /// </summary>
    Outgoing,

    /// <summary>
    /// Bounded warehouse for movements and stocking; fully tracked inventory.
    /// </summary>
    Internal,

    /// <summary>
    /// Neutral locations such as customer/vendor assets.
    /// </summary>
    External,

    /// <summary>
    /// Dedicated warehouse for Egg Hatchery and Egg placement
    /// </summary>
    Hatchery,

    /// <summary>Stock Adjustment</summary>
    Adjustment,
    /// <summary>Production plan</summary>
    Production,
    /// <summary>Movements Adding production input </summary>
    ProductionIn,
    /// <summary>Movements Subracting outputs from a production plan </summary>
    ProductionOut,

}
