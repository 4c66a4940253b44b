/*
 * Shows a supplier receipt screen: a list of open RM documents, with counts for the header,
 * search, barcode input, and dialogs to create, edit or inspect documents. The constructor
 * subscribes to document and lease change events and starts loading without waiting for it.
 * Loading first resolves the terminal, its series and its building, then the counts, then the
 * list. Every list reload goes through RefreshDocuments, which uses a version counter so that only
 * the newest of several overlapping reloads updates the bound collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Managers;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Extensions;
using Shared.Interfaces;
using Shared.Services;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using Shared.Wpf.Interfaces;

namespace Shared.Client.Wpf.ViewModels;

public partial class SupplierReceiptViewModel : ObservableObject, ITextInputHandler
{
    private readonly IDocumentService _documentService;
    private readonly IDocumentLeaseStore _documentLeaseStore;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly ISeriesService _seriesService;
    private readonly ICustomerService _customerService;
    private readonly ITerminalService _terminalService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly IUOMService _uomService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly SessionManager _sessionManager;
    /// <summary>
    /// Bumped by each RefreshDocuments call, so a call can tell whether a newer reload has started
    /// while it was awaiting.
    /// </summary>
    private int _refreshVersion;
    public SupplierReceiptViewModel(
        IDocumentService documentService,
        IDocumentLeaseStore documentLeaseStore,
        IDocumentTypeService documentTypeService,
        IEntityEventStore entityEventStore,
        ILocationService locationService,
        IMessageDialogService messageDialogService,
        IProductService productService,
        ISeriesService seriesService,
        SessionManager sessionManager,
        ICustomerService customerService,
        ITerminalService terminalService,
        IUOMService uomService,
        IUIThreadHelper uiThreadHelper
    )
    {
        _documentService = documentService;
        _documentLeaseStore = documentLeaseStore;
        _documentTypeService = documentTypeService;
        _entityEventStore = entityEventStore;
        _locationService = locationService;
        _messageDialogService = messageDialogService;
        _seriesService = seriesService;
        _sessionManager = sessionManager;
        _customerService = customerService;
        _terminalService = terminalService;
        _uomService = uomService;
        _uiThreadHelper = uiThreadHelper;

        // Only document changes of the RM type reload the list; any lease change reloads it,
        // because leases drive the lock flag on each row.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>((evt) =>
        {
            if (evt.Entity.DocumentTypeId == DocumentType.RMId) { RefreshDocuments(); }
        });

        _entityEventStore.RegisterHandler<EntityChangedEvent<DocumentLease>>((evt) =>
        {
            RefreshDocuments();
        });

        // Not awaited: the constructor returns at once, and any failure during loading is reported
        // by the catch in LoadDataAsync.
        LoadDataAsync();
    }

    #region properties

    /// <summary>
    /// Filled by RefreshTerminal; the series is given to new documents built in DocumentRFSearch.
    /// </summary>
    private Terminal? _terminal;
    private Location? _terminalBuilding;
    private Series? _terminalSeries;


    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(EditDocumentCommand))]
    private DocumentModel? selectedDocument;

    [ObservableProperty]
    private DateTime date = DateTime.Today;

    [ObservableProperty]
    private int openCount;

    [ObservableProperty]
    private int closedCount;

    [ObservableProperty]
    private int openRFCount;

    [ObservableProperty]
    private string searchQuery = string.Empty;

    [ObservableProperty]
    private ObservableCollection<DocumentModel> documents = [];

    /// <summary>
    /// Every change to the search text starts a reload. Overlapping reloads are resolved by the
    /// version check in RefreshDocuments.
    /// </summary>
    partial void OnSearchQueryChanged(string oldValue, string newValue)
    {
        RefreshDocuments();
    }

    #endregion

    #region methods

    private async Task LoadDataAsync()
    {
        try
        {
            await RefreshTerminal();
            await RefreshData();
        }
        catch (System.Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - SupplierReceiptViewModel.LoadDataAsync", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// The session terminal id and the terminal's series and location ids must all be set; reading
    /// Value on an empty one throws, and LoadDataAsync shows that error in a dialog. If the
    /// terminal's location has a parent, that parent is kept as the building, and only one level is
    /// climbed.
    /// </summary>
    protected async Task RefreshTerminal()
    {
        _terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId!.Value);
        _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId!.Value);
        _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId!.Value);
        if (_terminalBuilding.ParentId.HasValue)
        {
            _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId.Value);
        }
    }

    /// <summary>
    /// Counts are loaded before the list, one step after the other.
    /// </summary>
    protected async Task RefreshData()
    {
        await Task.WhenAll(RefreshStats());
        await RefreshDocuments();
    }

    protected async Task RefreshStats()
    {
        // Open RM documents dated up to today.
        DocumentFilter openFilter = new()
        {
            DocumentTypeId = DocumentType.RMId,
            DocumentStatusIds = [DocumentStatus.OpenId],
            MaxDate = DateTime.Today,
        };
        OpenCount = await _documentService.GetCountAsync(openFilter);

        // Closed or finished RM documents dated today only.
        DocumentFilter closedFilter = new()
        {
            DocumentTypeId = DocumentType.RMId,
            DocumentStatusIds = [DocumentStatus.ClosedId, DocumentStatus.FinishedId],
            Date = DateTime.Today,
        };
        ClosedCount = await _documentService.GetCountAsync(closedFilter);

        // Open RF documents with no date bound.
        DocumentFilter openRFFilter = new()
        {
            DocumentTypeId = DocumentType.RFId,
            DocumentStatusIds = [DocumentStatus.OpenId],
        };
        OpenRFCount = await _documentService.GetCountAsync(openRFFilter);
    }

    protected async Task RefreshDocuments()
    {
        // Example: call A gets version 1, and call B starts during A's awaits and gets version 2.
        // When A resumes, 1 != 2, so A returns without touching the list and only B's results are
        // shown.
        var version = ++_refreshVersion;
        try
        {
            DocumentFilter documentFilter = new()
            {
                DocumentTypeId = DocumentType.RMId,
                DocumentStatusIds = [DocumentStatus.OpenId],
            };


            var docs = await _documentService.GetAllAsync(documentFilter, DocumentUtil.DocumentRMIncludes);
            if (!string.IsNullOrWhiteSpace(SearchQuery))
            {
                // The search returns matching RM ids in a single page of size int.MaxValue. The
                // open documents are then kept only where their id is in that set, which
                // intersects the open filter with the text search.
                var found = (await _documentService.GetPaginatedOfTypeAndSeriesAsync(DocumentType.RMId, null, 1, int.MaxValue, SearchQuery)).Items.Select(f => f.Id).ToHashSet();
                docs = docs.Where(d => found.Contains(d.Id)).ToList();
            }
            docs = docs.OrderByDescending(d => d.Number).ToList();

            var documentLeases = await _documentLeaseStore.GetActiveAsync();
            // Checked after the last await, so a stale result can never clear or refill the
            // collection.
            if (version != _refreshVersion) return;

            _uiThreadHelper.RunOnUIThread(delegate ()
            {
                // The selection is restored by id after the rebuild. With no previous selection
                // the first row is chosen. If the previously selected document is no longer in the
                // list, FirstOrDefault gives null and the selection is cleared.
                Guid? selectedDocumentId = SelectedDocument?.Id;
                Documents.Clear();
                foreach (Document document in docs)
                {
                    DocumentModel documentModel = new(document);
                    DocumentLease? lease = documentLeases.FirstOrDefault((DocumentLease dl) => dl.DocumentId == document.Id!.Value);
                    // A row is locked when any active lease points at its document.
                    if (lease != null)
                    {
                        documentModel.IsLocked = true;
                    }

                    Documents.Add(documentModel);
                }

                SelectedDocument = selectedDocumentId == null
                    ? Documents.FirstOrDefault()
                    : Documents.FirstOrDefault((DocumentModel d) => d.Id == selectedDocumentId);
            });
        }
        catch (System.Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - SupplierReceiptViewModel.RefreshDocuments", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    #endregion

    #region actions

    [RelayCommand]
    private async Task Search()
    {
        RefreshDocuments();
    }

    [RelayCommand]
    private async Task ClearSearch()
    {
        // This raises OnSearchQueryChanged and so reloads the list, but only when the text was not
        // already empty.
        SearchQuery = string.Empty;
    }

    [RelayCommand]
    private async Task DocumentRFSearch()
    {
        DocumentRFSearchDialog dialog = new(null);
        bool? result = dialog.ShowDialog();
        // The new document is built only when the dialog left a selected result.
        if (result.HasValue && dialog.Result != null)
        {
            Document? originDocument = await _documentService.FindByIdAsync(
                dialog.Result.Id!.Value,
                DocumentUtil.DocumentRMIncludes
            );

            // Throws when no document type has code RM.
            DocumentType documentType = (await _documentTypeService.GetAllAsync()).First(d => d.Code == "RM");
            var document = new Document
            {
                DocumentType = documentType,
                Series = _terminalSeries,
                Date = DateTime.Today,
                Supplier = dialog.Result.Supplier,

                DocumentLines = originDocument?.DocumentLines?.Select(delegate (DocumentLine dl)
                {
                    dl.OriginDocumentId = originDocument.Id;
                    dl.OriginDocumentLineId = dl.Id;
                    dl.OriginDocumentLineNumber = dl.LineNumber;
                    dl.OrderedQuantity = dl.Quantity;
                    dl.Quantity = 0;

                    dl.Id = null;
                    dl.DocumentId = null;
                    return dl;
                }).ToList(),
            };

            ShowDocumentDetailDialog(document);
        }

        return;
    }

    [RelayCommand]
    private async Task StockMap()
    {
        ProductStockOverviewDialog dialog = new(new ProductStockOverviewViewModel(false, null, null));
        dialog.ShowDialog();
    }

    /// <summary>
    /// Passes the document's id, which is null for a new document, along with the entity itself to
    /// the modal detail dialog, and blocks until that dialog closes. It returns null.
    /// </summary>
    protected Document? ShowDocumentDetailDialog(Document? document = null)
    {
        DocumentRMDetailDialog dialog = new(document?.Id, document);
        dialog.ShowDialog();
        return null;
    }

    [RelayCommand(CanExecute = "CanAddDocument")]
    protected async Task AddDocument()
    {
        Document? document = ShowDocumentDetailDialog();
        if (document == null)
        {
            return;
        }

        await RefreshDocuments();
    }

    private bool CanAddDocument()
    {
        return true;
    }

    [RelayCommand]
    private async Task DocumentGridDoubleClick()
    {
        await EditDocument();
    }


    [RelayCommand(CanExecute = "CanEditDocument")]
    public async Task EditDocument()
    {
        if (SelectedDocument == null)
        {
            return;
        }

        // The entity comes from the selected row; CanEditDocument stops the command while nothing
        // is selected.
        Document? document = ShowDocumentDetailDialog(SelectedDocument.GetEntity());
        if (document == null)
        {
            return;
        }

        await RefreshDocuments();
    }

    private bool CanEditDocument()
    {
        // Re-evaluated whenever SelectedDocument changes, through NotifyCanExecuteChangedFor.
        if (SelectedDocument == null)
        {
            return false;
        }

        return true;
    }

    #endregion

    public async Task HandleTextInputAsync(string text)
    {
        // Handles text from the terminal's text input, such as a scanned code. The part before the
        // first dot must be RM in any letter case: "rm.123" passes, while "RF.5" and "RM" with no
        // dot are ignored. The whole trimmed code is then used for the barcode lookup.
        var code = text.Trim();
        if (string.IsNullOrWhiteSpace(code)) return;

        var splitIndex = code.IndexOf('.');
        if (splitIndex < 0) return;

        string prefix = code[..splitIndex];
        if (!string.Equals(prefix, "RM", StringComparison.OrdinalIgnoreCase)) return;

        var document = await _documentService.FindByBarcodeAsync(code);
        // An unknown barcode is ignored without any message.
        if (document == null) return;

        ShowDocumentDetailDialog(document);
    }
}
