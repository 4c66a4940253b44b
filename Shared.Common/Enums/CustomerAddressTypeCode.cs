namespace Shared.Common.Enums;

/// <summary>
/// Specifies the functional category of an address associated with a customer.
/// </summary>
public enum CustomerAddressTypeCode
{
    /// <summary>Administrative address used for invoicing and tax purposes.</summary>
    Fiscal,
    /// <summary>Physical address where goods are delivered.</summary>
    Shipping
}
