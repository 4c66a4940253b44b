using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductionRunProductBatchModel : BaseEntityModel<ProductionRunProductBatch>
{
    public ProductionRunProductModel ProductionRunProduct { get; private set; }

    public ProductionRunProductBatchModel(ProductionRunProductBatch productionRunProductBatch, ProductionRunProductModel productionRunProductModel) : base(productionRunProductBatch)
    {
        ProductionRunProduct = productionRunProductModel;
    }

    public Guid? Id => _entity.Id;

    public Guid? ProductionRunProductId
    {
        get => _entity.ProductionRunProductId;
        set => SetProperty(_entity.ProductionRunProductId, value, _entity, (u, n) => u.ProductionRunProductId = n);
    }

    public Guid? ProductionBatchId
    {
        get => _entity.ProductionBatchId;
        set => SetProperty(_entity.ProductionBatchId, value, _entity, (u, n) => u.ProductionBatchId = n);
    }

    public ProductionBatchModel? ProductionBatch => ProductionBatchId != null ? ProductionRunProduct.ProductionRun?.ProductionBatches.FirstOrDefault(pb => pb.Id == ProductionBatchId) : null;
}
