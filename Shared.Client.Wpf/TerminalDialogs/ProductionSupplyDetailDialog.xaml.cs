/*
 * Presents a modal dialog for editing a production run supply: its infeed type, lay date, egg
 * producer and the grader tracks it feeds, shown as zones of paired tracks. The constructor
 * resolves services, binds the dialog to itself and starts an initialization that fills the infeed
 * type list and zone groups from the grader. Once initialization has run, changing the infeed type
 * clears the producer. The producer search and lay date picker commands open other dialogs whose
 * choices are written back to the model. Save validates the input, rewrites the model's tracks
 * from the selected zones and exposes the model through Result.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.ViewModels;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Wpf.Components;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Shared.Client.Wpf.TerminalDialogs;

[ObservableObject]
public partial class ProductionSupplyDetailDialog : TerminalDialog
{

    private readonly IDocumentService _documentService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly IEggProducerService _eggProducerService;
    private readonly ILocationService _locationService;
    private readonly ILotTypeService _lotTypeService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;

    private readonly EggGrader _eggGrader;
    private readonly EggProductionSystem? _eggProductionSystem;

    private List<DocumentType> _documentTypes = [];
    private List<LotType> _lotTypes = [];

    /// <summary>
    /// Assigned only by Save, to the same instance held in ProductionRunSupplyModel; after Cancel
    /// it keeps its default null.
    /// </summary>
    public ProductionRunSupplyModel Result;

    /// <summary>
    /// Holds the caller's instance directly, not a copy, so changes made in the dialog, such as the
    /// producer reset in the property-changed handler, stay on that instance even when the dialog
    /// is cancelled.
    /// </summary>
    [ObservableProperty]
    private ProductionRunSupplyModel productionRunSupplyModel;

    #region Properties

    /// <summary>
    /// Together with MaxLayDate this bounds lay dates to the 28 days before today up to today,
    /// computed once when the dialog is created.
    /// </summary>
    [ObservableProperty]
    private DateTime minLayDate = DateTime.Today.AddDays(-28);

    [ObservableProperty]
    private DateTime maxLayDate = DateTime.Today;

    [ObservableProperty]
    private List<string> zones = [];

    [ObservableProperty]
    private List<InfeedType> infeedTypes = [];

    /// <summary>
    /// Each entry wraps a group of one or two tracks; the selection flag lives on the
    /// SelectableItem wrapper, not on the group.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SelectableItem<ZoneGroupViewModel>> zoneGroups = [];

    #endregion

    public ProductionSupplyDetailDialog(ProductionRunSupplyModel productionRunSupplyModel, EggGrader eggGrader, EggProductionSystem? eggProductionSystem = null)
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _eggProducerService = ServiceLocator.GetRequiredService<IEggProducerService>();
        _locationService = ServiceLocator.GetRequiredService<ILocationService>();
        _lotTypeService = ServiceLocator.GetRequiredService<ILotTypeService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        _eggGrader = eggGrader;
        _eggProductionSystem = eggProductionSystem;

        ProductionRunSupplyModel = productionRunSupplyModel;
        InitializeComponent();
        DataContext = this;

        // Removing a handler that was never added does nothing, so this is harmless if
        // initialization failed before subscribing.
        Closed += (_, _) => ProductionRunSupplyModel.PropertyChanged -= ProductionRunSupplyModel_PropertyChanged;
        // Called without await, so the constructor returns at the first await and the infeed types
        // and zone groups are filled in afterwards.
        InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        try
        {
            _lotTypes = await _lotTypeService.GetAllAsync();
            _documentTypes = await _documentTypeService.GetAllAsync();

            List<InfeedType> allInfeedTypes = InfeedType.List();

            // A grader without an accumulator offers only the Loader infeed type.
            if (_eggGrader.HasAccumulator)
            {
                InfeedTypes = allInfeedTypes;
            }
            else
            {
                InfeedTypes = allInfeedTypes.Where(x => x.Code == InfeedTypeCode.Loader).ToList();
            }



            // Tracks are paired in steps of two; with NumTracks 5 the groups are [1,2], [3,4] and
            // [5]. With NumTracks 0 no groups exist, and Validate then always fails on the zone
            // check.
            for (int i = 1; i <= _eggGrader.NumTracks; i += 2)
            {
                int trackA = i;
                int trackB = i + 1;

                // Se o segundo elemento existe e é válido, cria o grupo com os dois elementos
                if (trackB <= _eggGrader.NumTracks)
                {
                    ZoneGroups.Add(new(new ZoneGroupViewModel([trackA, trackB])));
                }
                else // Caso contrário, cria o grupo com apenas um elemento
                {
                    ZoneGroups.Add(new(new ZoneGroupViewModel([trackA])));
                }
            }

            // Update IsSelected based on the selectedzones
            foreach (var zoneGroup in ZoneGroups)
            {
                // A group is preselected if any of its tracks is already in the model; model
                // tracks [3] select group [3,4], and Save would then write back both 3 and 4.
                bool isSelected = false;

                foreach (int track in zoneGroup.Item.Tracks)
                {
                    if (ProductionRunSupplyModel.Tracks.Contains(track))
                    {
                        isSelected = true;
                        break;
                    }
                }

                zoneGroup.IsSelected = isSelected;
            }

            // Subscribing last means the handler does not run during setup, and it is never
            // attached if any earlier step throws.
            ProductionRunSupplyModel.PropertyChanged += ProductionRunSupplyModel_PropertyChanged;
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - ProductionSupplyDetailDialog.InitializeAsync");
        }
    }

    private void ProductionRunSupplyModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Both branches clear the producer; only Accumulator also resets the lay date to today.
        // These assignments raise PropertyChanged for other property names, so the handler does
        // not recurse.
        if (e.PropertyName == nameof(ProductionRunSupplyModel.InfeedType))
        {

            if (ProductionRunSupplyModel.InfeedType?.Code == InfeedTypeCode.Accumulator)
            {
                ProductionRunSupplyModel.EggProducer = null;
                ProductionRunSupplyModel.LayDate = DateTime.Today;
            }
            else
            {
                ProductionRunSupplyModel.EggProducer = null;
            }
        }
    }

    [RelayCommand]
    private void ShowStockMap()
    {
        ProductionStockMapViewModel vm = new(false, _eggProductionSystem);
        ProductionStockMapDialog stockMapDialog = new(vm);
        stockMapDialog.ShowDialog();
    }

    [RelayCommand]
    private async Task EggProducerSearch()
    {
        // Loader searches producers limited only by production system; Accumulator also restricts
        // the search by producer type and location. A null or other infeed type does nothing.
        if (
            ProductionRunSupplyModel.InfeedType?.Code == InfeedTypeCode.Loader
            )
        {
            EggProducerSearchDialog selectionDialog = new(_eggProductionSystem?.Id, null, null);

            if (selectionDialog.ShowDialog() == true && selectionDialog.Result != null)
            {
                // Attach the selected EggProducer to the ProductionRunSupplyModel
                ProductionRunSupplyModel.EggProducer = selectionDialog.Result;
            }
        }
        else if (ProductionRunSupplyModel.InfeedType?.Code == InfeedTypeCode.Accumulator)
        {
            // A null LayingHouses list counts as empty, and houses without a LocationId are
            // skipped.
            IEnumerable<EggGraderLayingHouse> layingHouses = (_eggGrader.LayingHouses ?? [])
                .Where(x => x.LocationId.HasValue);

            List<Guid> locationIds = layingHouses.Select(x => x.LocationId!.Value).ToList();

            if (locationIds.Count <= 0)
            {
                List<Location> loc = await _locationService.GetAllAsync();
            }

            EggProducerSearchDialog selectionDialog = new (
                _eggProductionSystem?.Id, 
                EggProducerTypeCode.AccumulatorDirect,
                locationIds
            );

            // The current producer is kept unless the search dialog returns true with a non-null
            // result.
            if (selectionDialog.ShowDialog() == true && selectionDialog.Result != null)
            {
                // Attach the selected EggProducer to the ProductionRunSupplyModel
                ProductionRunSupplyModel.EggProducer = selectionDialog.Result;
            }
        }
    }

    [RelayCommand]
    private void EggProducerClear()
    {
        ProductionRunSupplyModel.EggProducer = null;
    }

    [RelayCommand]
    private void OpenPicker(OpenPickerContext context)
    {
        // Returning here leaves context.Cancel unset, so for a missing or Accumulator infeed type
        // the control opens its own picker.
        if (ProductionRunSupplyModel.InfeedType == null)
        {
            return;
        }

        if (ProductionRunSupplyModel.InfeedType.Code == InfeedTypeCode.Accumulator)
        {
            return;
        }

        // Important: We handle the opening manually, so tell the Control to do nothing.
        context.Cancel = true;

        // Opens the stock map with true as its first argument, filtered by the model's production
        // system and current producer, so a stock entry can be chosen for its lay date.
        ProductionStockMapViewModel vm = new(
            true,
            ProductionRunSupplyModel.EggProductionSystem,
            ProductionRunSupplyModel.EggProducer
        );

        ProductionStockMapDialog selectionDialog = new(vm);

        if (selectionDialog.ShowDialog().HasValue && selectionDialog.Result != null)
        {
            // Call UIThread here because of edit button in data grid.
            _uiThreadHelper.RunOnUIThread(
                () => ProductionRunSupplyModel.LayDate = selectionDialog.Result.LayDate
            );
        }
    }

    /// <summary>
    /// Flattens the tracks of selected groups in group order; with [1,2] and [5] selected and [3,4]
    /// not, the result is [1,2,5].
    /// </summary>
    private List<int> GetSelectedTracks()
    {
        List<int> selectedTracks = [];
        foreach (SelectableItem<ZoneGroupViewModel> zg in ZoneGroups)
        {

            if (zg.IsSelected)
            {
                foreach (int track in zg.Item.Tracks)
                {
                    selectedTracks.Add(track);
                }
            }
        }
        return selectedTracks;
    }

    /// <summary>
    /// Checks run in order and only the first failure is shown before returning false. A LayDate
    /// equal to DateTime.MinValue counts as empty, and a producer is required only for the
    /// Accumulator infeed type.
    /// </summary>
    private bool Validate()
    {
        if (ProductionRunSupplyModel.InfeedType == null)
        {
            _messageDialogService.Show("Método de Introdução inválido ou vazio", "Erro Validação",
              MessageDialogButton.OK, MessageDialogIcon.Warn);
            return false;
        }
        else if (ProductionRunSupplyModel.LayDate == DateTime.MinValue)
        {
            _messageDialogService.Show("Data de Postura inválida ou vazia", "Erro Validação",
              MessageDialogButton.OK, MessageDialogIcon.Warn);
            return false;
        }
        else if (!ZoneGroups.Any(zg => zg.IsSelected))
        {
            _messageDialogService.Show("Necessário selecionar pelo menos uma zona", "Erro Validação",
              MessageDialogButton.OK, MessageDialogIcon.Warn);
            return false;
        }
        else if (ProductionRunSupplyModel.InfeedType.Code == InfeedTypeCode.Accumulator && ProductionRunSupplyModel.EggProducer == null)
        {
            _messageDialogService.Show("Proveniencia inválida ou vazia", "Erro Validação",
              MessageDialogButton.OK, MessageDialogIcon.Warn);
            return false;
        }

        List<int> tracksSelected = GetSelectedTracks();

        return true;
    }



    [RelayCommand]
    private void Save()
    {
        if (!Validate())
        {
            return;
        }

        List<int> selectedTracks = GetSelectedTracks();

        // The existing Tracks collection is cleared and refilled rather than replaced, so any
        // holder of that collection sees the new tracks.
        ProductionRunSupplyModel.Tracks.Clear();
        foreach (int st in selectedTracks)
        {
            ProductionRunSupplyModel.Tracks.Add(st);
        }

        // Result is assigned before DialogResult so a caller checking Result once ShowDialog
        // returns finds the saved model.
        Result = ProductionRunSupplyModel;
        DialogResult = true;
    }

    [RelayCommand]
    private void Cancel()
    {
        // Result stays unset here, although changes already made to the shared model instance
        // remain.
        DialogResult = false;
    }
}
