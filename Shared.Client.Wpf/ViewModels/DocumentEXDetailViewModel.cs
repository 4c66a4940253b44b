/*
 * Runs a WPF detail screen for documents whose type code is "EX". It loads lookup data, then
 * creates, duplicates or loads one document into a DocumentModel. The user edits lines through a
 * dialog, through origin documents or by barcode scan, and the document is saved through
 * IDocumentService. The constructor resolves every service from ServiceLocator, subscribes to
 * entity events and starts InitializeAsync without awaiting it. InitializeAsync runs RefreshData
 * before PrepareNewDocument or LoadDocumentAsync, because those read the EX type, the terminal and
 * the status list that RefreshData fills. Each path that replaces DocumentModel reattaches
 * DocumentModel_PropertyChanged and calls RefreshVisibilities, and every successful Save reloads
 * the document from the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Transactions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Client.Services;
using Shared.Common.Enums;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Common.Validators;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;
using Shared.Wpf.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Common;



namespace Shared.Client.Wpf.ViewModels
{
    public partial class DocumentEXDetailViewModel : ObservableObject, ITextInputHandler
    {
        private readonly BarcodeProcessor _barcodeProcessor;
        private readonly ICarrierService _carrierService;
        private readonly IDocumentService _documentService;
        private readonly DocumentPrintingService _documentPrintingService;
        private readonly IDocumentLeaseStore _documentLeaseStore;
        private readonly IDocumentStatusService _documentStatusService;
        private readonly IDocumentTypeService _documentTypeService;
        private readonly IDocumentTypeDocumentStatusMappingService _documentTypeDocumentStatusMappingService;
        private readonly IEggProductionSystemService _eggProductionSystemService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly IHandlingUnitService _handlingUnitService;
        private readonly IHandlingUnitTypeService _handlingUnitTypeService;
        private readonly IInventoryService _inventoryService;
        private readonly ILocationService _locationService;
        private readonly ILogger<DocumentEXDetailViewModel> _logger;
        private readonly ILotTypeService _lotTypeService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IProductService _productService;
        private readonly IProductTypeService _productTypeService;
        private readonly SessionManager _sessionManager;
        private readonly ISeriesService _seriesService;
        private readonly ITerminalService _terminalService;
        private readonly IToastManager _toastManager;
        private readonly IUIThreadHelper _uiThreadHelper;
        private readonly IUOMService _uomService;

        /// <summary>
        /// Checked in Validate against the cloned entity before any save; a failed result's Reason
        /// is shown to the user and the save stops.
        /// </summary>
        private readonly DocumentValidator _documentValidator = new DocumentValidator();

        /// <summary>
        /// Set by RefreshData to the document type coded "EX". The title, the status list, the
        /// initial status and the First/Next/Previous/Last navigation all read it, so it must be
        /// loaded before any of them run.
        /// </summary>
        private DocumentType _exDocumentType;
        /// <summary>
        /// Every document type to status mapping. GetInitialDocumentStatus uses it to find the
        /// starting status of new documents, and LoadDocumentAsync uses it to decide IsClosed from
        /// the mapping's IsFinal flag.
        /// </summary>
        private List<DocumentTypeDocumentStatusMapping> _documentTypeDocumentStatusMappings = new();
        /// <summary>
        /// Pallet handling unit type, resolved once in RefreshData; PackLines stamps its Id on each
        /// pallet it creates.
        /// </summary>
        private HandlingUnitType _palletHandlingUnitType;
        /// <summary>
        /// Terminal of the current session, set in RefreshTerminal; its printer, report and copy
        /// settings feed both print commands.
        /// </summary>
        private Terminal _terminal;
        /// <summary>
        /// The terminal location's parent if it has one, otherwise the terminal location itself;
        /// RefreshOriginLocations only offers stocked locations directly under it.
        /// </summary>
        private Location _terminalBuilding;
        /// <summary>
        /// The terminal's series; PrepareNewDocument picks the matching instance from Series as the
        /// default for new documents.
        /// </summary>
        private Series _terminalSeries;
        private List<HandlingUnitType> _handlingUnitTypes = new();
        /// <summary>
        /// All terminals, used only to turn a lease's TerminalId into a display name for LeasedBy.
        /// </summary>
        private List<Terminal> _terminals = new();
        /// <summary>
        /// All lot types, read by CreateLotForProduct to pick "rawegg" or "custom".
        /// </summary>
        private List<LotType> _lotTypes = new();
        public Window Window { get; set; }

        /// <summary>
        /// A saved document shows the EX type description followed by its barcode. An unsaved one
        /// gets the "Criar" prefix instead. NotifyPropertyChangedFor on DocumentModel refreshes it
        /// whenever the model is replaced.
        /// </summary>
        public string DocumentTitle
        {
            get
            {
                if (DocumentModel.Id.HasValue)
                    return _exDocumentType?.Description + " " + DocumentModel.Barcode;
                else
                    return "Criar " + _exDocumentType?.Description;
            }
        }

        /// <summary>
        /// True once the document has been saved and has an Id; re-raised through
        /// NotifyPropertyChangedFor when DocumentModel is replaced.
        /// </summary>
        public bool IsEditMode => DocumentModel.Id.HasValue;

        /// <summary>
        /// Computed from the status code, so it raises no change by itself; RefreshVisibilities
        /// raises it after each load, preparation or duplication.
        /// </summary>
        public bool IsConfirmButtonVisible
        {
            get
            {
                return DocumentModel.DocumentStatus?.Code == "open" ||
                       DocumentModel.DocumentStatus?.Code == "draft";
            }
        }

        /// <summary>
        /// Same status rule as the confirm button, but also requires a saved document, so a new
        /// draft shows no cancel-document button.
        /// </summary>
        public bool IsCancelDocumentButtonVisible
        {
            get
            {
                return DocumentModel.Id.HasValue &&
                       (DocumentModel.DocumentStatus?.Code == "open" ||
                        DocumentModel.DocumentStatus?.Code == "draft");
            }
        }

        /// <summary>
        /// Raised by the Cancel command and when initialization fails, so a listener can close the
        /// screen.
        /// </summary>
        public event Action RequestClose;

        /// <summary>
        /// Replacing the whole model re-evaluates every listed command and raises IsEditMode and
        /// DocumentTitle. Edits made inside the same model do not, which is why
        /// DocumentModel_PropertyChanged re-evaluates SaveCommand on its own.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(DuplicateCommand), nameof(DeleteCommand), nameof(SaveCommand), nameof(SaveAndFinishCommand), nameof(CancelDocumentCommand), nameof(PrintDocumentCommand), nameof(PrintPalletLabelsCommand))]
        [NotifyPropertyChangedFor(nameof(IsEditMode), nameof(DocumentTitle))]
        DocumentModel documentModel = new DocumentModel();

        /// <summary>
        /// Destination handling units of the loaded document, plus pallets added by PackLines that
        /// have no Id yet; a copy is passed to the line dialog.
        /// </summary>
        [ObservableProperty] private ObservableCollection<HandlingUnit> handlingUnits = new ObservableCollection<HandlingUnit>();

        [ObservableProperty] private ObservableCollection<DocumentStatus> documentStatuses = new ObservableCollection<DocumentStatus>();

        [ObservableProperty] public ObservableCollection<Location> originLocations = new ObservableCollection<Location>();

        [ObservableProperty] public List<UOM> uoms = new List<UOM>();

        [ObservableProperty] public List<Series> series = new List<Series>();

        [ObservableProperty] public List<Carrier> carriers = new List<Carrier>();

        /// <summary>
        /// Changing the selection re-evaluates the remove, edit and pack commands, so the remove
        /// and edit buttons follow whether a line is selected.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(RemoveLineCommand), nameof(EditLineCommand), nameof(PackLinesCommand))]
        public DocumentLineModel selectedLine;

        [ObservableProperty] private Document originDocument;

        /// <summary>
        /// Display text derived from SourceDocuments; it is rewritten on every change to that
        /// collection and is never set directly.
        /// </summary>
        [ObservableProperty] private string sourceDocumentString = string.Empty;
        /// <summary>
        /// Origin documents whose lines were copied into this document. OriginDocumentSearch adds
        /// to it, RemoveLine and OriginDocumentClear shrink it, and LoadDocumentAsync rebuilds it
        /// from the lines' OriginDocumentId values.
        /// </summary>
        private ObservableCollection<Document> SourceDocuments = new ObservableCollection<Document>();

        /// <summary>
        /// True when the loaded document's status maps to a final status; it is passed to the line
        /// detail dialog, and new or duplicated documents reset it to false.
        /// </summary>
        [ObservableProperty] private bool isClosed = false;

        [ObservableProperty] public bool isProductPackaginColumnVisible;

        /// <summary>
        /// Set from the lease store on each load. Document update events only trigger a reload
        /// while this is true, and LeasedBy names the leasing terminal.
        /// </summary>
        [ObservableProperty] public bool isLeased = false;
        [ObservableProperty] public string leasedBy = string.Empty;

        /// <summary>
        /// With a documentId the document is loaded; without one, the given document, or a fresh
        /// default one, is prepared as new. Services come from ServiceLocator, so this can be built
        /// without a container-aware caller.
        /// </summary>
        public DocumentEXDetailViewModel(Guid? documentId = null, Document document = null)
        {
            _barcodeProcessor = ServiceLocator.GetRequiredService<BarcodeProcessor>();
            _carrierService = ServiceLocator.GetRequiredService<ICarrierService>();
            _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
            _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
            _documentLeaseStore = ServiceLocator.GetRequiredService<IDocumentLeaseStore>();
            _documentStatusService = ServiceLocator.GetRequiredService<IDocumentStatusService>();
            _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
            _documentTypeDocumentStatusMappingService = ServiceLocator.GetRequiredService<IDocumentTypeDocumentStatusMappingService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _handlingUnitService = ServiceLocator.GetRequiredService<IHandlingUnitService>();
            _eggProductionSystemService = ServiceLocator.GetRequiredService<IEggProductionSystemService>();
            _handlingUnitTypeService = ServiceLocator.GetRequiredService<IHandlingUnitTypeService>();
            _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
            _locationService = ServiceLocator.GetRequiredService<ILocationService>();
            _logger = ServiceLocator.GetRequiredService<ILogger<DocumentEXDetailViewModel>>();
            _lotTypeService = ServiceLocator.GetRequiredService<ILotTypeService>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
            _productService = ServiceLocator.GetRequiredService<IProductService>();
            _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
            _seriesService = ServiceLocator.GetRequiredService<ISeriesService>();
            _sessionManager = ServiceLocator.GetRequiredService<SessionManager>();
            _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
            _toastManager = ServiceLocator.GetRequiredService<IToastManager>();
            _uomService = ServiceLocator.GetRequiredService<IUOMService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

            _entityEventStore.RegisterHandler<EntityChangedEvent<DocumentLease>>((evt) =>
            {
                if (DocumentModel.Id == null)
                {
                    return;
                }
            });

            // Reloads the shown document when an update for the same saved document is published,
            // but only while it is leased. The reload is marshalled to the UI thread because
            // LoadDocumentAsync replaces bound collections and the model.
            _entityEventStore.RegisterHandler<EntityUpdatedEvent<Document>>(async (evt) =>
            {
                if(DocumentModel.Id == null)
                {
                    return;
                }

                if(DocumentModel.Id != evt.Entity.Id)
                {
                    return;
                }

                if(!IsLeased)
                {
                    return;
                }

                await _uiThreadHelper.RunOnUIThreadAsync(async () => { await LoadDocumentAsync(DocumentModel.Id.Value); });
            });

            // Keeps SourceDocumentString in step with every add, remove or clear on
            // SourceDocuments.
            SourceDocuments.CollectionChanged += SourceDocuments_CollectionChanged;

            // Not awaited, so the constructor returns at once; InitializeAsync catches its own
            // failures, reports them and raises RequestClose.
            _ = InitializeAsync(documentId, document);
        }

        private void SourceDocuments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Joins barcodes in collection order, for example two origin documents with barcodes
            // A1 and B2 give "A1, B2", and an empty collection gives an empty string.
            SourceDocumentString = string.Join(", ", SourceDocuments.Select(d => d.Barcode));
        }

        /// <summary>
        /// The barcode processor is initialized first, then all lookup data is loaded. Only then is
        /// the new document prepared or the existing one loaded, since both read lists that
        /// RefreshData fills.
        /// </summary>
        private async Task InitializeAsync(Guid? documentId, Document document = null)
        {
            try
            {
                await _barcodeProcessor.InitializeAsync();
                await RefreshData();

                if (!documentId.HasValue)
                {
                    PrepareNewDocument(document);
                }
                else
                {
                    await LoadDocumentAsync(documentId.Value);
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a missing EX type, a session without a terminal or a
                // document that is not found, is logged and shown, and then the screen asks to
                // close.
                _logger.LogError(ex, "DocumentRMDetailVM.InitializeAsync");
                _messageDialogService.Show(ex.Message, "Erro interno", MessageDialogButton.OK, MessageDialogIcon.Stop);
                RequestClose?.Invoke();
            }
        }

        /// <summary>
        /// The order matters. _exDocumentType must exist before RefreshDocumentStatuses, and
        /// RefreshTerminal must set _terminalBuilding before RefreshOriginLocations runs. First
        /// throws if no type is coded "EX" or no pallet handling unit type exists.
        /// </summary>
        protected async Task RefreshData()
        {
            var docTypes = await _documentTypeService.GetAllAsync();
            _exDocumentType = docTypes.First(t => t.Code == "EX");

            _documentTypeDocumentStatusMappings = await _documentTypeDocumentStatusMappingService.GetAllAsync();

            var handlingUnitTypes = await _handlingUnitTypeService.GetAllAsync();
            _palletHandlingUnitType = handlingUnitTypes.First(hut => hut.Code == HandlingUnitType.PalletCode);

            _terminals = await _terminalService.GetAllAsync();
            _lotTypes = await _lotTypeService.GetAllAsync();

            await RefreshDocumentStatuses();
            await RefreshTerminal();

            // These four do not depend on each other, so they run concurrently; each one applies
            // its collection changes on the UI thread.
            await Task.WhenAll(
                RefreshCarriersAsync(),
                RefreshOriginLocations(),
                RefreshSeries(),
                RefreshUOMs());
        }

        /// <summary>
        /// Fills DocumentStatuses with the statuses mapped to the EX type, ordered by SortOrder,
        /// and skips mappings whose status was not loaded. The collection is cleared and refilled
        /// in place so bindings keep the same instance.
        /// </summary>
        protected async Task RefreshDocumentStatuses()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                var includes = new string[] { nameof(Document.DocumentStatus) };
                var documentTypeDocumentStatusMapping =
                    (await _documentTypeDocumentStatusMappingService.GetByDocumentTypeIdAsync(_exDocumentType.Id.Value, includes))
                        .OrderBy(dsm => dsm.SortOrder)
                        .Where(dsm => dsm.DocumentStatus != null)
                        .Select(dsm => dsm.DocumentStatus)
                        .ToList();

                DocumentStatuses.Clear();
                foreach (var ds in documentTypeDocumentStatusMapping)
                    DocumentStatuses.Add(ds);
            });
        }

        /// <summary>
        /// Resolves the session terminal, its series and its building. Each .Value throws if the
        /// session has no terminal, or if the terminal has no series or no location. Only one
        /// parent level is followed: a terminal at a dock inside a warehouse uses the warehouse.
        /// </summary>
        protected async Task RefreshTerminal()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                _terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId.Value);
                _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId.Value);
                _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId.Value);
                if (_terminalBuilding.ParentId.HasValue)
                    _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId.Value);
            });
        }

        /// <summary>
        /// Carriers are fetched off the UI thread and then copied into the bound list on the UI
        /// thread.
        /// </summary>
        protected async Task RefreshCarriersAsync()
        {
            var carriers = await _carrierService.GetAllAsync(null);
            _uiThreadHelper.RunOnUIThread(() =>
            {
                Carriers.Clear();
                foreach (var carrier in carriers)
                {
                    Carriers.Add(carrier);
                }
            });
        }

        /// <summary>
        /// Remembers the selected series Id, clears the selection, refills the list and reselects
        /// the matching new instance. The selection then refers to an object in Series, which a
        /// bound selector compares by reference.
        /// </summary>
        protected async Task RefreshSeries()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                var allSeries = await _seriesService.GetAllAsync();
                var selectedSeriesId = DocumentModel.Series?.Id;

                DocumentModel.Series = null;
                Series.Clear();
                foreach (var serie in allSeries)
                {
                    Series.Add(serie);
                }

                if (selectedSeriesId.HasValue)
                    DocumentModel.Series = Series.FirstOrDefault(s => s.Id == selectedSeriesId);
            });
        }

        protected async Task RefreshUOMs()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                var uoms = await _uomService.GetAllAsync();

                Uoms.Clear();
                foreach (var item in uoms)
                    Uoms.Add(item);
            });
        }

        /// <summary>
        /// Offers locations that hold stock and sit directly under the terminal's building. The
        /// current origin is kept if it is still in the new list, otherwise the first location is
        /// chosen. With no locations the origin stays null, and ProcessBarcode then ignores every
        /// scan.
        /// </summary>
        protected async Task RefreshOriginLocations()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                var locationFilter = new LocationFilter
                {
                    HasStock = true,
                    ParentId = _terminalBuilding.Id.Value
                };
                var dbLocations = await _locationService.GetAllAsync(locationFilter);

                Guid? selectedOriginLocationId = null;
                if (DocumentModel.OriginLocation != null)
                    selectedOriginLocationId = DocumentModel.OriginLocation.Id;

                OriginLocations.Clear();
                foreach (var item in dbLocations)
                    OriginLocations.Add(item);

                DocumentModel.OriginLocation = null;
                if (selectedOriginLocationId != null)
                    DocumentModel.OriginLocation = OriginLocations.FirstOrDefault(p => p.Id == selectedOriginLocationId);

                if (DocumentModel.OriginLocation == null && OriginLocations.Count() > 0)
                    DocumentModel.OriginLocation = OriginLocations.FirstOrDefault();
            });
        }

        /// <summary>
        /// Finds the mapping flagged IsInitial for the EX type and returns the matching instance
        /// from DocumentStatuses. First throws if no such mapping exists or if that status is not
        /// in the loaded list.
        /// </summary>
        private DocumentStatus GetInitialDocumentStatus()
        {
            var initialDocumentStatusMapping = _documentTypeDocumentStatusMappings.First(m =>
                m.DocumentTypeId == _exDocumentType?.Id
                && m.IsInitial == true
            );

            return DocumentStatuses.First(ds => ds.Id == initialDocumentStatusMapping.DocumentStatusId);
        }

        /// <summary>
        /// Both properties are computed from DocumentModel.DocumentStatus and raise no change
        /// themselves, so callers invoke this after any status change.
        /// </summary>
        private void RefreshVisibilities()
        {
            OnPropertyChanged(nameof(IsConfirmButtonVisible));
            OnPropertyChanged(nameof(IsCancelDocumentButtonVisible));
        }

        /// <summary>
        /// The packaging column is shown when at least one line's product type code is
        /// "packagedegg"; with no lines it is hidden.
        /// </summary>
        private void RefreshProductPackaginColumnVisibility()
        {
            IsProductPackaginColumnVisible = DocumentModel.DocumentLines.Any(dl =>
                dl.Product?.ProductType?.Code == "packagedegg"
            );
        }

        /// <summary>
        /// A document passed in is used as it is. Otherwise a default is built: today's date, the
        /// EX type, the initial status, the terminal's series, and an origin that can store
        /// finished products, falling back to the first origin. Lease, closed state, handling units
        /// and origin documents are then reset.
        /// </summary>
        private void PrepareNewDocument(Document document = null)
        {
            if (document == null)
            {
                document = new Document
                {
                    Date = DateTime.Today,
                    DocumentType = _exDocumentType,
                    DocumentStatus = GetInitialDocumentStatus(),
                    Series = Series.FirstOrDefault(s => s.Id == _terminalSeries.Id),
                    OriginLocation = OriginLocations.FirstOrDefault(l => l.CanStoreFinishedProducts)
                        ?? OriginLocations.FirstOrDefault()
                };
            }

            // Wrapping the entity in a new DocumentModel raises the notifications and command
            // re-evaluations declared on the property.
            DocumentModel = new DocumentModel(document);
            IsClosed = false;
            IsLeased = false;
            LeasedBy = string.Empty;
            HandlingUnits.Clear();
            SourceDocuments.Clear();
            // Subscribed after the model is assigned, so that customer changes set the delivery
            // address and edits re-evaluate SaveCommand.
            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;
            RefreshVisibilities();
        }

        /// <summary>
        /// Builds an unsaved copy of the current document. A null Id makes the next save create a
        /// new record. The date becomes today and the status the initial one, while lines keep
        /// products and quantities but lose their allocations.
        /// </summary>
        private void DuplicateDocument()
        {
            var clonedDocument = DocumentModel.GetEntity();
            clonedDocument.Id = null;
            foreach (var line in clonedDocument.DocumentLines ?? new List<DocumentLine>())
            {
                // do not duplicate allocations. start a new sheet
                line.DocumentLineAllocations = new List<DocumentLineAllocation>();
            }

            // The copy becomes the edited model, so the Duplicate and other Id-dependent commands
            // are re-evaluated against a document with no Id.
            DocumentModel = new DocumentModel(clonedDocument);
            DocumentModel.Date = DateTime.Today;
            DocumentModel.DocumentStatus = GetInitialDocumentStatus();
            IsClosed = false;
            IsLeased = false;
            LeasedBy = string.Empty;
            HandlingUnits.Clear();
            
            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;
            RefreshProductPackaginColumnVisibility();
            RefreshVisibilities();
        }

        public async Task LoadDocumentAsync(Guid documentId)
        {
            // Loads with DocumentUtil.DocumentEXIncludes and throws if the document or its line
            // list is missing. Callers rely on their own catch blocks: InitializeAsync closes the
            // screen, while Save and Delete show the error.
            var document = await _documentService.FindByIdAsync(documentId, DocumentUtil.DocumentEXIncludes);
            if (document == null) throw new Exception("Documento não encontrado");
            if (document.DocumentLines == null) throw new Exception("Documento sem linhas");

            // reassigns to link with items in the observable collection
            if (document.Carrier != null)
                document.Carrier = Carriers.FirstOrDefault(c => c.Id == document.Carrier.Id);
            if (document.Series != null)
                document.Series = Series.FirstOrDefault(c => c.Id == document.Series.Id);

            // A lease record marks the document as leased. The holder is named from _terminals,
            // and "Desconhecido" is shown when the terminal is not in that list.
            var documentLeasing = await _documentLeaseStore.FindByDocumentIdAsync(document.Id.Value);
            if (documentLeasing != null)
            {
                IsLeased = true;
                LeasedBy = _terminals.FirstOrDefault(t => t.Id == documentLeasing.TerminalId)?.Name ?? "Desconhecido";
            }
            else
            {
                IsLeased = false;
                LeasedBy = string.Empty;
            }

            DocumentModel = new DocumentModel(document);
            // The loaded status is swapped for the same-Id instance in DocumentStatuses so a bound
            // selector recognises it. A status not mapped to EX is appended instead, so it can
            // still be displayed.
            if (DocumentModel.DocumentStatus != null)
            {
                var documentStatus = DocumentStatuses.FirstOrDefault(ds => ds.Id == DocumentModel.DocumentStatusId);
                if (documentStatus == null)
                {
                    DocumentStatuses.Add(DocumentModel.DocumentStatus);
                }
                else
                {
                    DocumentModel.DocumentStatus = documentStatus;
                }
            }

            // Collects every destination handling unit Id across all allocations of all lines;
            // allocations without a destination are skipped.
            var handlingUnitIds = document.DocumentLines
                .SelectMany(dl => dl.DocumentLineAllocations ?? new List<DocumentLineAllocation>())
                .Where(dla => dla.DestinationHandlingUnitId != null)
                .Select(dla => dla.DestinationHandlingUnitId.Value)
                .ToList();

            var handlingUnits = await _handlingUnitService.GetByIdsAsync(handlingUnitIds);
            HandlingUnits.Clear();
            foreach (var item in handlingUnits)
            {
                HandlingUnits.Add(item);
            }

            // Distinct origin document Ids from the lines are fetched in one filtered query, and
            // SourceDocuments is rebuilt from the result, which also rewrites
            // SourceDocumentString.
            var originDocumentIds = document.DocumentLines
                .Where(dl => dl.OriginDocumentId != null)
                .Select(dl => dl.OriginDocumentId.Value)
                .Distinct()
                .ToList();

            var filter = new DocumentFilter
            {
                Ids = originDocumentIds
            };

            var originDocuments = await _documentService.GetAllAsync(filter);
            SourceDocuments.Clear();
            foreach (var item in originDocuments)
            {
                SourceDocuments.Add(item);
            }

            // First throws if the document's type and status have no mapping. IsClosed takes the
            // mapping's IsFinal flag.
            var documentStatusMapping = _documentTypeDocumentStatusMappings.First(m =>
                m.DocumentTypeId == document.DocumentType?.Id &&
                m.DocumentStatusId == document.DocumentStatusId
            );
            IsClosed = documentStatusMapping.IsFinal;
            // Attached to the new model only after all reassignments above, so loading itself does
            // not run the customer and save-state logic.
            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;
            RefreshProductPackaginColumnVisibility();
            RefreshVisibilities();
        }

        /// <summary>
        /// When the customer changes, its first address becomes the delivery address, or null if it
        /// has none or the customer was cleared. Every property change re-evaluates SaveCommand,
        /// since CanSave reads IsChanged.
        /// </summary>
        private void DocumentModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DocumentModel.Customer))
            {
                DocumentModel.DeliveryCustomerAddress = DocumentModel.Customer
                    ?.CustomerAddresses
                    ?.FirstOrDefault();
            }
            SaveCommand.NotifyCanExecuteChanged();
        }

        // Events

        [RelayCommand]
        private void CustomerSearch()
        {
            // Searches active customers and includes their addresses so that the delivery address
            // can be derived as soon as the customer is set. Closing the dialog without a result
            // leaves the customer unchanged.
            var includes = new string[] { nameof(Customer.CustomerAddresses) };
            var dialog = new CustomerSearchDialog(
                new CustomerFilter { Active = true },
                includes,
                true
            );

            var result = dialog.ShowDialog();
            if (result == null || dialog.Result == null) return;

            DocumentModel.Customer = new CustomerModel(dialog.Result);
        }

        [RelayCommand]
        private void CustomerClear()
        {
            // Clearing the customer also clears the delivery address through
            // DocumentModel_PropertyChanged.
            DocumentModel.Customer = null;
        }

        /// <summary>
        /// Lets the user pick an origin document, filtered by the current customer if one is set. A
        /// document already in SourceDocuments is ignored. Otherwise it is reloaded with full
        /// includes, its customer is adopted when none is set, its converted lines are appended and
        /// it is recorded as a source.
        /// </summary>
        [RelayCommand]
        private async Task OriginDocumentSearch()
        {
            DocumentECSearchDialog documentECSearchDialog = new(DocumentModel.Customer?.GetEntity());
            bool? dialogResult = documentECSearchDialog.ShowDialog();

            if (dialogResult != true || documentECSearchDialog.Result == null)
            {
                return;
            }

            if (SourceDocuments.Any(d => d.Id == documentECSearchDialog.Result.Id))
            {
                return;
            }

            var originDocument = await _documentService.FindByIdAsync(documentECSearchDialog.Result.Id!.Value, DocumentUtil.DocumentEXIncludes);

            if (originDocument == null)
            {
                return;
            }

            if (DocumentModel.Customer == null && documentECSearchDialog.Result.Customer != null)
            {
                DocumentModel.Customer = new CustomerModel(documentECSearchDialog.Result.Customer);
            }

            // DocumentUtil.ToOriginDocumentLines turns the origin document into lines for this
            // document; these carry the OriginDocumentId that RemoveLine and OriginDocumentClear
            // later group by.
            foreach (var documentLine in DocumentUtil.ToOriginDocumentLines(originDocument))
            {
                DocumentModel.DocumentLines.Add(new DocumentLineModel(documentLine));
            }

            SourceDocuments.Add(originDocument);
        }

        [RelayCommand]
        private void OriginDocumentClear()
        {
            foreach (var l in DocumentModel.DocumentLines.Where(l => l.OriginDocumentId != null).ToList())
            {
                DocumentModel.DocumentLines.Remove(l);
            }

            SourceDocuments.Clear();
        }

        /// <summary>
        /// Opens the line dialog on an empty line and appends the result only if the dialog was
        /// confirmed with a line.
        /// </summary>
        [RelayCommand]
        public void AddLine()
        {
            var documentLine = new DocumentLine();
            var newDocumentLine = ShowDocumentLineDetailDialog(documentLine);
            if (newDocumentLine == null)
            {
                return;
            }

            DocumentModel.DocumentLines.Add(new DocumentLineModel(newDocumentLine));
        }

        /// <summary>
        /// Gives the dialog the document as an entity, a snapshot list of the known handling units
        /// and the closed flag. It returns null on cancel, on a false result or when the dialog
        /// produced no line.
        /// </summary>
        private DocumentLine ShowDocumentLineDetailDialog(DocumentLine documentLine)
        {
            var handlingUnits = HandlingUnits.ToList();

            var dialog = new DocumentLineDetailDialog(
                DocumentModel.GetEntity(),
                documentLine,
                handlingUnits,
                IsClosed
            );

            var dialogResult = dialog.ShowDialog();
            if (dialogResult == null || dialogResult == false || dialog.Result == null)
            {
                return null;
            }

            return dialog.Result;
        }

        /// <summary>
        /// Calls EditLine directly, so its CanExecute is not consulted; EditLine's own null check
        /// covers a double click with no selection.
        /// </summary>
        [RelayCommand]
        public void GridDoubleClick() 
        {
            EditLine();
        }

        /// <summary>
        /// The dialog works on a clone, so cancelling leaves the original line untouched. A
        /// confirmed result replaces the line at the same index to keep the order, after its
        /// quantity is recalculated from its allocations. If the selected line is no longer in the
        /// list, nothing changes.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanEditLine))]
        public void EditLine()
        {
            if (SelectedLine == null) return;
            var documentLine = SelectedLine.GetEntity();

            var newDocumentLine = ShowDocumentLineDetailDialog(documentLine.GetClone());
            if (newDocumentLine == null)
            {
                return;
            }

            var selectedLineIndex = DocumentModel.DocumentLines.IndexOf(SelectedLine);
            if (selectedLineIndex < 0)
            {
                return;
            }

            var newDocumentLineModel = new DocumentLineModel(newDocumentLine);
            newDocumentLineModel.RecalculateQuantity();

            DocumentModel.DocumentLines.RemoveAt(selectedLineIndex);
            DocumentModel.DocumentLines.Insert(selectedLineIndex, newDocumentLineModel);
        }

        private bool CanEditLine()
        {
            if (SelectedLine == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the selected line and keeps the origin document groups consistent. Removing the
        /// last line also forgets every source document. The next selection is the line now at the
        /// same index, or the last line.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanRemoveLine))]
        public void RemoveLine()
        {
            if (SelectedLine == null) return;

            var selectedLineIndex = DocumentModel.DocumentLines.IndexOf(SelectedLine);
            var lineType = SelectedLine.DocumentLineType;
            var originDocumentId = SelectedLine.OriginDocumentId;

            DocumentModel.DocumentLines.Remove(SelectedLine);
            if (DocumentModel.DocumentLines.Count == 0)
            {
                SourceDocuments.Clear();
                return;
            }

            // Lines typed by hand have no origin Id and need no cascade.
            if (originDocumentId != null)
            {
                if(lineType == DocumentLineType.FinishedProduct)
                {
                    // when we an remove a line bom, it means we are changing the bom recipe
                    foreach (var l in DocumentModel.DocumentLines.Where(l => l.OriginDocumentId == originDocumentId).ToList())
                    {
                        DocumentModel.DocumentLines.Remove(l);
                    }

                    var sourceDocument = SourceDocuments.FirstOrDefault(d => d.Id == originDocumentId);
                    if (sourceDocument != null)
                    {
                        SourceDocuments.Remove(sourceDocument);
                    }
                }
                else
                {
                    // when we are removing a component line, we check if there are any other component lines left
                    // if there are not, we remove the entire origin document
                    var bomLine = DocumentModel.DocumentLines.FirstOrDefault(l => l.OriginDocumentId == originDocumentId && l.DocumentLineType == DocumentLineType.FinishedProduct);
                    // A group without a FinishedProduct line never cascades; component lines are
                    // then removed one at a time only.
                    if(bomLine != null)
                    {
                        var componentLinesLeft = DocumentModel.DocumentLines.Any(l =>
                            l.OriginDocumentId == originDocumentId
                            && l.DocumentLineType != DocumentLineType.FinishedProduct);

                        if (!componentLinesLeft)
                        {
                            foreach (var l in DocumentModel.DocumentLines.Where(l => l.OriginDocumentId == originDocumentId).ToList())
                            {
                                DocumentModel.DocumentLines.Remove(l);
                            }

                            var sourceDocument = SourceDocuments.FirstOrDefault(d => d.Id == originDocumentId);
                            if (sourceDocument != null)
                            {
                                SourceDocuments.Remove(sourceDocument);
                            }
                        }
                    }
                }
            }

            // The cascade above may have removed every remaining line, and indexing an empty list
            // would throw.
            if (DocumentModel.DocumentLines.Count == 0)
            {
                return;
            } 
            
            // Example: with 4 lines and index 3 removed, 3 lines remain and Min(3, 2) selects
            // index 2, the new last line.
            var newSelectedIndex = Math.Min(selectedLineIndex, DocumentModel.DocumentLines.Count - 1);
            SelectedLine = DocumentModel.DocumentLines[newSelectedIndex];
        }

        private bool CanRemoveLine()
        {
            return SelectedLine != null;
        }

        /// <summary>
        /// Puts every allocation that has no destination yet onto one new pallet. Allocations read
        /// from a handling unit already name it as their destination, so they are never repacked.
        /// With nothing to pack, a warning is shown and no pallet is created.
        /// </summary>
        [RelayCommand]
        public void PackLines()
        {
            var allocationsToPack = DocumentModel.DocumentLines
                .SelectMany(dl => dl.DocumentLineAllocations)
                .Where(dla => dla.DestinationHandlingUnit == null)
                .ToList();

            if (allocationsToPack.Count() == 0)
            {
                _messageDialogService.Show("Não existem produtos para paletizar", "Erro Validação",
                    MessageDialogButton.OK, MessageDialogIcon.Warning);
                return;
            }

            // Numbers only the pallets that are not saved yet: the highest such Counter plus one,
            // or 1 when there are none. Example: unsaved pallets 1 and 2 give 3, and the
            // identifier becomes "SSCC00000003" because D8 pads to eight digits.
            int handlingUnitCounter = HandlingUnits
                .Where(hu => hu.Id == null)
                .Select(hu => (int?)hu.Counter)
                .Max()
                .GetValueOrDefault() + 1;

            var palletHandlingUnit = new HandlingUnit
            {
                HandlingUnitTypeId = _palletHandlingUnitType.Id,
                Counter = handlingUnitCounter,
                HandlingUnitIdentifier = "SSCC" + handlingUnitCounter.ToString("D8")
            };

            HandlingUnits.Add(palletHandlingUnit);

            foreach (var allocation in allocationsToPack)
            {
                allocation.DestinationHandlingUnit = palletHandlingUnit;
            }
        }

        private bool CanPackLines()
        {
            var allocationsToPack = DocumentModel.DocumentLines
                .SelectMany(dl => dl.DocumentLineAllocations)
                .Where(dla => dla.DestinationHandlingUnit == null)
                .ToList();

            if (!allocationsToPack.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only raises RequestClose; unsaved edits are neither saved nor discarded here.
        /// </summary>
        [RelayCommand]
        public void Cancel()
        {
            RequestClose?.Invoke();
        }

        /// <summary>
        /// Shows the validator's reason as a warning and returns false, so Save stops before
        /// calling the service.
        /// </summary>
        protected bool Validate(Document document)
        {
            var validationResult = _documentValidator.Validate(document);
            if (!validationResult.IsValid)
            {
                _messageDialogService.Show(validationResult.Reason, "Erro Validação", MessageDialogButton.OK,
                    MessageDialogIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves a clone of the model, optionally with a new target status, and then reloads the
        /// saved document from the service.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSave))]
        public async Task Save(DocumentStatus newDocumentStatus = null)
        {
            // Working on a clone keeps the line filtering and the status override out of the bound
            // model, so a failed validation or a cancelled prompt leaves the screen unchanged.
            var entity = DocumentModel
                .GetEntity()
                .GetClone();

            // Keeps FinishedProduct and Component lines always, and any other line only if it has
            // a product, so blank item lines are dropped from the save.
            entity.DocumentLines = entity.DocumentLines
                .Where(dl => 
                    dl.DocumentLineType == DocumentLineType.FinishedProduct || 
                    dl.DocumentLineType == DocumentLineType.Component || 
                    dl.Product != null
                )
                .ToList();

            // Both the navigation property and the Id are set, so the entity carries the target
            // status consistently.
            if (newDocumentStatus != null)
            {
                entity.DocumentStatus = newDocumentStatus;
                entity.DocumentStatusId = newDocumentStatus.Id;
            }

            if(!Validate(entity)) return;

            // Finishing warns when any line's ordered quantity exceeds the sum of its allocations.
            // Example: ordered 10 with allocations of 4 and 5, totalling 9, prompts. Lines without
            // allocations count as 0 allocated.
            if (entity.DocumentStatus.Code == "finished")
            {
                var hasLinesNotFullyAllocated = entity.DocumentLines.Any(dl => 
                    dl.OrderedQuantity > (dl.DocumentLineAllocations ?? new List<DocumentLineAllocation>()).Sum(dla => dla.Quantity));

                if (hasLinesNotFullyAllocated)
                {
                    var dialogResult = _messageDialogService.Show(
                        "Existem linha não satisfeitas\n Tem a certeza que quer fechar o documento?",
                        "Confirmação", MessageDialogButton.OKCancel, MessageDialogIcon.Question);

                    if (dialogResult == MessageDialogResult.Cancel)
                    {
                        return;
                    }
                }
            }
            // Chosen before saving, because the saved entity always has an Id and the
            // create/update distinction would be lost.
            var successMessage = !entity.Id.HasValue ? "Registo Criado!" : "Registo Atualizado!";

            try
            {
                // The returned entity's Id is used for the reload, so a new document is shown in
                // edit mode with the server's data.
                entity = await _documentService.SaveDocumentAsync(entity);
                await LoadDocumentAsync(entity.Id.Value);
                _toastManager.Show(successMessage, "Successo", "WindowArea");
            }
            catch (Exception ex)
            {
                // Joins the message of the exception and of each inner exception, one per line, so
                // nested service errors are visible.
                StringBuilder sb = new StringBuilder();
                while (ex != null)
                {
                    sb.AppendLine(ex.Message);
                    ex = ex.InnerException;
                }
                _messageDialogService.Show("Erro: " + sb?.ToString(), "Erro", MessageDialogButton.OK,
                    MessageDialogIcon.Warning);
            }
        }

        /// <summary>
        /// Enabled only when the model reports changes; DocumentModel_PropertyChanged re-evaluates
        /// it after each edit.
        /// </summary>
        protected bool CanSave()
        {
            return DocumentModel.IsChanged;
        }

        /// <summary>
        /// Saves with the "finished" status, going through Save's validation and under-allocation
        /// prompt. First throws if no status coded "finished" is loaded. It is allowed only while
        /// the status is draft or open.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSaveAndFinish))]
        public async Task SaveAndFinish()
        {
            var finishedDocumentStatus = DocumentStatuses.First(ds => ds.Code == "finished");
            await Save(finishedDocumentStatus);
        }

        protected bool CanSaveAndFinish()
        {
            if (DocumentModel.DocumentStatus == null) return false;
            var validStatus = new List<string>() { "draft", "open" };
            if (!validStatus.Contains(DocumentModel.DocumentStatus.Code)) return false;
            return true;
        }

        /// <summary>
        /// After confirmation, saves the current edits with the "canceled" status. It is allowed
        /// only from draft or open, and First throws if no "canceled" status is loaded.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanCancelDocument))]
        public async Task CancelDocument()
        {
            var dialogResult = _messageDialogService.Show(
                "Tem a certeza que quer cancelar este documento?\nEsta ação não pode ser anulada.",
                "Confirmação", MessageDialogButton.YesNo, MessageDialogIcon.Question);

            if (dialogResult != MessageDialogResult.Yes)
            {
                return;
            }

            var canceledDocumentStatus = DocumentStatuses.First(ds => ds.Code == "canceled");
            await Save(canceledDocumentStatus);
        }

        protected bool CanCancelDocument()
        {
            if (DocumentModel.DocumentStatus == null) return false;
            var validStatus = new List<string>() { "draft", "open" };
            if (!validStatus.Contains(DocumentModel.DocumentStatus.Code)) return false;
            return true;
        }

        /// <summary>
        /// Prints only saved documents, using the terminal's document printer, report and copy
        /// count. Errors are logged and shown without being rethrown.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanPrintDocument))]
        private async Task PrintDocument()
        {
            var documentId = DocumentModel.Id;
            if (documentId == null) return;

            try
            {
                // saved through this terminal's IDocumentService
                await _documentPrintingService.PrintDocument(documentId.Value, _terminal!.DocumentPrinter, _terminal.DocumentReport, _terminal.DocumentNumCopies, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erro impressão");
                _messageDialogService.Show(ex.Message, "Erro impressão");
            }
        }

        private bool CanPrintDocument()
        {
            if (DocumentModel.Id == null) return false;

            return true;
        }

        /// <summary>
        /// Prints the pallet labels of a saved document with the terminal's pallet label printer,
        /// report and copy count; errors are logged and shown.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanPrintPalletLabels))]
        private async Task PrintPalletLabels()
        {
            var documentId = DocumentModel.Id;
            if (documentId == null) return;

            try
            {
                await _documentPrintingService.PrintPalletLabels(documentId.Value, _terminal!.ExpPalletLabelPrinter, _terminal.ExpPalletLabelReport, _terminal.ExpPalletLabelNumCopies);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erro impressão");
                _messageDialogService.Show(ex.Message, "Erro impressão");
            }
        }

        private bool CanPrintPalletLabels()
        {
            if (DocumentModel.Id == null) return false;

            return true;
        }

        /// <summary>
        /// Discards the current model without a prompt and prepares a fresh default document.
        /// </summary>
        [RelayCommand]
        private void New()
        {
            PrepareNewDocument(null);
        }

        /// <summary>
        /// Only saved documents can be duplicated; see DuplicateDocument.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDuplicate))]
        private void Duplicate()
        {
            DuplicateDocument();
        }

        private bool CanDuplicate()
        {
            return DocumentModel.Id.HasValue;
        }

        /// <summary>
        /// Sets the status to "canceled" directly on the server instead of saving the model. After
        /// the reload, unsaved edits on screen are therefore replaced by the stored document.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDelete))]
        private async Task Delete()
        {
            if (DocumentModel.Id == null) return;

            var dialogResult = _messageDialogService.Show(
                "Tem a certeza que quer cancelar este documento?",
                "Confirmação", MessageDialogButton.YesNo, MessageDialogIcon.Question);

            if (dialogResult != MessageDialogResult.Yes)
            {
                return;
            }

            try
            {
                await _documentService.SetDocumentStatusAsync(DocumentModel.Id.Value, "canceled");
                await LoadDocumentAsync(DocumentModel.Id.Value);
            }
            catch (Exception ex)
            {
                _messageDialogService.Show($"Erro ao cancelar documento: {ex.Message}", "Cancelar Documento",
                    MessageDialogButton.OK, MessageDialogIcon.Warning);
            }
        }

        /// <summary>
        /// Unlike CanCancelDocument, this allows any saved status except "canceled", finished
        /// documents included.
        /// </summary>
        protected bool CanDelete()
        {
            if (DocumentModel.Id == null) return false;

            var documentStatus = DocumentModel.DocumentStatus;
            if (documentStatus?.Code == "canceled") return false;
            return true;
        }

        /// <summary>
        /// Navigation is limited to EX documents in the current series. Reloading is skipped when
        /// the result is the document already shown.
        /// </summary>
        [RelayCommand]
        private async Task First()
        {
            if (_exDocumentType == null || DocumentModel.Series == null)
                return;

            var document = await _documentService.GetFirstAsync(_exDocumentType.Id.Value, DocumentModel.Series.Id.Value);
            if (document == null || document.Id == DocumentModel.Id) return;
            await LoadDocumentAsync(document.Id.Value);
        }

        /// <summary>
        /// Needs a saved document as the anchor; nothing happens at the end of the series, when the
        /// service returns null or the same document.
        /// </summary>
        [RelayCommand]
        private async Task Next()
        {
            if (DocumentModel.Id == null) return;
            if (_exDocumentType == null || DocumentModel.Series == null) return;

            var document = await _documentService.GetNextAsync(_exDocumentType.Id.Value, DocumentModel.Series.Id.Value, DocumentModel.Id.Value);
            if (document == null || document.Id == DocumentModel.Id) return;
            await LoadDocumentAsync(document.Id.Value);
        }

        /// <summary>
        /// Mirrors Next in the other direction and uses the same anchor and stop rules.
        /// </summary>
        [RelayCommand]
        private async Task Previous()
        {
            if (DocumentModel.Id == null) return;
            if (_exDocumentType == null || DocumentModel.Series == null) return;

            var document = await _documentService.GetPreviousAsync(_exDocumentType.Id.Value, DocumentModel.Series.Id.Value, DocumentModel.Id.Value);
            if (document == null || document.Id == DocumentModel.Id) return;
            await LoadDocumentAsync(document.Id.Value);
        }

        /// <summary>
        /// Like First, this needs no saved anchor, so it also works from a new document as long as
        /// a series is set.
        /// </summary>
        [RelayCommand]
        private async Task Last()
        {
            if (_exDocumentType == null || DocumentModel.Series == null) return;

            var document = await _documentService.GetLastAsync(_exDocumentType.Id.Value, DocumentModel.Series.Id.Value);
            if (document == null || document.Id == DocumentModel.Id) return;
            await LoadDocumentAsync(document.Id.Value);
        }

        /// <summary>
        /// Entry point for scanned or typed text through ITextInputHandler; the boolean result of
        /// ProcessBarcode is ignored here.
        /// </summary>
        public async Task HandleTextInputAsync(string text)
        {
            await ProcessBarcode(text);
        }

        /// <summary>
        /// Turns a scan into a line allocation at the origin location. It returns true only when a
        /// handling unit scan or a GS1 GTIN scan added an allocation. Other product barcodes are
        /// loaded with quantity 1, but the method then returns false.
        /// </summary>
        protected async Task<bool> ProcessBarcode(string barcodeText)
        {
            try
            {
                // Without an origin location, stock cannot be looked up, so every scan is ignored
                // without a message.
                if(DocumentModel.OriginLocation == null ) return false;
                var parseResult = await _barcodeProcessor.ProcessOutgoing(barcodeText);

                // A scan the processor cannot classify and that carries no GS1 data, or one that
                // resolves to no product, shows "not found".
                if (parseResult.BarcodeType == BarcodeType.Unknown && parseResult.Gs1Data == null)
                {
                    await ShowCodeNotFound();
                    return false;
                }

                if (parseResult.Product == null)
                {
                    await ShowCodeNotFound();
                    return false;
                }

                // A handling unit scan takes its stock at the origin location. Only exactly one
                // stock level is accepted, and its product, packaging, lot and full quantity are
                // loaded. Zero or several levels add nothing and show no message.
                if (parseResult.BarcodeType == BarcodeType.HandlingUnit)
                {
                    var stockLevels = await _inventoryService.GetStockLevelsAsync(new InventoryFilter
                    {
                        HandlingUnitId = parseResult.HandlingUnit.Id.Value,
                        LocationId = DocumentModel.OriginLocation.Id.Value,
                    });

                    if (stockLevels.Count == 1)
                    {
                        var sl = stockLevels.First();
                        await LoadProductAsync(sl.Product.Id.Value, sl.ProductPackaging?.Id, sl.Lot, parseResult.HandlingUnit, sl.Quantity);
                        return true;
                    }
                    return false;
                }

                if(parseResult.BarcodeType == BarcodeType.Unknown)
                {
                    if (parseResult.Gs1Data == null)
                    {
                        return false;
                    }

                    // The GTIN falls back to the trade item GTIN. With neither one present nothing
                    // is loaded, even though a product was found.
                    var gtin = parseResult.Gs1Data.Gtin ?? parseResult.Gs1Data.TradeItemGtin;
                    if(!string.IsNullOrWhiteSpace(gtin))
                    {
                        // Packagings are compared ignoring leading zeros, so "05601234567890"
                        // matches "5601234567890". With no match the product is loaded without
                        // packaging.
                        var productPackaging = (parseResult.Product.ProductPackagings ?? new List<ProductPackaging>())
                            .FirstOrDefault(pp => pp.GTIN?.TrimStart('0') == gtin.TrimStart('0'));
                        await LoadProductAsync(parseResult.Product.Id.Value, productPackaging?.Id, null, null, 1);
                        return true;
                    }
                }
                else
                {
                    await LoadProductAsync(parseResult.Product.Id.Value, null, null, null, 1);
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any exception during parsing or loading becomes an error toast, and the scan
                // counts as not processed.
                _toastManager.ShowError("Erro interno ao ler codigo barras: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds one allocation for a product to the matching line, creating that line if needed.
        /// The product is reloaded with its UOM, packagings, type, unit conversions and stock
        /// tracking type, and an unknown product Id does nothing.
        /// </summary>
        protected async Task LoadProductAsync(
            Guid productId,
            Guid? productPackagingId, 
            Lot lot,
            HandlingUnit originHandlingUnit, 
            decimal quantity,
            bool confirm = true
        )
        {
            var includes = new string[] { "UOM", "ProductPackagings", "ProductType", "ProductUoms", "ProductUoms.UOM", "StockTrackingType" };
            var product = await _productService.FindByIdAsync(productId, includes);
            if(product == null) return;

            var selectedProductModel = new ProductModel(product);

            // validations
            if (selectedProductModel.ProductTypeId == ProductType.PackagedEggId && !productPackagingId.HasValue)
            {
               // A packaged egg product with no packaging given cannot be placed on a line without
               // one, so a product with no packagings at all is rejected with an error.
               if(selectedProductModel.ProductPackagings == null || !selectedProductModel.ProductPackagings.Any())
                {
                    _toastManager.ShowError("Produto sem embalagens definidas");
                    return;
                }

                // With exactly one packaging it is chosen automatically; with several, nothing is
                // added and no message is shown.
                if(selectedProductModel.ProductPackagings.Count() == 1)
                {
                    productPackagingId = selectedProductModel.ProductPackagings.First().Id;
                }
                else
                {
                    return;
                }
            }

            // Lines are matched on product and packaging together, and two missing packagings
            // count as equal, so each packaging of a product gets its own line.
            var documentLine = DocumentModel.DocumentLines.FirstOrDefault(dl =>
                dl.Product?.Id == productId &&
                dl.ProductPackaging?.Id == productPackagingId
            );

            var lineIsNew = false;

            if (documentLine == null)
            {
                ProductPackagingModel productPackagingModel = null;
                if (productPackagingId.HasValue)
                {
                    productPackagingModel = (selectedProductModel.ProductPackagings ?? new ObservableCollection<ProductPackagingModel>())
                        .FirstOrDefault(pp => pp.Id == productPackagingId);
                }

                // A new line is an Item line in the product's base UOM. It is only added to the
                // document after its allocation exists, so it appears with its quantity already
                // calculated.
                documentLine = new DocumentLineModel
                {
                    DocumentLineType = DocumentLineType.Item,
                    Product = selectedProductModel,
                    ProductPackaging = productPackagingModel?.GetEntity(),
                    UOM = selectedProductModel.UOM
                };
                lineIsNew = true;
            }

            // Criar alocation
            if (originHandlingUnit != null)
            {
                // Rejects a second read of the same handling unit for the same product and lot
                // code on this line, so one pallet cannot be counted twice.
                if (documentLine.DocumentLineAllocations.FirstOrDefault(dla =>
                        dla.ProductId == selectedProductModel.Id
                        && dla.Lot?.Code == lot?.Code
                        && dla.OriginHandlingUnit?.Id == originHandlingUnit?.Id
                    ) != null)
                {
                    _toastManager.ShowError("Volume já lido", "Erro", "WindowArea");
                    return;
                }
            }

            // Lot-tracked products that arrive without a lot, such as plain product scans, get a
            // new lot built by CreateLotForProduct.
            if (selectedProductModel.StockTrackingType.Code == "lot")
            {
                if (lot == null)
                {
                    lot = CreateLotForProduct(selectedProductModel.GetEntity());
                }
            }

            // Because this is an outgoing document, the handling unit read is both origin and
            // destination. PackLines therefore leaves these allocations alone, and unit-less
            // allocations stay open for packing.
            var documentLineAllocation = new DocumentLineAllocationModel
            {
                Product = selectedProductModel,
                Lot = lot,
                OriginHandlingUnit = originHandlingUnit,
                DestinationHandlingUnit = originHandlingUnit, // OUT <-- same entity
                Quantity = quantity,
                UOM = documentLine.UOM,
            };
            documentLine.DocumentLineAllocations.Add(documentLineAllocation);
            documentLine.RecalculateQuantity();

            // Existing lines are already in the collection; only a line created above needs
            // adding.
            if (lineIsNew)
            {
                DocumentModel.DocumentLines.Add(documentLine);
            }
        }

        /// <summary>
        /// Builds a new unsaved lot. Raw egg products get lot type "rawegg" and all others get
        /// "custom", the lot type is null if that code is not loaded, and the series is taken from
        /// the document. A missing supplier lot code becomes an empty string.
        /// </summary>
        protected Lot CreateLotForProduct(Product product, string supplierLotCode = null)
        {
            var lotTypeCode = product.ProductType.Code == "rawegg" ? "rawegg" : "custom";
            var lotType = _lotTypes.FirstOrDefault(lt => lt.Code == lotTypeCode);

            return new Lot
            {
                LotType = lotType,
                SeriesId = DocumentModel.SeriesId,
                Product = product,
                SupplierLotCode = supplierLotCode ?? string.Empty
            };
        }

        /// <summary>
        /// Shows the not-found error as a toast in the "WindowArea" region used by the other toasts
        /// of this screen.
        /// </summary>
        protected async Task ShowCodeNotFound()
        {
            _toastManager.ShowError("Codigo não encontrado", "Erro", "WindowArea");
        }
    }
}
