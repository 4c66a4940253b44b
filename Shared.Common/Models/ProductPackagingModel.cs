/*
 * Wraps a ProductPackaging entity in a model exposing Id and Name. Name writes go through the base
 * SetProperty with a lambda that sets the wrapped entity, and New lets generic code wrap existing
 * entities.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductPackagingModel : BaseEntityModel<ProductPackaging, ProductPackagingModel>, IFactory<ProductPackaging, ProductPackagingModel>
{
    public ProductPackagingModel() : this(new ProductPackaging()) { }

    public ProductPackagingModel(ProductPackaging productPackaging) : base(productPackaging) { }

    public static ProductPackagingModel New(ProductPackaging e) => new(e);

    public Guid? Id => _entity.Id;

    public string Name { get => _entity.Name; set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n); }
}
