/*
 * Edit model for one document line allocation: a quantity plus product, packaging, unit, lot, and
 * origin and destination handling units. Each reference setter writes both the entity's navigation
 * object and its Id, so the two stay paired, and a null value clears both. The product is exposed
 * as a ProductModel wrapper kept in a field rather than as the raw entity.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class DocumentLineAllocationModel : BaseEntityModel<DocumentLineAllocation, DocumentLineAllocationModel>, IFactory<DocumentLineAllocation, DocumentLineAllocationModel>
{
    /// <summary>
    /// Built once in the constructor from the entity's Product and null when the entity has none;
    /// the getter returns this wrapper instead of creating a new one each time.
    /// </summary>
    private ProductModel? _product;

    public DocumentLineAllocationModel() : this(new DocumentLineAllocation()) { }

    public DocumentLineAllocationModel(DocumentLineAllocation documentLineAllocation) : base(documentLineAllocation)
    {
        _product = documentLineAllocation.Product != null ? new ProductModel(documentLineAllocation.Product) : null;
    }

    public static DocumentLineAllocationModel New(DocumentLineAllocation e) => new(e);

    public Guid? Id => _entity.Id;

    public Guid? ProductId => _entity.ProductId;

    public decimal Quantity
    {
        get => _entity.Quantity;
        set => SetProperty(_entity.Quantity, value, _entity, (u, n) => u.Quantity = n);
    }

    public ProductModel? Product
    {
        get => _product;
        set
        {
            // Replaced ahead of and apart from the equality checks, so a new wrapper around the
            // same entity is stored without raising any event.
            _product = value;
            SetProperty(_entity.Product, value?.GetEntity(), _entity, (u, n) => u.Product = n);
            // Passes nameof(ProductId) so listeners of the read-only ProductId are told; with the
            // default caller name this Id change would be reported as Product.
            SetProperty(_entity.ProductId, value?.Id, _entity, (u, n) => u.ProductId = n, nameof(ProductId));
        }
    }

    public ProductPackaging? ProductPackaging
    {
        get => _entity.ProductPackaging;
        set
        {
            // Both calls take the caller's name, so the Id write is also reported as a
            // ProductPackaging change; UOM, Lot and both handling units behave the same way.
            SetProperty(_entity.ProductPackaging, value, _entity, (u, n) => u.ProductPackaging = n);
            SetProperty(_entity.ProductPackagingId, value?.Id, _entity, (u, n) => u.ProductPackagingId = n);
        }
    }

    public UOM? UOM
    {
        get => _entity.UOM;
        set
        {
            SetProperty(_entity.UOM, value, _entity, (u, n) => u.UOM = n);
            SetProperty(_entity.UOMId, value?.Id, _entity, (u, n) => u.UOMId = n);
        }
    }

    public Lot? Lot
    {
        get => _entity.Lot;
        set
        {
            SetProperty(_entity.Lot, value, _entity, (u, n) => u.Lot = n);
            SetProperty(_entity.LotId, value?.Id, _entity, (u, n) => u.LotId = n);
        }
    }

    public HandlingUnit? OriginHandlingUnit
    {
        get => _entity.OriginHandlingUnit;
        set
        {
            SetProperty(_entity.OriginHandlingUnit, value, _entity, (u, n) => u.OriginHandlingUnit = n);
            SetProperty(_entity.OriginHandlingUnitId, value?.Id, _entity, (u, n) => u.OriginHandlingUnitId = n);
        }
    }

    public HandlingUnit? DestinationHandlingUnit
    {
        get => _entity.DestinationHandlingUnit;
        set
        {
            SetProperty(_entity.DestinationHandlingUnit, value, _entity, (u, n) => u.DestinationHandlingUnit = n);
            SetProperty(_entity.DestinationHandlingUnitId, value?.Id, _entity, (u, n) => u.DestinationHandlingUnitId = n);
        }
    }
}
