using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductionBatchModel : BaseEntityModel<ProductionBatch>
{
    public ProductionRunModel ProductionRun { get; private set; }

    public ProductionBatchModel(ProductionBatch productionBatch, ProductionRunModel productionRunModel) : base(productionBatch)
    {
        ProductionRun = productionRunModel;
    }

    public Guid? Id => _entity.Id;

    public string BatchCode
    {
        get => _entity.BatchCode;
        set => SetProperty(_entity.BatchCode, value, _entity, (u, n) => u.BatchCode = n);
    }

    public string TradeLotCode
    {
        get => _entity.TradeLotCode;
        set => SetProperty(_entity.TradeLotCode, value, _entity, (u, n) => u.TradeLotCode = n);
    }

    public DateTime StartDateTime
    {
        get => _entity.StartDateTime;
        set => SetProperty(_entity.StartDateTime, value, _entity, (u, n) => u.StartDateTime = n);
    }

    public DateTime? EndDateTime
    {
        get => _entity.EndDateTime;
        set => SetProperty(_entity.EndDateTime, value, _entity, (u, n) => u.EndDateTime = n, () => OnPropertyChanged(nameof(IsActive)));
    }

    public bool IsActive => EndDateTime == null;

    public IEnumerable<ProductionRunProductBatchModel> ProductionRunProductBatches => ProductionRun.ProductionRunProducts
        .SelectMany(p => p.ProductionRunProductBatches)
        .Where(b => b.ProductionBatchId == Id);
}
