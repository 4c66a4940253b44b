/*
 * Collects an egg receipt (date, supplier document reference, supplier, destination location and
 * document lines) and saves it as a new document with a fixed status, type and series. The
 * constructor starts InitializeAsync without awaiting it. That method loads the "finished" status,
 * the "RM" document type and the first series, then reloads locations and suppliers on the UI
 * thread. The line commands change Items in memory through a detail dialog, and Save runs Validate
 * before turning Items into a new Document for the document service. Validate and Save read the
 * cached type and series, so they need initialization to have completed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;

namespace Shared.Client.Wpf.ViewModels;

public partial class EggReceiptViewModel : ObservableObject
{
    #region Constructor

    public EggReceiptViewModel(IDocumentService documentService,
                               IDocumentStatusService documentStatusService,
                               IDocumentTypeService documentTypeService,
                               ILocationService locationService,
                               IMessageDialogService messageDialogService,
                               IProductService productService,
                               ISeriesService seriesService,
                               ISupplierService supplierService,
                               ITerminalService terminalService,
                               IUOMService uomService,
                               IEntityEventStore entityEventStore,
                               IUIThreadHelper uiThreadHelper)
    {
        _documentService = documentService;
        _documentStatusService = documentStatusService;
        _documentTypeService = documentTypeService;
        _locationService = locationService;
        _messageDialogService = messageDialogService;
        _productService = productService;
        _seriesService = seriesService;
        _supplierService = supplierService;
        _terminalService = terminalService;
        _uomService = uomService;
        _entityEventStore = entityEventStore;
        _uiThreadHelper = uiThreadHelper;

        // The constructor returns before the lookups finish. Exceptions from loading are caught
        // inside InitializeAsync and shown as a message, so they never reach the caller.
        InitializeAsync();
    }

    #endregion

    #region Properties

    [ObservableProperty]
    private DateTime date = DateTime.Today;

    [ObservableProperty]
    private string supplierDocumentReference = string.Empty;

    [ObservableProperty]
    private ObservableCollection<Location> locations = [];

    [ObservableProperty]
    private ObservableCollection<Supplier> suppliers = [];

    [ObservableProperty]
    private Location? selectedLocation;

    [ObservableProperty]
    private Supplier? selectedSupplier;

    [ObservableProperty]
    public ObservableCollection<DocumentLine> items = [];

    /// <summary>
    /// A change of selection re-evaluates the edit and delete commands, so they can run only while
    /// a line is selected.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(EditLineCommand))]
    [NotifyCanExecuteChangedFor(nameof(DeleteLineCommand))]
    private DocumentLine? selectedItem;

    #endregion

    #region Services

    private readonly IDocumentService _documentService;
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductService _productService;
    private readonly ISeriesService _seriesService;
    private readonly ISupplierService _supplierService;
    private readonly ITerminalService _terminalService;
    private readonly IUOMService _uomService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly IEntityEventStore _entityEventStore;

    #endregion

    #region Members

    /// <summary>
    /// These cached lookups stay null until InitializeAsync has loaded them, and they are not
    /// reloaded afterwards.
    /// </summary>
    private List<DocumentStatus>? _documentStatuses;
    private DocumentStatus? _closedDocumentStatus;
    private DocumentType? _documentType;
    private Series? _series;

    #endregion

    #region Commands

    [RelayCommand]
    private void SupplierClear()
    {
        SelectedSupplier = null;
    }

    [RelayCommand]
    private void SupplierSearch()
    {
        // The search lists only active suppliers that supply eggs.
        SupplierSearchDialog supplierSearchDialog = new(new SupplierFilter { Active = true, SuppliesEggs = true }, false);
        var result = supplierSearchDialog.ShowDialog();

        // ShowDialog returns a nullable bool. Only an explicit true applies the result, so
        // cancelling keeps the current supplier.
        if (!result.HasValue || !result.Value)
        {
            return;
        }

        SelectedSupplier = supplierSearchDialog.Result;
    }

    #endregion

    #region Functions

    private async Task InitializeAsync()
    {
        try
        {
            _documentStatuses = await _documentStatusService.GetAllAsync();
            // First throws if no status has the code "finished". The catch below reports that case
            // like any other load failure.
            _closedDocumentStatus = _documentStatuses.First(ds => ds.Code == "finished");

            var documentTypes = await _documentTypeService.GetAllAsync();
            _documentType = documentTypes.First(d => d.Code == "RM");

            var series = await _seriesService.GetAllAsync();
            // Takes whichever series the service returns first.
            _series = series.First();

            // The lists are refreshed only after the lookups have loaded, so a lookup failure
            // skips the refresh.
            await RefreshDataAsync();
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - SupplierReceiptViewModel.LoadDataAsync");
        }
    }

    protected async Task RefreshDataAsync()
    {
        // Both reloads run concurrently, and each one runs its changes to the bound collections on
        // the UI thread.
        await Task.WhenAll(
            RefreshLocations(),
            RefreshSuppliers()
        );
    }

    protected async Task RefreshLocations()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var locations = await _locationService.GetAllAsync();

            // The selection is remembered by Id because the old instance is gone after Clear. It
            // is then matched against the reloaded objects: if the previous Id is missing from the
            // new list, the selection ends up null.
            Guid? selectedLocationId = null;

            if (SelectedLocation != null)
            {
                selectedLocationId = SelectedLocation.Id;
            }

            Locations.Clear();

            foreach (var location in locations)
            {
                Locations.Add(location);
            }

            SelectedLocation = null;

            if (selectedLocationId.HasValue)
            {
                SelectedLocation = locations.FirstOrDefault(p => p.Id == selectedLocationId.Value);
            }
        });
    }

    protected async Task RefreshSuppliers()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var suppliers = await _supplierService.GetAllAsync();

            // The same Id-based restore as for locations: a supplier chosen earlier stays selected
            // only if its Id is still returned.
            Guid? selectedSupplierId = null;

            if (SelectedSupplier != null)
            {
                selectedSupplierId = SelectedSupplier.Id;
            }

            Suppliers.Clear();

            foreach (var supplier in suppliers)
            {
                Suppliers.Add(supplier);
            }

            SelectedSupplier = null;

            if (selectedSupplierId.HasValue)
            {
                SelectedSupplier = suppliers.FirstOrDefault(p => p.Id == selectedSupplierId.Value);
            }
        });
    }

    [RelayCommand]
    public async Task AddLine()
    {
        // Opens the dialog on a blank line with an empty Document. Nothing is added unless the
        // dialog returns true with a non-null Result.
        DocumentLineDetailDialog documentLineDetailDialog = new(new Document(), new DocumentLine(), null, false);

        if (documentLineDetailDialog.ShowDialog() != true || documentLineDetailDialog.Result == null)
        {
            return;
        }

        Items.Add(documentLineDetailDialog.Result);
        // Only keeps the method awaitable for the generated async command; it does not wait for
        // anything.
        await Task.CompletedTask;
    }

    [RelayCommand(CanExecute = nameof(CanEditLine))]
    public async Task EditLine()
    {
        var item = SelectedItem;

        if (item == null)
        {
            return;
        }

        // The dialog edits a clone, so changes made before a cancel never touch the item that is
        // bound in Items.
        DocumentLineDetailDialog documentLineDetailDialog = new(new Document(), item.GetClone(), null, false);

        if (documentLineDetailDialog.ShowDialog() != true || documentLineDetailDialog.Result == null)
        {
            return;
        }

        // Replaces the original entry at its current index with the edited copy, which keeps its
        // position in the list.
        Items[Items.IndexOf(item)] = documentLineDetailDialog.Result;
        await Task.CompletedTask;
    }

    public bool CanEditLine()
    {
        return SelectedItem != null;
    }

    [RelayCommand(CanExecute = nameof(CanDeleteLine))]
    public async Task DeleteLine()
    {
        var item = SelectedItem;

        if (item == null)
        {
            return;
        }

        // The line is removed only when the user confirms with OK.
        var result = _messageDialogService.Show("Tem a certeza que quer apagar esta linha?", "Confirmação", MessageDialogButton.OKCancel, MessageDialogIcon.Question);

        if (result != MessageDialogResult.OK)
        {
            return;
        }

        Items.Remove(item);
         await Task.CompletedTask;
    }

    public bool CanDeleteLine()
    {
        return SelectedItem != null;
    }

    /// <summary>
    /// Checks run in order and stop at the first failure, showing one message and returning false.
    /// </summary>
    private async Task<bool> Validate()
    {
        if (string.IsNullOrWhiteSpace(SupplierDocumentReference))
        {
            _messageDialogService.Show("Documento Fornecedor inválido ou vazio", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }

        if (SelectedSupplier == null)
        {
            _messageDialogService.Show("Fornecedor inválido ou vazio", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }

        if (SelectedLocation == null)
        {
            _messageDialogService.Show("Local de Destino inválido ou vazio", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }

        if (Items.Count == 0)
        {
            _messageDialogService.Show("Sem linhas", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }

        // Fetches the latest date for the same document type and series. If no document exists
        // yet, the date check is skipped.
        var lastDate = await _documentService.GetLastDateAsync(_documentType!.Id, _series!.Id);

        if (lastDate.HasValue)
        {
            // Only the date parts are compared: a receipt dated the same day as the last document
            // passes, and one a day earlier fails.
            if (Date.Date < lastDate.Value.Date)
            {
                _messageDialogService.Show("Data inferior à data do último documento", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Error);
                return false;
            }
        }

        return true;
    }

    [RelayCommand]
    public async Task Save()
    {
        if (!await Validate())
        {
            return;
        }

        // The document is created directly in the closed status, with type and series from the
        // cached lookups.
        Document document = new()
        {
            DocumentTypeId = _documentType!.Id,
            DocumentStatusId = _closedDocumentStatus!.Id,
            SeriesId = _series!.Id,
            Date = Date,
            SupplierDocumentReference = SupplierDocumentReference,
            SupplierId = SelectedSupplier?.Id,
            DestinationLocationId = SelectedLocation!.Id,
        };

        // Lines are rebuilt with only product, UOM and quantity, and numbered from 1 in Items
        // order, so three items get 1, 2 and 3. Each item is expected to carry a Product and UOM
        // set by the dialog.
        document.DocumentLines = [];
        var lineNumber = 1;

        foreach (var item in Items)
        {
            DocumentLine documentLine = new()
            {
                LineNumber = lineNumber,
                ProductId = item.Product!.Id,
                UOMId = item.UOM!.Id,
                Quantity = item.Quantity,
            };

            document.DocumentLines.Add(documentLine);
            lineNumber++;
        }

        // The saved document returned by the service replaces the local one. The form's fields and
        // Items are left as they were after the success message.
        document = await _documentService.SaveDocumentAsync(document);
        _messageDialogService.Show("Documento criado", "Sucesso");
    }

    #endregion
}
