/*
 * Wraps a ProductHandlingUnitTypeMapping entity in a model that exposes only its Id. The
 * parameterless constructor wraps a fresh entity, and the static New serves IFactory so generic
 * code can wrap existing entities.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductHandlingUnitTypeMappingModel : BaseEntityModel<ProductHandlingUnitTypeMapping, ProductHandlingUnitTypeMappingModel>, IFactory<ProductHandlingUnitTypeMapping, ProductHandlingUnitTypeMappingModel>
{
    public ProductHandlingUnitTypeMappingModel() : this(new ProductHandlingUnitTypeMapping()) { }

    public ProductHandlingUnitTypeMappingModel(ProductHandlingUnitTypeMapping productHandlingUnitTypeMapping) : base(productHandlingUnitTypeMapping) { }

    public static ProductHandlingUnitTypeMappingModel New(ProductHandlingUnitTypeMapping e) => new(e);

    public Guid? Id => _entity.Id;
}
