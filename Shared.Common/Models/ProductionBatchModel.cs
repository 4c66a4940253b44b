/*
 * Wraps a ProductionBatch entity together with the ProductionRunModel it belongs to, so
 * batch-level queries can search the run's supplies and products. Setters write through the base
 * SetProperty. Setters whose values feed a derived property (IsActive,
 * IsAwaitingFinishedProductsConfirmation) pass a callback that announces that property. The
 * navigation setters for the packing centre and the egg production system also write the matching
 * id through a private setter, keeping key and object in step. The output checks filter the run's
 * collections by this batch's Id rather than holding their own lists.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class ProductionBatchModel : BaseEntityModel<ProductionBatch>
{
    /// <summary>
    /// Fixed at construction; the output checks and ProductionRunProductBatches read its
    /// collections, so they throw if it was given as null.
    /// </summary>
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
        // IsActive is computed from EndDateTime, so the callback announces it too; setting
        // EndDateTime from null to a time turns IsActive from true to false.
        set => SetProperty(_entity.EndDateTime, value, _entity, (u, n) => u.EndDateTime = n, () => OnPropertyChanged(nameof(IsActive)));
    }

    public Guid? ProductionRunId
    {
        get => _entity.ProductionRunId;
        set => SetProperty(_entity.ProductionRunId, value, _entity, (u, n) => u.ProductionRunId = n);
    }

    public DateTime ProductionDate
    {
        get => _entity.ProductionDate;
        set => SetProperty(_entity.ProductionDate, value, _entity, (u, n) => u.ProductionDate = n);
    }

    public DateTime? LayDate
    {
        get => _entity.LayDate;
        set => SetProperty(_entity.LayDate, value, _entity, (u, n) => u.LayDate = n);
    }

    public DateTime? BestBeforeDate
    {
        get => _entity.BestBeforeDate;
        set => SetProperty(_entity.BestBeforeDate, value, _entity, (u, n) => u.BestBeforeDate = n);
    }

    public bool FinishedGoodsConfirmed
    {
        get => _entity.FinishedGoodsConfirmed;
        set => SetProperty(_entity.FinishedGoodsConfirmed, value, _entity, (u, n) => u.FinishedGoodsConfirmed = n, () => OnPropertyChanged(nameof(IsAwaitingFinishedProductsConfirmation)));
    }

    public bool ByproductsConfirmed
    {
        get => _entity.ByproductsConfirmed;
        set => SetProperty(_entity.ByproductsConfirmed, value, _entity, (u, n) => u.ByproductsConfirmed = n);
    }

    public bool IsAwaitingConfirmation
    {
        get => _entity.IsAwaitingConfirmation;
        set => SetProperty(_entity.IsAwaitingConfirmation, value, _entity, (u, n) => u.IsAwaitingConfirmation = n, () => OnPropertyChanged(nameof(IsAwaitingFinishedProductsConfirmation)));
    }

    /// <summary>
    /// Both inputs' setters announce this value. Awaiting true with goods not confirmed gives true;
    /// awaiting true with goods confirmed gives false; awaiting false always gives false.
    /// </summary>
    public bool IsAwaitingFinishedProductsConfirmation => IsAwaitingConfirmation && !FinishedGoodsConfirmed;

    public Guid? PackingCenterLocationId
    {
        get => _entity.PackingCenterLocationId;
        // Private, so the id is written only by the PackingCenterLocation setter and follows the
        // object.
        private set => SetProperty(_entity.PackingCenterLocationId, value, _entity, (u, n) => u.PackingCenterLocationId = n);
    }

    public Location? PackingCenterLocation
    {
        get => _entity.PackingCenterLocation;
        set
        {
            SetProperty(_entity.PackingCenterLocation, value, _entity, (u, n) => u.PackingCenterLocation = n);
            // A null location clears the id through value?.Id.
            PackingCenterLocationId = value?.Id;
        }
    }

    public Guid? EggProductionSystemId
    {
        get => _entity.EggProductionSystemId;
        // Private for the same reason: only the EggProductionSystem setter writes it, so key and
        // object stay matched.
        private set => SetProperty(_entity.EggProductionSystemId, value, _entity, (u, n) => u.EggProductionSystemId = n);
    }

    public EggProductionSystem? EggProductionSystem
    {
        get => _entity.EggProductionSystem;
        set
        {
            SetProperty(_entity.EggProductionSystem, value, _entity, (u, n) => u.EggProductionSystem = n);
            EggProductionSystemId = value?.Id;
        }
    }

    /// <summary>
    /// A batch stays active until an end time is set.
    /// </summary>
    public bool IsActive => EndDateTime == null;

    /// <summary>Um fornecimento de outro modo de produção, de outro produtor ou de outra data de postura começa um novo lote.</summary>
    public bool MustStartNewBatchFor(ProductionRunSupplyModel supply) =>
        EggProductionSystemId != supply.EggProductionSystemId
        || _entity.EggProducerCode != supply.EggProducerCode
        || LayDate?.Date != supply.LayDate?.Date;

    /// <summary>
    /// Walks every supply batch of every supply in the run, keeps those whose ProductionBatchId
    /// equals this Id, and is true when any has a positive dirty or cracked quantity.
    /// </summary>
    public bool HasAnyProductionRunSupplyBatchWithOutput => ProductionRun.ProductionRunSupplies
        .SelectMany(s => s.ProductionRunSupplyBatches)
        .Any(b => b.ProductionBatchId == Id && (b.DirtyQuantity > 0 || b.CrackedQuantity > 0));

    /// <summary>
    /// Either amount counts, so a batch with only a reported quantity above zero still has output.
    /// </summary>
    public bool HasAnyProductionRunProductBatchWithOutput => ProductionRunProductBatches.Any(b => b.Quantity > 0 || b.ReportedQuantity > 0);

    /// <summary>
    /// Gathers product batches across all of the run's products and keeps those pointing at this
    /// batch's Id; the query is re-run on every read.
    /// </summary>
    public IEnumerable<ProductionRunProductBatchModel> ProductionRunProductBatches => ProductionRun.ProductionRunProducts
        .SelectMany(p => p.ProductionRunProductBatches)
        .Where(b => b.ProductionBatchId == Id);
}
