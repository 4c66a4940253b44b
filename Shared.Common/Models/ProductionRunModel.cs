/*
 * Wraps a ProductionRun entity as a bindable model whose scalar properties read from the entity
 * and write back to it, and whose navigation setters also update the matching id. The constructor
 * builds three DynamicData pipelines that keep read-only views of the active batches, products and
 * supplies filtered and sorted as item properties change. It then calls SyncCollection to mirror
 * the entity's child collections into model collections and forward their property changes through
 * the run's three events. The query methods map lanes to tracks and lane groups through the
 * EggGrader, then choose supplies, batches and egg production systems within that scope. Dispose
 * releases the pipeline subscriptions.
 */
using DynamicData;
using DynamicData.Binding;

using Shared.Common.Dtos;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;
using Shared.Util;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Disposables;

namespace Shared.Common.Models;

public class ProductionRunModel : BaseEntityModel<ProductionRun, ProductionRunModel>, IFactory<ProductionRun, ProductionRunModel>
{
    /// <summary>
    /// Chains to the main constructor with a new blank entity, so the pipelines and collection
    /// syncing are set up the same way as for a loaded run.
    /// </summary>
    public ProductionRunModel() : this(new ProductionRun()) { }

    /// <summary>
    /// Assigned by Bind in the constructor, which is why the Active* properties below can use the
    /// null-forgiving operator.
    /// </summary>
    private ReadOnlyObservableCollection<ProductionBatchModel>? _activeProductionBatches;

    private ReadOnlyObservableCollection<ProductionRunProductModel>? _activeProductionRunProducts;

    private ReadOnlyObservableCollection<ProductionRunSupplyModel>? _activeProductionRunSupplies;

    /// <summary>
    /// Holds the three pipeline subscriptions. Disposing it stops the Active* views from following
    /// later changes.
    /// </summary>
    private readonly CompositeDisposable _disposables = [];

    public event PropertyChangedEventHandler? ProductionRunProductPropertyChanged;

    public event PropertyChangedEventHandler? ProductionRunSupplyPropertyChanged;

    public event PropertyChangedEventHandler? ProductionBatchPropertyChanged;

    public ObservableCollection<ProductionRunProductModel> ProductionRunProducts { get; } = [];

    public ObservableCollection<ProductionRunSupplyModel> ProductionRunSupplies { get; } = [];

    public ObservableCollection<ProductionBatchModel> ProductionBatches { get; } = [];

    /// <summary>
    /// The pipelines are built before SyncCollection fills the model collections. The entity's
    /// child collections are also made non-null before they are handed to SyncCollection.
    /// </summary>
    public ProductionRunModel(ProductionRun productionRun)
        : base(productionRun)
    {
        // Goes through the EggGrader setter rather than the field, so EggGraderId is set and
        // MaxConcurrentBatches is raised as well.
        if (productionRun.EggGrader != null)
            this.EggGrader = new EggGraderModel(productionRun.EggGrader);
        // The discard only forces the ??= assignment, so a null collection on the entity becomes
        // an empty list.
        _ = (productionRun.ProductionRunProducts ??= []);
        _ = (productionRun.ProductionRunSupplies ??= []);
        _ = (productionRun.ProductionBatches ??= []);

        // AutoRefresh re-runs the filter and sort when IsActive or StartDateTime changes on a
        // batch, not only when items are added or removed. Bind with 25 makes DynamicData reset
        // the bound view instead of applying changes one by one when a change set holds more than
        // 25 changes. The result is active batches, newest start first.
        _disposables.Add(ProductionBatches
            .ToObservableChangeSet()
            .AutoRefresh(b => b.IsActive)
            .AutoRefresh(b => b.StartDateTime)
            .Filter(a => a.IsActive)
            .Sort(SortExpressionComparer<ProductionBatchModel>.Descending(x => x.StartDateTime))
            .Bind(out _activeProductionBatches, 25)
            .Subscribe()
            );

        // Active products are ordered by StateSortOrder descending, and ties are ordered by
        // StartDate descending. GetLaneOutputs iterates this view, so its order is the product
        // order there before the final lane sort.
        _disposables.Add(ProductionRunProducts
            .ToObservableChangeSet()
            .AutoRefresh(b => b.IsActive)
            .AutoRefresh(b => b.StateSortOrder)
            .AutoRefresh(b => b.StartDate)
            .Filter(a => a.IsActive)
            .Sort(SortExpressionComparer<ProductionRunProductModel>.Descending(x => x.StateSortOrder).ThenByDescending(x => x.StartDate))
            .Bind(out _activeProductionRunProducts, 25)
            .Subscribe()
            );

        // Descending on a bool puts supplies with IsNext set before current ones, and each half is
        // ordered by SortOrder descending. GetSupplyForProduct returns the first match in this
        // order.
        _disposables.Add(ProductionRunSupplies
            .ToObservableChangeSet()
            .AutoRefresh(b => b.IsActive)
            .AutoRefresh(b => b.IsNext)
            .AutoRefresh(b => b.SortOrder)
            .Filter(a => a.IsActive)
            .Sort(SortExpressionComparer<ProductionRunSupplyModel>.Descending(x => x.IsNext).ThenByDescending(x => x.SortOrder))
            .Bind(out _activeProductionRunSupplies, 25)
            .Subscribe()
            );

        // One place syncs Entity.* => models at a time!
        this.SyncCollection(
            productionRun.ProductionBatches,
            this.ProductionBatches,
            e => new ProductionBatchModel(e, this),
            (sender, args) => this.ProductionBatchPropertyChanged?.Invoke(sender, args),
            (sender, args) =>
            {
                // CurrentProductionBatches is computed on every read, so this callback, which is
                // given only for batches, raises its change notification.
                OnPropertyChanged(nameof(CurrentProductionBatches));

            }
        );
        // Products get no extra callback, so no derived property of the run is raised from this
        // sync.
        this.SyncCollection(
            productionRun.ProductionRunProducts,
            this.ProductionRunProducts,
            e => new ProductionRunProductModel(e, this),
            (sender, args) => this.ProductionRunProductPropertyChanged?.Invoke(sender, args)
        );
        this.SyncCollection(
            productionRun.ProductionRunSupplies,
            this.ProductionRunSupplies,
            e => new ProductionRunSupplyModel(e, this),
            (sender, args) => this.ProductionRunSupplyPropertyChanged?.Invoke(sender, args),
            (sender, args) =>
            {
                // HasSupplies depends on the IsNext split of the supplies, so it is raised from
                // the supply sync. The name "EggProductionSystem" is passed as a literal string.
                this.OnPropertyChanged(nameof(ProductionRunModel.HasSupplies));
                this.OnPropertyChanged("EggProductionSystem");
            }
        );
    }
    /// <summary>
    /// Factory entry point required by IFactory. It is the same as calling the constructor.
    /// </summary>
    public static ProductionRunModel New(ProductionRun e) => new(e);

    /// <summary>
    /// Read-only. The id comes from the entity as loaded.
    /// </summary>
    public Guid? Id => this._entity.Id;

    public DateTime Date
    {
        get => this._entity.Date;
        // SetProperty receives the current entity value, the new value, the entity and a setter
        // lambda, so the entity is written through the lambda.
        set => SetProperty(this._entity.Date, value, this._entity, (u, n) => u.Date = n, "Date");
    }

    public DateTime StartDateTime
    {
        get => this._entity.StartDateTime;
        set => SetProperty(this._entity.StartDateTime, value, this._entity, (u, n) => u.StartDateTime = n, "StartDateTime");
    }

    public DateTime EndDateTime
    {
        get => this._entity.EndDateTime;
        set => SetProperty(this._entity.EndDateTime, value, this._entity, (u, n) => u.EndDateTime = n, "EndDateTime");
    }

    /// <summary>
    /// The foreign-key ids have private setters. They change only through the matching navigation
    /// setter below, which keeps each id equal to the navigation's Id, or null when it is cleared.
    /// </summary>
    public Guid? EggGraderId
    {
        get => this._entity.EggGraderId;
        private set => SetProperty(this._entity.EggGraderId, value, this._entity, (u, n) => u.EggGraderId = n, "EggGraderId");
    }

    public Guid? PackingCenterLocationId
    {
        get => this._entity.PackingCenterLocationId;
        private set => SetProperty(this._entity.PackingCenterLocationId, value, this._entity, (u, n) => u.PackingCenterLocationId = n, "PackingCenterLocationId");
    }

    public Guid? OriginLocationId
    {
        get => this._entity.OriginLocationId;
        private set => SetProperty(this._entity.OriginLocationId, value, this._entity, (u, n) => u.OriginLocationId = n, "OriginLocationId");
    }

    public Guid? DestinationLocationId
    {
        get => this._entity.DestinationLocationId;
        private set => SetProperty(this._entity.DestinationLocationId, value, this._entity, (u, n) => u.DestinationLocationId = n, "DestinationLocationId");
    }

    public Guid? ProductionRunStatusId
    {
        get => this._entity.ProductionRunStatusId;
        private set => SetProperty(this._entity.ProductionRunStatusId, value, this._entity, (u, n) => u.ProductionRunStatusId = n, "ProductionRunStatusId");
    }

    private EggGraderModel? _eggGrader;

    /// <summary>
    /// Keeps the wrapper model in _eggGrader while the entity stores the unwrapped entity from
    /// GetEntity, so the two must be set together here.
    /// </summary>
    public EggGraderModel? EggGrader
    {
        get => _eggGrader;
        set
        {
            _eggGrader = value;
            SetProperty(this._entity.EggGrader, value?.GetEntity(), this._entity, (u, n) => u.EggGrader = n, "EggGrader");
            this.EggGraderId = value?.Id;
            // MaxConcurrentBatches counts the grader's lane groups, so replacing or clearing the
            // grader changes it.
            OnPropertyChanged(nameof(MaxConcurrentBatches));
        }
    }

    /// <summary>
    /// The setters for PackingCenterLocation, OriginLocation, DestinationLocation and
    /// ProductionRunStatus write the navigation first and then its id. Assigning null clears both.
    /// </summary>
    public Location? PackingCenterLocation
    {
        get => this._entity.PackingCenterLocation;
        set
        {
            SetProperty(this._entity.PackingCenterLocation, value, this._entity, (u, n) => u.PackingCenterLocation = n, "PackingCenterLocation");
            this.PackingCenterLocationId = value?.Id;
        }
    }

    public Location? OriginLocation
    {
        get => this._entity.OriginLocation;
        set
        {
            SetProperty(this._entity.OriginLocation, value, this._entity, (u, n) => u.OriginLocation = n, "OriginLocation");
            this.OriginLocationId = value?.Id;
        }
    }

    public Location? DestinationLocation
    {
        get => this._entity.DestinationLocation;
        set
        {
            SetProperty(this._entity.DestinationLocation, value, this._entity, (u, n) => u.DestinationLocation = n, "DestinationLocation");
            this.DestinationLocationId = value?.Id;
        }
    }

    public ProductionRunStatus? ProductionRunStatus
    {
        get => this._entity.ProductionRunStatus;
        set
        {
            SetProperty(this._entity.ProductionRunStatus, value, this._entity, (u, n) => u.ProductionRunStatus = n, "ProductionRunStatus");
            this.ProductionRunStatusId = value?.Id;
        }
    }

    /// <summary>
    /// Returns a new list of batches with no EndDateTime, ignoring IsActive and in collection
    /// order. This differs from ActiveProductionBatches, which filters on IsActive and sorts.
    /// </summary>
    public List<ProductionBatchModel> CurrentProductionBatches => [.. this.ProductionBatches.Where(pb => pb.EndDateTime == null)];

    /// <summary>
    /// True as soon as any supply, active or not, has IsNext unset. Next-only supplies do not
    /// count.
    /// </summary>
    public bool HasSupplies => this.ProductionRunSupplies.Where(ps => !ps.IsNext).Any();

    /// <summary>
    /// Example: a grader with 3 lane groups gives 3, so IsMultiBatchPossible is true. With no
    /// grader the value is 0.
    /// </summary>
    public int MaxConcurrentBatches => this.EggGrader?.LaneGroups.Count ?? 0;

    /// <summary>
    /// Obter a lista de registros para LaneOutput com base nos itens de produção
    /// </summary>
    public List<LaneOutputDto> GetLaneOutputs()
    {
        // Precondition: at least one batch without an EndDateTime. Each product below must also
        // have its own current batch, or the method throws partway through.
        if (this.CurrentProductionBatches.Count == 0)
            throw new InvalidOperationException("Cannot get lane outputs for a production run without an active production batch.");

        var result = new List<LaneOutputDto>();
        foreach (var item in this.ActiveProductionRunProducts)
        {
            var activeProductionBatch = item.CurrentProductionBatch;
            if (activeProductionBatch is null)
                throw new InvalidOperationException("Cannot get lane output for a production run product without an active production batch.");

            foreach (var lane in item.Lanes)
            {
                // One DTO is emitted per lane of each active product. Example: a FreshEggQuantity
                // of 6 with packaging Quantity 10 gives 60. Without packaging the quantity stays
                // 6, and the product's own GTIN is used instead of the packaging's.
                decimal quantity = item.BOM.FreshEggQuantity;
                if (item.ProductPackaging != null)
                    quantity *= item.ProductPackaging.Quantity;

                // PackingCenterLocation and BestBeforeDate are dereferenced with the
                // null-forgiving operator. When either is missing, the call fails here instead of
                // producing a partial row.
                result.Add(new LaneOutputDto
                {
                    Lane = lane,
                    PackingCenterCode = this.PackingCenterLocation!.PackingCentreCode,
                    PackingCenterName = this.PackingCenterLocation!.Name,
                    ProductName = item.Product.Name,
                    Quantity = quantity,
                    EggGrade = item.Product.EggGrade.Name,
                    EggSize = ProductUtil.GetEggSizeCode(item.Product),
                    EggSizeDescription = ProductUtil.GetEggSizeDescription(item.Product),
                    LotCode = activeProductionBatch.BatchCode,
                    TradeLotCode = activeProductionBatch.TradeLotCode,
                    PackingDate = this.Date,
                    BestBeforeDate = item.BestBeforeDate!.Value,
                    Gtin = item.ProductPackaging == null ? item.Product.GTIN : item.ProductPackaging.GTIN
                });
            }
        }

        // OrderBy is stable, so rows that share a lane keep the active-product order they were
        // added in.
        return [.. result.OrderBy(x => x.Lane)];
    }

    public ReadOnlyObservableCollection<ProductionBatchModel> ActiveProductionBatches => _activeProductionBatches!;

    public ReadOnlyObservableCollection<ProductionRunProductModel> ActiveProductionRunProducts => _activeProductionRunProducts!;

    public ReadOnlyObservableCollection<ProductionRunSupplyModel> ActiveProductionRunSupplies => _activeProductionRunSupplies!;

    public ProductionRunSupplyModel? GetSupplyForProduct(ProductionRunProductModel productionRunProduct)
    {
        // Lanes are mapped to tracks through the grader. The first active supply sharing any track
        // wins, and in that view next supplies come before current ones.
        if (this.EggGrader == null)
            return null;

        var tracksSet = this.EggGrader.GetTracksForLanes(productionRunProduct.Lanes);
        foreach (var prs in this.ActiveProductionRunSupplies)
        {
            if (prs.Tracks.Any(tracksSet.Contains))
                return prs;
        }
        return null;
    }

    /// <summary>
    /// The two splits below run over all supplies, inactive ones included, and each returns a new
    /// list.
    /// </summary>
    public List<ProductionRunSupplyModel> GetCurrentProductionRunSupplies() => [.. this.ProductionRunSupplies.Where(prs => !prs.IsNext)];

    public List<ProductionRunSupplyModel> GetNextProductionRunSupplies() => [.. this.ProductionRunSupplies.Where(prs => prs.IsNext)];

    /// <summary>
    /// Prioriza os itens Em Espera atuais (não Próximo) de menor ordem; caso não haja nenhum, usa os itens Em Espera marcados como Próximo
    /// </summary>
    public ProductionRunSupplyModel? GetFirstWaitingSupply()
    {
        // Primeiro tenta itens atuais (não Próximo)
        var pool = ProductionRunSupplies.Where(prs => !prs.IsNext)
            .Where(prs => prs.ProductionRunSupplyStatus?.Code == "waiting");
        if (!pool.Any())
            pool = ProductionRunSupplies.Where(prs => prs.IsNext)
                .Where(prs => prs.ProductionRunSupplyStatus?.Code == "waiting");
        if (!pool.Any())
            return null;

        var minSortOrder = pool.Min(prs => prs.SortOrder);
        var candidatos = pool.Where(prs => prs.SortOrder == minSortOrder).ToList();

        if (!candidatos.Any())
            return null;

        return candidatos.First();
    }

    /// <summary>
    /// Retorna o primeiro fornecimento em espera da molhagem informada
    /// </summary>
    public ProductionRunSupplyModel? GetFirstWaitingSupplyForScope(
    IEnumerable<LaneGroup> groups,
    bool preferNonNext = true)
    {
        // Preferência estrita: primeiro olha os NÃO Next dentro do mesmo escopo
        var candidates = SuppliesInScope(groups).Where(s => !s.IsNext && s.ProductionRunSupplyStatus?.Code == "waiting");
        if (!candidates.Any())
            candidates = SuppliesInScope(groups).Where(s =>  s.IsNext && s.ProductionRunSupplyStatus?.Code == "waiting");

        // Garante ordenação estável quando todos já vêm do mesmo escopo
        return candidates
            .OrderBy(s => s.SortOrder)
            .FirstOrDefault();
    }

    /// <summary>
    /// Verifica se a produção possui configuração que pode ter multipla batelada ao mesmo tempo (multi-batch)
    /// </summary>
    public bool IsMultiBatchPossible => this.MaxConcurrentBatches > 1;

    /// <summary>
    /// Batches are taken from active supplies, both current and next, that share a track with the
    /// input. Duplicates are removed by batch Id, keeping the first in the active-supply view
    /// order.
    /// </summary>
    public List<ProductionBatchModel> GetActiveProductionBatchesForTracks(IEnumerable<int> tracks)
    {
        var trackSet = tracks.ToHashSet();

        return ActiveProductionRunSupplies
            .Where(s => s.ActiveProductionBatch != null)
            .Where(s => s.Tracks.Any(trackSet.Contains))
            .Select(s => s.ActiveProductionBatch!)
            .GroupBy(b => b.Id)
            .Select(g => g.First())
            .ToList();
    }

    /// <summary>
    /// Obtem o batch atual no escopo, com base no supply ativo
    /// Caso haja mais de um batch em execucao no mesmo escopo, eh um erro e serah lancada uma excecao
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public ProductionBatchModel? GetCurrentBatchForScope(IEnumerable<LaneGroup> groups)
    {
        // The scope is the union of tracks across all given groups, so one supply touching any of
        // them counts.
        var scope = groups.SelectMany(g => g.Tracks).ToHashSet();

        var batches = ActiveProductionRunSupplies
            .Where(s => !s.IsNext)
            .Where(s => s.ActiveProductionBatch != null)
            .Where(s => s.Tracks.Any(scope.Contains))
            .Select(s => s.ActiveProductionBatch!)
            .GroupBy(b => b.Id)
            .Select(g => g.First())
            .ToList();

        // Zero batches means nothing is running in the scope. Two or more distinct batches among
        // current active supplies breaks the one-batch-per-scope rule, so the method throws
        // instead of choosing one.
        return batches.Count switch
        {
            0 => null,
            1 => batches[0],
            _ => throw new InvalidOperationException(
                     "Inconsistent state: more than one active batch in the same scope.")
        };
    }

    public List<LaneGroup> GetLaneGroupsForTracks(IEnumerable<int> tracks)
    {
        // A group is returned when it shares at least one track with the input, in the grader's
        // LaneGroups order. Without a grader the result is empty.
        if (EggGrader == null) return [];
        var trackSet = tracks.ToHashSet();
        return [.. EggGrader.LaneGroups.Where(s => s.Tracks.Any(trackSet.Contains))];
    }
    private HashSet<int> ScopeTracks(IEnumerable<LaneGroup> groups) => [.. groups.SelectMany(g => g.Tracks)];
    /// <summary>
    /// Seleciona todos os fornecimentos (ProductionRunSupply) cujas pistas (Tracks) intersectam o escopo informado (uma molhada com várias pistas) OU (mais de uma molheda, com várias pistas)
    /// </summary>
    public IEnumerable<ProductionRunSupplyModel> SuppliesInScope(IEnumerable<LaneGroup> groups)
    {
        var scope = ScopeTracks(groups);
        // IsActive and IsNext are not checked here, so callers filter. The query is lazy and reads
        // the collection each time it is enumerated.
        return ProductionRunSupplies.Where(s => s.Tracks.Any(scope.Contains));
    }

    public List<EggProductionSystem> GetCurrentEggProductionSystemsForScope(IEnumerable<LaneGroup> groups)
    {
        // Only current supplies are used. Supplies without a system are skipped, and duplicates
        // are removed by Id, keeping the first seen in collection order.
        return this.SuppliesInScope(groups)
                .Where(s => !s.IsNext)
                .Select(s => s.EggProductionSystem)
                .Where(x => x is not null)
                .GroupBy(x => x!.Id)
                .Select(g => g.First()!)
                .ToList();
    }

    public List<EggProductionSystem> GetAllEggProductionSystems()
    {
        // Covers every supply, whether next, current or inactive, with duplicates removed by Id.
        return this.ProductionRunSupplies.Select(x => x.EggProductionSystem)
                .Where(x => x is not null)
                .DistinctBy(x => x!.Id)
                .ToList()!;
    }

    public List<EggProductionSystem> GetNextEggProductionSystemsForScope(IEnumerable<LaneGroup> groups)
    {
        return this.SuppliesInScope(groups)
                .Where(s => s.IsNext)
                .Select(s => s.EggProductionSystem)
                .Where(x => x is not null)
                .GroupBy(x => x!.Id)
                .Select(g => g.First()!)
                .ToList();
    }

    /// <summary>
    /// Example: input tracks {2} falling in one group with tracks 3, 1 and 2 gives "Grupo (Pistas
    /// 1,2,3)", using the group's tracks. Input {5, 1} spanning two groups gives "Multi-grupo
    /// (Pistas 1,5)", using the input tracks sorted.
    /// </summary>
    public string GetScopeGroupLabelForTracks(IEnumerable<int> tracks)
    {
        var groups = GetLaneGroupsForTracks(tracks);
        if (groups.Count == 0) return "Sem grupo";
        if (groups.Count == 1)
        {
            var g = groups[0];
            var tracksStr = string.Join(",", g.Tracks.OrderBy(x => x));
            return $"Grupo (Pistas {tracksStr})";
        }

        var tracksAll = string.Join(",", tracks.OrderBy(x => x));
        return $"Multi-grupo (Pistas {tracksAll})";
    }

    /// <summary>
    /// Produz uma lista de fornecimentos baseado nas lanes informadas, ambos atuais e próximos
    /// </summary>
    public IEnumerable<ProductionRunSupplyModel> GetSuppliesForLanes(IEnumerable<int> lanes)
    {
        if (this.EggGrader == null)
            return [];

        // The set only serves the emptiness check, which returns early without asking the grader.
        var laneSet = lanes.ToHashSet();
        if (laneSet.Count == 0)
            return [];

        var tracksSet = this.EggGrader.GetTracksForLanes(lanes);
        if (tracksSet.Count == 0)
            return [];

        // Supplies are deduplicated by Id and ordered by SortOrder ascending, for both current and
        // next supplies. The result is lazy, so later collection changes show up when it is
        // enumerated.
        return this.ProductionRunSupplies
            .Where(s => s.Tracks.Any(tracksSet.Contains))
            .GroupBy(s => s.Id)
            .Select(g => g.First())
            .OrderBy(s => s.SortOrder);
    }

    /// <summary>
    /// Same lane-to-track lookup as GetSuppliesForLanes, keeping only supplies that are not next.
    /// </summary>
    public IEnumerable<ProductionRunSupplyModel> GetCurrentSuppliesForLanes(IEnumerable<int> lanes)
            => GetSuppliesForLanes(lanes).Where(x => !x.IsNext);

    public ProductionRunSupplyModel? GetActiveSupplyForProduct(ProductionRunProductModel product)
    {
        if (this.EggGrader == null)
            return null;
        if (product.Lanes.Count == 0)
            return null;

        // 1. Todas as saídas usadas por este produto
        var productLanes = product.Lanes.ToHashSet();

        // 2. Pistas relacionadas a essas lanes (ponte lane -> track)
        var tracksSet = this.EggGrader.TrackLaneMappings
            .Where(kv => kv.Value.Any(productLanes.Contains))
            .Select(kv => kv.Key)
            .ToHashSet();

        if (tracksSet.Count == 0)
            return null;

        // 3. Grupos do grader que intersectam essas pistas
        var groups = GetLaneGroupsForTracks(tracksSet);
        if (groups.Count == 0)
            return null;

        // 4. Lista de listas de supplies ativos por grupo
        var suppliesPerGroup = groups
            .Select(g => SuppliesInScope([ g ])
                .Where(s => s.IsActive)
                .ToList())
            .ToList();

        // 5. Se algum grupo não tiver supply ativo, não há supply comum
        if (suppliesPerGroup.Any(list => list.Count == 0))
            return null;

        // 6. Descobrir um único supply comum a todos os grupos (por Id)
        var commonIds = suppliesPerGroup[0]
            .Select(s => s.Id).Where(id => id.HasValue).Select(id => id!.Value).ToHashSet();
        foreach (var list in suppliesPerGroup.Skip(1))
        {
            commonIds.IntersectWith(
                list.Select(s => s.Id).Where(id => id.HasValue).Select(id => id!.Value)
            );
            if (commonIds.Count == 0)
                return null;
        }

        if (commonIds.Count == 1)
        {
            var commonId = commonIds.Single();
            // The match is read from the active view, which holds the same IsActive supplies the
            // lists were built from.
            return this.ActiveProductionRunSupplies.First(s => s.Id == commonId);
        }

        // “mais de um supply comum” em todo o escopo
        throw new InvalidOperationException("Inconsistent state: more than one common active supply for product scopes.");
    }

    /// <summary>
    /// Obter uma lista de canais (0 a N) com os fornecimentos configurados para a molhada atual, na ordem em que os fornecimentos
    /// foram apontados na configuração
    /// </summary>
    /// <returns>Lista vazia quando o equipamento de produção não foi definido</returns>
    public List<SupplyChannel> GetSupplyChannels()
    {
        if (this.EggGrader == null)
            return [];

        // Only supplies that are not next are used, whether active or not. The position in the
        // returned list is the channel number, following ascending SortOrder.
        var supplies = this.GetCurrentProductionRunSupplies();

        return supplies
            .OrderBy(s => s.SortOrder)
            .Select(s =>
            {
                // A supply's tracks are widened to cover every track of the lane groups they
                // touch, and those tracks are then turned into the lanes that make up the channel.
                IReadOnlySet<int> tracks = this.EggGrader.ExpandTracksToLaneGroupScope(s.Tracks);
                IReadOnlySet<int> lanes = this.EggGrader.GetLanesForTracks(tracks);
                return new SupplyChannel(s, tracks, lanes);
            })
            .ToList();
    }
    public override void Dispose(bool disposing)
    {
        // Only the managed subscriptions are released, and only on an explicit dispose.
        if (!disposing)
            return;
            
        this._disposables.Dispose();
    }
}
