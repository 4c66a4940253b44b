/*
 * Wraps a ProductSupplier entity in a model that exposes only its Id. The parameterless
 * constructor wraps a new entity, and New serves IFactory for wrapping existing ones.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductSupplierModel : BaseEntityModel<ProductSupplier, ProductSupplierModel>, IFactory<ProductSupplier, ProductSupplierModel>
{
    public ProductSupplierModel() : this(new ProductSupplier()) { }

    public ProductSupplierModel(ProductSupplier productSupplier) : base(productSupplier) { }

    public static ProductSupplierModel New(ProductSupplier e) => new(e);

    public Guid? Id => _entity.Id;
}
