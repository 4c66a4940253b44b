namespace Data.Entities.Enums;

public enum StockStatus
{
    Available,
    //in the case of packaging models
    //and in the case of products leaving the production plan
    //generate Stock Quants with this status
    //These generate a negative quants (Consumed) on the location associated with the Packaging modelo
    //and on the Quant with Available status on the current StockLocation
    //inside the current StockLocation the following status is used:
    //quantity in Available + quantity in UsedinPackaging
    //= Tot of Quantity available as of that moment
    UsedInPackaging,
    /// <summary>
    /// Values are positional: Available 0, UsedInPackaging 1, Product 2, PackagingMaterial 3.
    /// Inserting a member shifts the rest.
    /// </summary>
    Product,
    PackagingMaterial
}
