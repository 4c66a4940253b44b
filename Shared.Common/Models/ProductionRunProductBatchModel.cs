/*
 * Wraps a ProductionRunProductBatch entity with its parent ProductionRunProductModel, exposing the
 * product and batch ids and the Quantity and ReportedQuantity amounts. ProductionBatch does not
 * hold its own reference; it resolves the batch model by looking up ProductionBatchId among the
 * batches of the parent's run.
 */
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

    public decimal Quantity
    {
        get => _entity.Quantity;
        set => SetProperty(_entity.Quantity, value, _entity, (u, n) => u.Quantity = n);
    }

    public decimal ReportedQuantity
    {
        get => _entity.ReportedQuantity;
        set => SetProperty(_entity.ReportedQuantity, value, _entity, (u, n) => u.ReportedQuantity = n);
    }

    /// <summary>
    /// Gives null when ProductionBatchId is null, when the parent's run is null, or when no batch
    /// in that run has the same Id; the search is repeated on every read.
    /// </summary>
    public ProductionBatchModel? ProductionBatch => ProductionBatchId != null ? ProductionRunProduct.ProductionRun?.ProductionBatches.FirstOrDefault(pb => pb.Id == ProductionBatchId) : null;
}
