/*
 * Backs a dialog that edits one product entry of a production run: its product, its packaging, its
 * best-before date and the grader lanes it runs on. The constructor builds selectable lanes from
 * the grader's lane mappings, snapshots the starting packaging and lane set, then starts loading
 * product types and production states in the background. Change notifications from the lanes and
 * from the edited model feed the derived flags and the Save command's enabled state. Closing is
 * signalled through RequestClose with a saved flag, the model and a start flag; Cancel and load
 * failures pass false and null.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;

namespace Shared.Client.Wpf.ViewModels;

public partial class ProductionProductDetailViewModel : ObservableObject {
    private readonly EggGraderModel _eggGrader;
    private readonly IReadOnlyList<SupplyChannel> _supplyChannels;
    private readonly List<int> _activeLanes;
    private readonly List<Guid> _excludedProductIds;

    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductTypeService _productTypeService;
    private readonly IProductionStateService _productionStateService;

    private List<ProductionState> _productionStates;
    private ProductType _packagedEggProductType;

    /// <summary>
    /// Arguments are (saved, model, isStart); SaveCore passes true with the model, while Cancel and
    /// load failures pass false, null, false.
    /// </summary>
    public event Action<bool, ProductionRunProductModel?, bool>? RequestClose;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(Gtin))] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private ProductionRunProductModel productionRunProductModel;
    [ObservableProperty] private Guid? originalPackagingId;
    [ObservableProperty] private HashSet<int> originalLanes = new();
    [ObservableProperty] private ObservableCollection<SelectableLane> lanes = new();

    // UI helpers
    public bool IsNew => ProductionRunProductModel.ProductionState?.Code == "draft";
    public bool IsRunning => ProductionRunProductModel.ProductionState?.Code == "inProgress";

    // Derived properties
    public Guid? SelectedPackagingId => ProductionRunProductModel?.ProductPackaging?.Id;
    /// <summary>
    /// Compares against the packaging Id captured at construction, so returning to the original
    /// packaging clears the flag.
    /// </summary>
    public bool PackagingChanged => OriginalPackagingId != SelectedPackagingId;

    /// <summary>
    /// Builds a new set on every read from the lanes' current IsSelected flags.
    /// </summary>
    public HashSet<int> SelectedLanes => Lanes.Where(l => l.IsSelected).Select(l => l.LaneNum).ToHashSet();
    public bool LanesChanged => !OriginalLanes.SetEquals(SelectedLanes);

    /// <summary>
    /// For an existing entry, packaging and lanes lock each other: once the lane set differs from
    /// the original, packaging is locked, and once packaging differs, lanes are locked; a draft can
    /// change both.
    /// </summary>
    public bool CanEditPackaging => IsNew || !LanesChanged;
    public bool CanEditLanes => IsNew || !PackagingChanged;

    public class SelectableLane : ObservableObject {
        public required int LaneNum { get; set; }
        public required bool IsSelected { get => field; set => SetProperty(ref field, value); }
        public required bool IsActive { get => field; set => SetProperty(ref field, value); }
    }

    /// <summary>
    /// Empty when either the product or its packaging is missing, so the field blanks as soon as
    /// the product is cleared.
    /// </summary>
    public string Gtin {
        get {
            if (ProductionRunProductModel.Product is null) return string.Empty;
            if (ProductionRunProductModel.ProductPackaging is null) return string.Empty;
            return ProductionRunProductModel.ProductPackaging.GTIN;
        }
    }

    public ProductionProductDetailViewModel(EggGrader eggGrader,
                                            IReadOnlyList<SupplyChannel> supplyChannels,
                                            List<int> activeLanes,
                                            List<Guid> excludedProductIds,
                                            ProductionRunProductModel productionRunProductModel) {
        _eggGrader = new EggGraderModel(eggGrader);
        _supplyChannels = supplyChannels;
        _activeLanes = activeLanes;
        _excludedProductIds = excludedProductIds;

        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
        _productionStateService = ServiceLocator.GetRequiredService<IProductionStateService>();

        // A new entry with exactly one supply channel gets a best-before date of that channel's
        // lay date plus 28 days; with several channels the date is set only when a product is
        // chosen.
        if (!productionRunProductModel.Id.HasValue && supplyChannels.Count == 1)
            productionRunProductModel.BestBeforeDate = supplyChannels.First().LayDate.AddDays(28);

        // Subscribed before the lanes are added, so each lane added below also gets its IsSelected
        // handler attached.
        Lanes.CollectionChanged += Lanes_CollectionChanged;

        // The lane count is the smaller of the grader's NumLanes and the highest lane number in
        // its mappings, e.g. NumLanes 8 and highest mapped lane 6 gives lanes 1 to 6. The mappings
        // must hold at least one lane, because Max throws on an empty sequence.
        int numLanes = _eggGrader.ZoneLaneMappings.Values.SelectMany(v => v).Max();
        int n = Math.Min(_eggGrader.NumLanes, numLanes);
        for (int i = 1; i <= n; i++) {
            Lanes.Add(new SelectableLane() {
                LaneNum = i,
                IsSelected = productionRunProductModel.Lanes.Contains(i),
                IsActive = _activeLanes.Contains(i)
            });
        }

        // These snapshots must be taken after the lanes are built, since OriginalLanes is copied
        // from the current selection.
        OriginalPackagingId = productionRunProductModel.ProductPackaging?.Id;
        OriginalLanes = SelectedLanes;

        // Reset before the model is assigned, so the best-before date set above does not count as
        // an edit and Save starts disabled.
        productionRunProductModel.IsChanged = false;
        // Assigning runs OnProductionRunProductModelChanged, which subscribes to the model's own
        // change events.
        ProductionRunProductModel = productionRunProductModel;

        InitializeAsync();
    }

    /// <summary>
    /// Any load error, including a missing packaged-egg product type, is shown in a message and the
    /// dialog is asked to close without saving.
    /// </summary>
    private async Task InitializeAsync() {
        try {
            await LoadDataAsync();
        } catch (Exception ex) {
            _messageDialogService.Show("Erro ao inicializar: " + ex.Message, "", MessageDialogButton.OK, MessageDialogIcon.Error);
            RequestClose?.Invoke(false, null, false);
        }
    }

    private void Lanes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
        OnPropertyChanged(nameof(SelectedLanes));
        OnPropertyChanged(nameof(LanesChanged));
        OnPropertyChanged(nameof(CanEditPackaging));
        SaveCommand.NotifyCanExecuteChanged();

        // Subscribe / unsubscribe to individual lane selection changes
        if (e.NewItems != null)
            foreach (SelectableLane lane in e.NewItems)
                lane.PropertyChanged += SelectableLane_PropertyChanged;

        if (e.OldItems != null)
            foreach (SelectableLane lane in e.OldItems)
                lane.PropertyChanged -= SelectableLane_PropertyChanged;
    }

    /// <summary>
    /// Every lane property change re-evaluates Save; only IsSelected changes alter the lane-derived
    /// flags.
    /// </summary>
    private void SelectableLane_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
        SaveCommand.NotifyCanExecuteChanged();
        if (e.PropertyName == nameof(SelectableLane.IsSelected)) {
            OnPropertyChanged(nameof(SelectedLanes));
            OnPropertyChanged(nameof(LanesChanged));
            OnPropertyChanged(nameof(CanEditPackaging));
        }
    }

    /// <summary>
    /// Unsubscribes the previous model so a replaced model cannot keep driving this view model.
    /// </summary>
    partial void OnProductionRunProductModelChanged(ProductionRunProductModel? oldValue, ProductionRunProductModel newValue) {
        if (oldValue is not null)
            oldValue.PropertyChanged -= ProductionRunProductModel_PropertyChanged;
        newValue.PropertyChanged += ProductionRunProductModel_PropertyChanged;

        SaveCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(IsNew));
        OnPropertyChanged(nameof(IsRunning));
        OnPropertyChanged(nameof(CanEditPackaging));
        OnPropertyChanged(nameof(CanEditLanes));
    }

    private void ProductionRunProductModel_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
        if (e.PropertyName == nameof(ProductionRunProductModel.IsChanged))
            SaveCommand.NotifyCanExecuteChanged();

        // Choosing a product resets the BOM and packaging to the product's first entries, or to
        // null when it has none or the product was cleared.
        if (e.PropertyName == nameof(ProductionRunProductModel.Product)) {
            ProductionRunProductModel.BOM = ProductionRunProductModel.Product?.BOMs?.FirstOrDefault();
            ProductionRunProductModel.ProductPackaging = ProductionRunProductModel.Product?.ProductPackagings?.FirstOrDefault();

            // With several supply channels, the date comes from the channel whose production
            // system matches the product. For example, a channel laid on the 1st gives a
            // best-before date of the 29th; if no channel matches, the date is left unchanged.
            if (_supplyChannels.Count > 1 && ProductionRunProductModel.Product is not null) {
                SupplyChannel? supplyChannel = _supplyChannels.FirstOrDefault(x =>
                    x.ProductionRunSupply.EggProductionSystem.Id == ProductionRunProductModel.Product.EggProductionSystemId);
                if (supplyChannel is not null)
                    ProductionRunProductModel.BestBeforeDate = supplyChannel.LayDate.AddDays(28);
            }

            OnPropertyChanged(nameof(Gtin));
        }

        if (e.PropertyName == nameof(ProductionRunProductModel.ProductPackaging)) {
            OnPropertyChanged(nameof(Gtin));
            OnPropertyChanged(nameof(PackagingChanged));
            OnPropertyChanged(nameof(CanEditLanes));
        }
    }

    async Task LoadDataAsync() {
        List<ProductType> productTypes = await _productTypeService.GetAllAsync(null, false);
        // First throws when no product type has this code; InitializeAsync catches that.
        _packagedEggProductType = productTypes.First(pt => pt.Code == "packagedegg");

        _productionStates = await _productionStateService.GetAllAsync(null, false);
    }

    [RelayCommand]
    private void Cancel() => RequestClose?.Invoke(false, null, false);

    [RelayCommand]
    protected void ProductClear() => ProductionRunProductModel.Product = null;

    [RelayCommand]
    protected void ProductSearch() {
        // Limits the search to the production systems of this run's supply channels; with no
        // channels the filter is left open.
        List<Guid> eggProductionSystemIds = _supplyChannels.Select(x => x.ProductionRunSupply.EggProductionSystem.Id!.Value).ToList();

        ProductFilter filter = new() {
            ProductTypeIds = new List<Guid> { _packagedEggProductType.Id!.Value },
            EggProductionSystemIds = eggProductionSystemIds.Count > 0 ? eggProductionSystemIds : null,
            HasBOM = true,
            HasProductPackaging = true
        };

        ProductSearchDialog dialog = new ProductSearchDialog(filter, ProductUtil.ProductionRunIncludes, false);
        bool? result = dialog.ShowDialog();
        // The && binds tighter, so the method returns when the dialog reports false or when
        // nothing was picked; a dialog result of null with a picked product still goes on.
        if (result.HasValue && result.Value is false || dialog.Result is null)
            return;

        Product product = dialog.Result;
        // Re-picking the product this entry already holds is allowed even if it appears in the
        // excluded list; any other excluded product is rejected.
        if (product.Id != ProductionRunProductModel.Product?.Id && _excludedProductIds.Contains(product.Id!.Value)) {
            _messageDialogService.Show("Produto já existe na produção", "Erro validação",
                MessageDialogButton.OK, MessageDialogIcon.Error);
            return;
        }
        ProductionRunProductModel.Product = product;
    }

    /// <summary>
    /// Checks run in order and stop at the first failure with a message. Lanes are required only
    /// when isStart is true.
    /// </summary>
    private bool Validate(bool isStart) {
        if (ProductionRunProductModel.Product is null) {
            _messageDialogService.Show("Produto vazio ou inválido", "Erro validação",
                MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        if (ProductionRunProductModel.BOM is null) {
            _messageDialogService.Show("Ficha Técnica vazia ou inválida", "Erro validação",
                MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        if (ProductionRunProductModel.ProductPackaging is null) {
            _messageDialogService.Show("Embalagem vazia ou inválida", "Erro validação",
                MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        if (isStart && !Lanes.Any(l => l.IsSelected)) {
            _messageDialogService.Show("Nenhuma linha selecionada", "Erro validação",
                MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        return true;
    }

    private void SaveCore(bool isStart = false) {
        // Selected lanes are copied into the model before validation, so the model keeps the
        // current selection even when validation fails and the dialog stays open.
        List<int> selectedLanes = Lanes.Where(l => l.IsSelected).Select(l => l.LaneNum).ToList();
        ProductionRunProductModel.Lanes.Clear();
        foreach (int laneNum in selectedLanes)
            ProductionRunProductModel.Lanes.Add(laneNum);

        ProductionRunProductModel.GetEntity();
        if (!Validate(isStart)) return;

        RequestClose?.Invoke(true, ProductionRunProductModel, isStart);
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void Save() => SaveCore();

    /// <summary>
    /// Save is enabled when either the model reports an edit or the lane selection differs from the
    /// original set.
    /// </summary>
    private bool CanSave() {
        if (!ProductionRunProductModel.IsChanged && !LanesChanged) return false;
        return true;
    }
}
