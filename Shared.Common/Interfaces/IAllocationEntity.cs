/*
 * Describes an allocation: a product quantity, with a unit of measure and factor, within a
 * document. It moves from an origin to a destination location and handling unit, with an optional
 * lot. Ids sit alongside navigation properties, and the derived interface adds an output lot.
 */
using Shared.Common.Entities;

namespace Shared.Common.Interfaces;

public interface IAllocationEntity
{
    public Guid? DocumentId { get; set; }
    public Guid? ProductId { get; set; }
    public decimal Quantity { get; set; }
    public Guid? UOMId { get; set; }
    public decimal UOMFactor { get; set; }
    public Guid? OriginLocationId { get; set; }
    public Guid? DestinationLocationId { get; set; }
    public Guid? LotId { get; set; }
    Guid? OriginHandlingUnitId { get; set; }
    Guid? DestinationHandlingUnitId { get; set; }
    Document? Document { get; set; }
    Location? OriginLocation { get; set; }
    Location? DestinationLocation { get; set; }
    Product? Product { get; set; }

    Lot? Lot { get; set; }
}


public interface IAllocationEntityWithOutputLot : IAllocationEntity
{
    public Guid? OutputLotId { get; set; }
    public Lot? OutputLot { get; set; }
}
