/*
 * Runs a shipping terminal screen that lists documents of type EX with open, closed and late
 * counts, and opens the dialogs used to work on them. The constructor subscribes to document and
 * lease change events, then starts a load that resolves the terminal's series and top-level
 * building, computes the counts, and fills the list. RefreshDocuments is the single path that
 * rebuilds Documents: it queries, narrows by search, marks leased documents as locked, and swaps
 * the rows in on the UI thread. A version counter discards results from refreshes that a newer one
 * has overtaken. Commands, property change hooks and scanned barcodes all lead back to that
 * refresh or to the detail dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Util;
using Shared.Interfaces;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Services;
using Shared.Ui.Interfaces;
using Shared.Util;
using Shared.Wpf.Interfaces;

namespace Shared.Client.Wpf.ViewModels
{
    /// <summary>
    /// Shipping terminal view model
    /// </summary>
    public partial class ShippingViewModel : ObservableObject, ITextInputHandler
    {
        #region Fields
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
        private readonly Client.Managers.SessionManager _sessionManager;

        /// <summary>
        /// Set by RefreshTerminal; the series is used as the series of documents created from an EC
        /// search.
        /// </summary>
        private Terminal _terminal;
        /// <summary>
        /// Holds the parent location when the terminal's location has one, otherwise the terminal's
        /// own location.
        /// </summary>
        private Location _terminalBuilding;
        private Series _terminalSeries;
        /// <summary>
        /// Incremented at the start of each RefreshDocuments call, so only the most recently
        /// started refresh may write to Documents.
        /// </summary>
        private int _refreshVersion;

        [ObservableProperty]
        private DateTime date = DateTime.Today;

        [ObservableProperty]
        private Customer selectedCustomer;

        [ObservableProperty]
        private string searchQuery = string.Empty;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(EditDocumentCommand))]
        private DocumentModel selectedDocument;

        [ObservableProperty]
        private ObservableCollection<DocumentModel> documents = new ObservableCollection<DocumentModel>();

        [ObservableProperty]
        private bool showClosed;

        [ObservableProperty]
        private int openCount;

        [ObservableProperty]
        private int closedCount;

        [ObservableProperty]
        private int lateCount;
        #endregion

        #region Constructors
        public ShippingViewModel(
            IDocumentService documentService,
            IDocumentLeaseStore documentLeaseStore,
            IDocumentStatusService documentStatusService,
            IDocumentTypeService documentTypeService,
            IEntityEventStore entityEventStore,
            ILocationService locationService,
            IMessageDialogService messageDialogService,
            IProductService productService,
            ISeriesService seriesService,
            Client.Managers.SessionManager sessionManager,
            ICustomerService customerService,
            ITerminalService terminalService,
            IUOMService uomService,
            IUIThreadHelper uiThreadHelper)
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
            // Changes to documents of other types are ignored; only EX documents trigger a reload.
            _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(evt =>
            {
                if (evt.Entity.DocumentTypeId == DocumentType.EXId)
                {
                    _ = RefreshDocuments();
                }
            });
            // Any lease change reloads, because the IsLocked flag on each row comes from the
            // active leases.
            _entityEventStore.RegisterHandler<EntityChangedEvent<DocumentLease>>(evt =>
            {
                _ = RefreshDocuments();
            });
            // Not awaited, so the constructor returns before data arrives; LoadDataAsync reports
            // its own failures.
            _ = LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            try
            {
                // The terminal lookups run first; an exception in either step skips the rest and
                // is shown as a dialog.
                await RefreshTerminal();
                await RefreshData();
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message,
                        "Erro - SupplierReceiptViewModel.LoadDataAsync");
            }
        }

        protected async Task RefreshTerminal()
        {
            // Each .Value throws when the session has no terminal id or the terminal lacks a
            // series or location, which LoadDataAsync then reports.
            this._terminal = await _terminalService
                .FindByIdAsync(this._sessionManager.TerminalId.Value);
            this._terminalSeries = await _seriesService
                .FindByIdAsync(this._terminal.SeriesId.Value);
            this._terminalBuilding = await _locationService
                .FindByIdAsync(this._terminal.LocationId.Value);
            // If current location has a ParentId then it is not a building, but a sub-building
            // Then get the parent Location Id
            if (this._terminalBuilding.ParentId != null)
                this._terminalBuilding = await _locationService.FindByIdAsync(this._terminalBuilding.ParentId.Value);
        }

        protected async Task RefreshData()
        {
            // WhenAll wraps a single task here, so this simply waits for the counts before the
            // list is reloaded.
            await Task.WhenAll(RefreshStats());
            await RefreshDocuments();
        }

        protected async Task RefreshStats()
        {
            // The open filter cuts off at today and the late filter at yesterday, with the same
            // status. An open document dated today counts only as open, while one dated yesterday
            // also counts as late.
            var openFilter = new DocumentFilter
            {
                DocumentTypeId = DocumentType.EXId,
                DocumentStatusIds = new List<Guid> { DocumentStatus.OpenId },
                MaxDate = DateTime.Today,
            };
            OpenCount = await _documentService.GetCountAsync(openFilter, false);
            // Closed and finished documents are counted only for today's date.
            var closedFilter = new DocumentFilter
            {
                DocumentTypeId = DocumentType.EXId,
                DocumentStatusIds = new List<Guid> { DocumentStatus.ClosedId, DocumentStatus.FinishedId },
                Date = DateTime.Today,
            };
            ClosedCount = await _documentService.GetCountAsync(closedFilter, false);
            var lateFilter = new DocumentFilter
            {
                DocumentTypeId = DocumentType.EXId,
                DocumentStatusIds = new List<Guid> { DocumentStatus.OpenId },
                MaxDate = DateTime.Today.AddDays(-1),
            };
            LateCount = await _documentService.GetCountAsync(lateFilter, false);
        }

        protected async Task RefreshDocuments()
        {
            var version = ++_refreshVersion;
            try
            {
                // With ShowClosed off, only open documents are listed; with it on, closed and
                // finished ones are added.
                var filter = new DocumentFilter
                {
                    DocumentTypeId = DocumentType.EXId,
                    DocumentStatusIds = this.ShowClosed
                            ? new List<Guid> { DocumentStatus.OpenId, DocumentStatus.ClosedId, DocumentStatus.FinishedId }
                            : new List<Guid> { DocumentStatus.OpenId },
                };
                var documents = await _documentService.GetAllAsync(filter,
                            Util.DocumentUtil.DocumentEXIncludes);
                if (!string.IsNullOrWhiteSpace(this.SearchQuery))
                {
                    // The search runs as a separate query with a page size of int.MaxValue. Its
                    // ids are kept in a set, and the status-filtered list is intersected with it.
                    var found = (await _documentService.GetPaginatedOfTypeAndSeriesAsync(DocumentType.EXId, null, 1, int.MaxValue, this.SearchQuery)).Items.Select(f => f.Id).ToHashSet();
                    documents = documents.Where(d => found.Contains(d.Id)).ToList();
                }
                // Rows are shown with the highest document number first.
                documents = documents.OrderByDescending(d => d.Number).ToList();
                var documentLeases = await _documentLeaseStore.GetActiveAsync();
                // Checked after the last await. If the query changed from "A" to "AB", the first
                // refresh sees version 2 on return and drops its stale result.
                if (version != _refreshVersion) return;
                this._uiThreadHelper.RunOnUIThread(() =>
                {
                    // Selection is restored by id. If the selected document is no longer listed,
                    // the selection becomes null. Only when nothing was selected does it fall back
                    // to the first row.
                    var currentSelectedDocumentId = this.SelectedDocument?.Id;
                    this.Documents.Clear();
                    foreach (var document in documents)
                    {
                        var documentModel = new DocumentModel(document);
                        // Set locked a document if it is already being handled
                        var documentLease = documentLeases.FirstOrDefault(dl => dl.DocumentId == document.Id.Value);
                        if (documentLease != null)
                            documentModel.IsLocked = true;
                        this.Documents.Add(documentModel);
                    }
                    this.SelectedDocument = currentSelectedDocumentId != null
                            ? this.Documents.FirstOrDefault(d => d.Id == currentSelectedDocumentId)
                            : this.Documents.FirstOrDefault();  // first row in grid
                });
            }
            catch (Exception ex)
            {
                // On failure the current rows are left as they were.
                _messageDialogService.Show(ex.Message,
                        "Erro - ShippingViewModel.RefreshDocuments");
            }
        }
        #endregion

        #region Commands
        [RelayCommand]
        private async Task Search()
        {
            // Not awaited, so the command finishes at once; errors are reported inside
            // RefreshDocuments.
            _ = RefreshDocuments();
        }

        [RelayCommand]
        private async Task ClearSearch()
        {
            // The generated setter calls OnSearchQueryChanged, which reloads the list. If the
            // query was already empty, no change is raised and no reload happens.
            this.SearchQuery = string.Empty;
        }

        [RelayCommand]
        private async Task ShowDocumentECSearchDialog()
        {
            var dlg = new Client.Wpf.TerminalDialogs.DocumentECSearchDialog();
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true with a chosen result
            // continues.
            if (result == true && dlg.Result != null)
            {
                // Fetch the origin document with all lines/artigo/uom includes
                var originDocument = await _documentService.FindByIdAsync(
                    dlg.Result.Id!.Value, Util.DocumentUtil.DocumentEXIncludes);
                var documentTypes = await _documentTypeService.GetAllAsync();
                // First throws when no document type has that code, and the exception leaves this
                // command unhandled.
                var documentType = documentTypes.First(d => d.Code == "RM");
                var document = new Document
                {
                    DocumentType = documentType,
                    Series = this._terminalSeries,
                    Date = DateTime.Today,
                    Customer = dlg.Result.Customer,
                    DeliveryCustomerAddress = dlg.Result.DeliveryCustomerAddress,
                    CustomerDocumentReference = dlg.Result.CustomerDocumentReference,
                    DocumentLines = originDocument?.DocumentLines?.Select(dl =>
                    {
                        dl.OriginDocumentId = originDocument!.Id;
                        dl.OriginDocumentLineId = dl.Id;
                        dl.OriginDocumentLineNumber = dl.LineNumber;
                        dl.OrderedQuantity = dl.Quantity;
                        dl.Quantity = 0;
                        dl.Id = null;       // null id means it's a new entity
                        // Clearing both ids detaches the line from the origin document so it is
                        // saved under the new one.
                        dl.DocumentId = null;
                        return dl;
                    }).ToList()
                };
                ShowDocumentDetailDialog(document);
            }
        }

        [RelayCommand]
        private void ShowFinishedProducts()
        {
            Client.Wpf.TerminalDialogs.ProductionStockMapDialog productionStockMapDialog =
                new(new ProductionStockMapViewModel(false));
            productionStockMapDialog.ShowDialog();
        }

        protected Document ShowDocumentDetailDialog(Document document = null)
        {
            // A new document has no id, so null is passed with the document itself; a call without
            // arguments opens an empty dialog.
            Client.Wpf.TerminalDialogs.DocumentEXDetailDialog docDlg =
                new(document?.Id, document);
            docDlg.ShowDialog();
            return null;
        }

        [RelayCommand(CanExecute = nameof(CanAddDocument))]
        protected async Task AddDocument()
        {
            var document = this.ShowDocumentDetailDialog();
            if (document == null)
            {
                return;
            }
            await RefreshDocuments();
        }

        /// <summary>
        /// Adding is never disabled.
        /// </summary>
        private bool CanAddDocument() => true;

        [RelayCommand]
        private async Task DocumentGridDoubleClick()
        {
            // Goes through EditDocument directly, so the CanExecute check is skipped; EditDocument
            // repeats the null guard itself.
            await EditDocument();
        }

        [RelayCommand(CanExecute = nameof(CanEditDocument))]
        public async Task EditDocument()
        {
            if (this.SelectedDocument == null)
            {
                return;
            }
            var document = this.ShowDocumentDetailDialog(this.SelectedDocument.GetEntity());
            if (document == null)
                return;
            await RefreshDocuments();
        }

        /// <summary>
        /// Re-evaluated whenever SelectedDocument changes, through NotifyCanExecuteChangedFor on
        /// that field.
        /// </summary>
        private bool CanEditDocument()
        {
            if (this.SelectedDocument == null)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Partial methods
        /// <summary>
        /// Each change starts a reload; quick successive edits are safe because only the newest
        /// refresh applies its result.
        /// </summary>
        partial void OnSearchQueryChanged(string oldValue, string newValue)
        {
            _ = RefreshDocuments();
        }

        /// <summary>
        /// Reloads with the wider or narrower status set chosen in RefreshDocuments.
        /// </summary>
        partial void OnShowClosedChanged(bool oldValue, bool newValue)
        {
            _ = RefreshDocuments();
        }
        #endregion
        /// <summary>
        /// Handles scanned text. It acts only when the part before the first dot equals EX,
        /// ignoring case: "ex.17" is looked up, while "EX17" (no dot) and "RM.17" are ignored. The
        /// whole trimmed text is used as the barcode, and an unknown barcode is ignored without a
        /// message. A null text throws at Trim.
        /// </summary>
        public async Task HandleTextInputAsync(string text)
        {
            string trimmed = text.Trim();
            if (string.IsNullOrWhiteSpace(trimmed))
            {
                return;
            }

            int dotIndex = trimmed.IndexOf('.');
            if (dotIndex < 0)
            {
                return;
            }

            string prefix = trimmed.Substring(0, dotIndex);
            if (!string.Equals(prefix, "EX", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Document document = await _documentService.FindByBarcodeAsync(trimmed);
            if (document == null)
            {
                return;
            }

            this.ShowDocumentDetailDialog(document);
        }
    }
}
