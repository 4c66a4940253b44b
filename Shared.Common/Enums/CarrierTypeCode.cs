namespace Shared.Common.Enums;

/// <summary>
/// Specifies the ownership type of a carrier (departure/arrival vehicle).
/// </summary>
public enum CarrierTypeCode
{
    /// <summary>Carrier owned by the company.</summary>
    Internal,
    /// <summary>Carrier owned by a third party.</summary>
    External
}
