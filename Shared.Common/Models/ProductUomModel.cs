/*
 * Wraps a ProductUom entity in a model exposing its ToBaseFactor conversion factor, its sales and
 * purchase flags and the linked UOM. Every setter routes through the base SetProperty with a
 * lambda that writes the wrapped entity.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductUomModel : BaseEntityModel<ProductUom, ProductUomModel>, IFactory<ProductUom, ProductUomModel>
{
    public ProductUomModel() : this(new ProductUom()) { }

    public ProductUomModel(ProductUom productUom) : base(productUom) { }

    public static ProductUomModel New(ProductUom e) => new(e);

    public Guid? Id => _entity.Id;

    public decimal ToBaseFactor { get => _entity.ToBaseFactor; set => SetProperty(_entity.ToBaseFactor, value, _entity, (u, n) => u.ToBaseFactor = n); }

    public bool UseInSales { get => _entity.UseInSales; set => SetProperty(_entity.UseInSales, value, _entity, (u, n) => u.UseInSales = n); }

    public bool UseInPurchase { get => _entity.UseInPurchase; set => SetProperty(_entity.UseInPurchase, value, _entity, (u, n) => u.UseInPurchase = n); }

    public UOM UOM
    {
        get => _entity.UOM;
        set
        {
            // Both the UOM navigation and UOMId are written so the key never lags the object;
            // assigning null also clears UOMId, because value?.Id is then null.
            SetProperty(_entity.UOM, value, _entity, (u, n) => u.UOM = n);
            SetProperty(_entity.UOMId, value?.Id, _entity, (u, n) => u.UOMId = n);
        }
    }
}
