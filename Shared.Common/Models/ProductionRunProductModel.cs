/*
 * Wraps a ProductionRunProduct entity for data binding: property setters write straight into the
 * entity through SetProperty, and each write raises change notification. The constructor wraps
 * each batch in a child model and turns the zone and lane strings into observable int collections.
 * Collection handlers then rewrite those strings after every edit. A reactive subscription on the
 * owning run's active products re-announces the computed current-batch properties whenever
 * products or their batches change. State-based flags come from the state code, and Dispose
 * releases the subscription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DynamicData;
using DynamicData.Binding;
using Shared.Common.Entities;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;

namespace Shared.Common.Models;

public partial class ProductionRunProductModel : BaseEntityModel<ProductionRunProduct>
{
    #region private fields

    /// <summary>
    /// Owns the subscription built at the end of the constructor; Dispose(bool) releases it.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();

    #endregion

    #region 

    public ProductionRunModel? ProductionRun { get; private set; }

    #endregion

    #region observable properties

    [ObservableProperty]
    public bool hasReplenishments;

    #endregion

    #region bindable properties
    public ObservableCollection<ProductionRunProductBatchModel> ProductionRunProductBatches { get; } = [];

    public ObservableCollection<int> Zones { get; } = [];

    public ObservableCollection<int> Lanes { get; } = [];

    #endregion

    #region constructors

    public ProductionRunProductModel(ProductionRunProduct productionRunProduct, ProductionRunModel productionRunModel) : base(productionRunProduct)
    {
        ProductionRun = productionRunModel;

        // Gives an entity loaded without batches an empty list, so SyncCollection always receives
        // a collection to mirror.
        productionRunProduct.ProductionRunProductBatches ??= [];

        // Wraps each entity batch in a ProductionRunProductBatchModel that gets this instance as
        // its parent product.
        SyncCollection(productionRunProduct.ProductionRunProductBatches, ProductionRunProductBatches, e => new ProductionRunProductBatchModel(e, this));

        // The parsed list is joined back into ZonesStr, so the stored string takes the parser's
        // output form at once: comma-separated with no spaces.
        var zones = DelimitedListUtil.ParseCommaSeparatedInts(productionRunProduct.ZonesStr, true, true);
        ZonesStr = string.Join(',', zones);
        Zones.Clear();
        foreach (var zone in zones)
        {
            Zones.Add(zone);
        }
        // Attached only after the initial fill, so the Adds above do not rewrite ZonesStr a second
        // time.
        Zones.CollectionChanged += Zones_CollectionChanged;

        var lanes = DelimitedListUtil.ParseCommaSeparatedInts(productionRunProduct.LanesStr, true, true);
        LanesStr = string.Join(',', lanes);
        Lanes.Clear();
        foreach (var lane in lanes)
        {
            Lanes.Add(lane);
        }
        // Attached after filling, like the zones handler, so construction does not raise
        // LanesStrGrouped or CanStart notifications.
        Lanes.CollectionChanged += Lanes_CollectionChanged;

        // Fires when the active product list changes, when any product's IsActive toggles, and
        // when any of their batch collections changes or a batch's ProductionRunProductId changes.
        // The two current-batch properties are computed on read, so re-raising them is the only
        // way bindings learn of these changes.
        _disposables.Add(
            ProductionRun.ActiveProductionRunProducts
                         .ToObservableChangeSet()
                         .AutoRefresh(b => b.IsActive)
                         .MergeMany(b => b
                             .ProductionRunProductBatches
                             .ToObservableChangeSet()
                             .AutoRefresh(l => l.ProductionRunProductId))
                         .Subscribe(_ => 
                         { 
                             OnPropertyChanged(nameof(CurrentProductionRunProductBatch)); 
                             OnPropertyChanged(nameof(CurrentProductionBatch));
                         })
        );
    }

    /// <summary>
    /// Rebuilds ZonesStr as distinct, ascending values, for example Zones 3,1,3 gives "1,3". The
    /// collection itself keeps the duplicates.
    /// </summary>
    private void Zones_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var distinctOrdered = Zones.Distinct().OrderBy(z => z).ToList();
        ZonesStr = string.Join(',', distinctOrdered);
    }

    /// <summary>
    /// Same rebuild as for zones. It also notifies LanesStrGrouped and CanStart, because both read
    /// Lanes.
    /// </summary>
    private void Lanes_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        var distinctOrdered = Lanes.Distinct().OrderBy(z => z).ToList();
        LanesStr = string.Join(',', distinctOrdered);
        OnPropertyChanged(nameof(LanesStrGrouped));
        OnPropertyChanged(nameof(CanStart));
    }

    #endregion constructors

    #region properties

    public Guid? Id => _entity.Id;

    /// <summary>
    /// The id setters are private and change only through the matching navigation property's
    /// callback below.
    /// </summary>
    public Guid? ProductionRunId { get => _entity.ProductionRunId; private set => SetProperty(_entity.ProductionRunId, value, _entity, (u, n) => u.ProductionRunId = n); }

    public int MobaId { get => _entity.MobaId; set => SetProperty(_entity.MobaId, value, _entity, (u, n) => u.MobaId = n); }

    public DateTime? StartDate { get => _entity.StartDate; set => SetProperty(_entity.StartDate, value, _entity, (u, n) => u.StartDate = n); }

    public Guid? ProductionOrderDocumentId { get => _entity.ProductionOrderDocumentId; private set => SetProperty(_entity.ProductionOrderDocumentId, value, _entity, (u, n) => u.ProductionOrderDocumentId = n); }

    public Guid? ProductId { get => _entity.ProductId; private set => SetProperty(_entity.ProductId, value, _entity, (u, n) => u.ProductId = n); }

    public Guid? BOMId { get => _entity.BOMId; private set => SetProperty(_entity.BOMId, value, _entity, (u, n) => u.BOMId = n); }

    public Guid? ProductPackagingId { get => _entity.ProductPackagingId; private set => SetProperty(_entity.ProductPackagingId, value, _entity, (u, n) => u.ProductPackagingId = n); }

    public Guid? NextProductPackagingId { get => _entity.NextProductPackagingId; private set => SetProperty(_entity.NextProductPackagingId, value, _entity, (u, n) => u.NextProductPackagingId = n); }

    public decimal PlannedQuantity { get => _entity.PlannedQuantity; set => SetProperty(_entity.PlannedQuantity, value, _entity, (u, n) => u.PlannedQuantity = n); }
    public decimal ReportedQuantity { get => _entity.ReportedQuantity; set => SetProperty(_entity.ReportedQuantity, value, _entity, (u, n) => u.ReportedQuantity = n); }
    public decimal Quantity { get => _entity.Quantity; set => SetProperty(_entity.Quantity, value, _entity, (u, n) => u.Quantity = n); }

    public DateTime? BestBeforeDate { get => _entity.BestBeforeDate; set => SetProperty(_entity.BestBeforeDate, value, _entity, (u, n) => u.BestBeforeDate = n); }

    public string LanesStr { get => _entity.LanesStr; private set => SetProperty(_entity.LanesStr, value, _entity, (u, n) => u.LanesStr = n); }
    public string ZonesStr { get => _entity.ZonesStr; private set => SetProperty(_entity.ZonesStr, value, _entity, (u, n) => u.ZonesStr = n); }

    /// <summary>
    /// StateSortOrder is read from the entity, so it is re-announced whenever the state id changes.
    /// </summary>
    public Guid? ProductionStateId { get => _entity.ProductionStateId; private set => SetProperty(_entity.ProductionStateId, value, _entity, (u, n) => u.ProductionStateId = n, () => OnPropertyChanged(nameof(StateSortOrder))); }

    #endregion

    #region navigation properties

    /// <summary>
    /// The trailing action copies the document's Id into ProductionOrderDocumentId; assigning null
    /// clears the id. The other navigation properties below follow the same pattern.
    /// </summary>
    public Document? ProductionOrderDocument { get => _entity.ProductionOrderDocument; set => SetProperty(_entity.ProductionOrderDocument, value, _entity, (u, n) => u.ProductionOrderDocument = n, () => ProductionOrderDocumentId = value?.Id); }

    public Product Product { get => _entity.Product; set => SetProperty(_entity.Product, value, _entity, (u, n) => u.Product = n, () => ProductId = value?.Id); }

    public BOM? BOM { get => _entity.BOM; set => SetProperty(_entity.BOM, value, _entity, (u, n) => u.BOM = n, () => BOMId = value?.Id); }

    public ProductPackaging? ProductPackaging { get => _entity.ProductPackaging; set => SetProperty(_entity.ProductPackaging, value, _entity, (u, n) => u.ProductPackaging = n, () => ProductPackagingId = value?.Id); }

    public ProductPackaging? NextProductPackaging { get => _entity.NextProductPackaging; set => SetProperty(_entity.NextProductPackaging, value, _entity, (u, n) => u.NextProductPackaging = n, () => NextProductPackagingId = value?.Id); }

    /// <summary>
    /// Besides syncing ProductionStateId, which in turn notifies StateSortOrder, a new state
    /// re-announces the four flags that depend on ProductionState.Code.
    /// </summary>
    public ProductionState? ProductionState { get => _entity.ProductionState; set => SetProperty(_entity.ProductionState, value, _entity, (u, n) => u.ProductionState = n, () => { ProductionStateId = value?.Id; OnPropertyChanged(nameof(IsActive)); OnPropertyChanged(nameof(CanStart)); OnPropertyChanged(nameof(CanPause)); OnPropertyChanged(nameof(CanFinish)); }); }

    #endregion

    #region formatted properties

    public ProductionBatchModel? CurrentProductionBatch => CurrentProductionRunProductBatch?.ProductionBatch;

    /// <summary>
    /// Flattens the run's active batches into their product links and returns the first link whose
    /// ProductionRunProductId equals this Id, or null if none matches. When Id is null, a link with
    /// a null ProductionRunProductId also compares equal.
    /// </summary>
    public ProductionRunProductBatchModel? CurrentProductionRunProductBatch => ProductionRun.ActiveProductionBatches
                                                                                            .SelectMany(x => x.ProductionRunProductBatches)
                                                                                            .Where(x => x.ProductionRunProductId == Id)
                                                                                            .FirstOrDefault();

    public int StateSortOrder => _entity.StateSortOrder;
    public string LanesStrGrouped => Lanes.ToGroupedRangeString();

    /// <summary>
    /// These sets use HashSet's default string comparison, so codes must match exactly, including
    /// case. The same code can sit in several sets; for example, "draft" is active, startable and
    /// finishable.
    /// </summary>
    private static readonly HashSet<string> ActiveProductionStates = ["draft", "paused", "inProgress"];
    private static readonly HashSet<string> StartableProductionStates = ["draft", "pending", "paused", "ready"];
    private static readonly HashSet<string> PausableProductionStates = ["inProgress"];
    private static readonly HashSet<string> FinishableProductionStates = ["draft", "pending", "stopped", "paused", "ready"];
    public bool IsActive => ProductionState != null && ActiveProductionStates.Contains(ProductionState.Code);
    /// <summary>
    /// Requires at least one lane as well as a startable state: a "paused" product with an empty
    /// Lanes collection cannot start. Lanes_CollectionChanged keeps this flag's notification
    /// current.
    /// </summary>
    public bool CanStart => Lanes.Count >= 1 && ProductionState != null && StartableProductionStates.Contains(ProductionState.Code);

    public bool CanPause => ProductionState != null && PausableProductionStates.Contains(ProductionState.Code);

    public bool CanFinish => ProductionState != null && FinishableProductionStates.Contains(ProductionState.Code);

    #endregion

    #region IDisposable

    public override void Dispose(bool disposing)
    {
        // Only the explicit dispose path releases the subscription; a finalizer call (disposing
        // false) does nothing here.
        if (!disposing)
        {
            return;
        }

        _disposables.Dispose();
    }

    #endregion
}
