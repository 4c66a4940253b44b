/*
 * Loads, edits, saves and browses one document of the type whose code is "RM", along with its
 * lines and the pallets (handling units) that its line allocations are packed onto. The
 * constructor resolves services from the service locator and starts InitializeAsync. That method
 * first loads reference data in RefreshData: the document type, status mappings, pallet type,
 * statuses, the session's terminal with its series and building, then the destination locations
 * and series. Only after that does it prepare a new document or load an existing one.
 * PrepareNewDocument, DuplicateDocument and LoadDocumentAsync each replace DocumentModel and then
 * subscribe DocumentModel_PropertyChanged and refresh button visibility, so Save's availability
 * follows edits. RelayCommand methods edit lines through a detail dialog, copy lines in from
 * origin documents, pack unpacked allocations onto a new pallet, change status by saving a clone,
 * print, and step through documents of the same series.
 */
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.DI.Infrastructure;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class DocumentRMDetailViewModel : ObservableObject
    {
        private readonly IEntityEventStore _entityEventStore;
        private readonly SessionManager _sessionManager;
        private readonly ICarrierService _carrierService;
        private readonly IDocumentService _documentService;
        private readonly DocumentPrintingService _documentPrintingService;
        private readonly IDocumentStatusService _documentStatusService;
        private readonly IDocumentTypeService _documentTypeService;
        private readonly IDocumentTypeDocumentStatusMappingService _documentTypeDocumentStatusMappingService;
        private readonly IEggProductionSystemService _eggProductionSystemService;
        private readonly IHandlingUnitService _handlingUnitService;
        private readonly IHandlingUnitTypeService _handlingUnitTypeService;
        private readonly ILocationService _locationService;
        private readonly ILogger<DocumentRMDetailViewModel> _logger;
        private readonly ILotTypeService _lotTypeService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IProductService _productService;
        private readonly IProductTypeService _productTypeService;
        private readonly ISeriesService _seriesService;
        private readonly ITerminalService _terminalService;
        private readonly IToastManager _toastManager;
        private readonly IUIThreadHelper _uiThreadHelper;
        private readonly IUOMService _uomService;

        /// <summary>
        /// Raised to ask the hosting view to close: by Cancel, and by InitializeAsync when loading
        /// fails.
        /// </summary>
        public event Action? RequestClose;

        public Window Window { get; set; }

        /// <summary>
        /// Set in RefreshData to the type with code "RM". Its Id scopes status mappings,
        /// initial-status lookup and navigation, and its Description feeds DocumentTitle.
        /// </summary>
        private DocumentType? _rmDocumentType = null;
        /// <summary>
        /// Set in RefreshData to the type whose Code is HandlingUnitType.PalletCode. PackLines
        /// stamps its Id on each new handling unit.
        /// </summary>
        private HandlingUnitType? _palletHandlingUnitType = null;

        /// <summary>
        /// Terminal of the current session. Its printer, report and copy settings drive both print
        /// commands.
        /// </summary>
        private Terminal? _terminal = null;
        /// <summary>
        /// Location the terminal sits in, or that location's parent when it has one. Its Id is the
        /// ParentId filter for DestinationLocations.
        /// </summary>
        private Location? _terminalBuilding = null;
        /// <summary>
        /// Series assigned to the terminal. New documents default to the matching entry in Series.
        /// </summary>
        private Series? _terminalSeries = null;

        /// <summary>
        /// A saved document shows the type description, a space and its barcode. An unsaved one
        /// shows "Criar " followed by the description.
        /// </summary>
        public string DocumentTitle => DocumentModel.Id.HasValue ? _rmDocumentType?.Description + " " + DocumentModel.Barcode : "Criar " + _rmDocumentType?.Description;

        // Validators

        private readonly DocumentValidator _documentValidator = new DocumentValidator();

        // Collections

        private List<DocumentTypeDocumentStatusMapping> _documentTypeDocumentStatusMappings = new List<DocumentTypeDocumentStatusMapping>();

        // Properties

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(DuplicateCommand))]
        [NotifyCanExecuteChangedFor(nameof(DeleteCommand))]
        [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
        [NotifyCanExecuteChangedFor(nameof(SaveAndFinishCommand))]
        [NotifyCanExecuteChangedFor(nameof(CancelDocumentCommand))]
        [NotifyCanExecuteChangedFor(nameof(PrintDocumentCommand))]
        [NotifyCanExecuteChangedFor(nameof(PrintPalletLabelsCommand))]
        [NotifyPropertyChangedFor("IsEditMode")]
        [NotifyPropertyChangedFor(nameof(DocumentTitle))]
        private Shared.Common.Models.DocumentModel documentModel = new Shared.Common.Models.DocumentModel();

        /// <summary>
        /// Pallets for the current document: those referenced by the loaded allocations, plus
        /// unsaved ones (Id null) added by PackLines.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<HandlingUnit> handlingUnits = new ObservableCollection<HandlingUnit>();

        [ObservableProperty]
        private ObservableCollection<DocumentStatus> documentStatuses = new ObservableCollection<DocumentStatus>();

        /// <summary>
        /// Stock-holding locations under the terminal's building, refilled in place by
        /// RefreshDestinationLocations.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<Location> destinationLocations = new ObservableCollection<Location>();

        /// <summary>
        /// All series from the service. RefreshSeries refills it and re-points DocumentModel.Series
        /// at an entry of the new list.
        /// </summary>
        [ObservableProperty]
        public List<Series> series = new List<Series>();

        /// <summary>
        /// Grid selection. Each change re-evaluates the line commands, and RemoveLine moves it to a
        /// neighbouring line after a removal.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(RemoveLineCommand))]
        [NotifyCanExecuteChangedFor(nameof(EditLineCommand))]
        [NotifyCanExecuteChangedFor(nameof(PackLinesCommand))]
        public Shared.Common.Models.DocumentLineModel selectedLine;
        [ObservableProperty]
        private Document originDocument;
        /// <summary>
        /// Comma-joined barcodes of SourceDocuments, rebuilt on every change to that collection.
        /// </summary>
        [ObservableProperty]
        private string sourceDocumentString = string.Empty;
        /// <summary>
        /// Origin documents whose lines were copied into the current document. Linking and
        /// unlinking keep it matched with the lines that carry their OriginDocumentId.
        /// </summary>
        private ObservableCollection<Document> SourceDocuments = new ObservableCollection<Document>();
        /// <summary>
        /// True when the status mapping of the loaded document is flagged IsFinal. It is passed to
        /// the line dialog and reset to false for new and duplicated documents.
        /// </summary>
        [ObservableProperty]
        private bool isClosed = false;

        public bool IsEditMode => DocumentModel.Id.HasValue;

        /// <summary>
        /// Not raised automatically when the status changes; RefreshVisibilities raises it after
        /// each model replacement.
        /// </summary>
        public bool IsConfirmButtonVisible => DocumentModel.DocumentStatus?.Code == "open" || DocumentModel.DocumentStatus?.Code == "draft";
        /// <summary>
        /// Same status rule as IsConfirmButtonVisible, and additionally requires that the document
        /// has been saved (has an Id).
        /// </summary>
        public bool IsCancelDocumentButtonVisible => DocumentModel.Id.HasValue && (DocumentModel.DocumentStatus?.Code == "open" || DocumentModel.DocumentStatus?.Code == "draft");

        /// <summary>
        /// With no documentId a new document is prepared, from the given document if one is passed,
        /// otherwise from defaults. With an id, that document is loaded and the document argument
        /// is ignored.
        /// </summary>
        public DocumentRMDetailViewModel(Guid? documentId = null, Document document = null)
        {
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();

            _sessionManager = ServiceLocator.GetRequiredService<SessionManager>();

            _carrierService = ServiceLocator.GetRequiredService<ICarrierService>();
            _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
            _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
            _documentStatusService = ServiceLocator.GetRequiredService<IDocumentStatusService>();
            _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
            _documentTypeDocumentStatusMappingService = ServiceLocator.GetRequiredService<IDocumentTypeDocumentStatusMappingService>();
            _handlingUnitService = ServiceLocator.GetRequiredService<IHandlingUnitService>();
            _eggProductionSystemService = ServiceLocator.GetRequiredService<IEggProductionSystemService>();
            _handlingUnitTypeService = ServiceLocator.GetRequiredService<IHandlingUnitTypeService>();
            _locationService = ServiceLocator.GetRequiredService<ILocationService>();
            _logger = ServiceLocator.GetRequiredService<ILogger<DocumentRMDetailViewModel>>();
            _lotTypeService = ServiceLocator.GetRequiredService<ILotTypeService>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
            _productService = ServiceLocator.GetRequiredService<IProductService>();
            _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
            _seriesService = ServiceLocator.GetRequiredService<ISeriesService>();
            _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
            _toastManager = ServiceLocator.GetRequiredService<IToastManager>();
            _uomService = ServiceLocator.GetRequiredService<IUOMService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

            // Subscribed before loading so that every later change to SourceDocuments, including
            // the initial fill, updates SourceDocumentString.
            SourceDocuments.CollectionChanged += SourceDocuments_CollectionChanged;

            // Not awaited, so the constructor returns before data is loaded. Failures are handled
            // inside InitializeAsync, which reports them and requests close.
            InitializeAsync(documentId, document);
        }

        private void SourceDocuments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For barcodes "A" and "B" the result is "A, B"; an empty collection yields an empty
            // string.
            SourceDocumentString = string.Join(", ", SourceDocuments.Select(d => d.Barcode));
        }

        private async Task InitializeAsync(Guid? documentId, Document? document)
        {
            try
            {
                // Must finish first: PrepareNewDocument and LoadDocumentAsync read
                // _rmDocumentType, the mappings, DocumentStatuses, Series and DestinationLocations
                // that it fills.
                await RefreshData();

                if(!documentId.HasValue)
                {
                    PrepareNewDocument(document);
                    return;
                }

                await LoadDocumentAsync(documentId.Value);
            }
            catch (Exception ex)
            {
                // Any failure, from reference data or from LoadDocumentAsync throwing on a missing
                // document or missing lines, is logged, shown, and closes the view.
                _logger.LogError(ex, "DocumentRMDetailVM.InitializeAsync");
                _messageDialogService.Show(ex.Message, "Erro interno", MessageDialogButton.OK, MessageDialogIcon.Error);
                RequestClose?.Invoke();
            }
        }

        protected async Task RefreshData()
        {
            var documentTypes = await _documentTypeService.GetAllAsync();
            // First throws when no type has code "RM", which aborts initialization through the
            // catch in InitializeAsync.
            _rmDocumentType = documentTypes.First(t => t.Code == "RM");

            _documentTypeDocumentStatusMappings = await _documentTypeDocumentStatusMappingService.GetAllAsync();

            var handlingUnitTypes = await _handlingUnitTypeService.GetAllAsync();
            // Also throws when no pallet type exists. PackLines depends on this value being set.
            _palletHandlingUnitType = handlingUnitTypes.First(hut => hut.Code == HandlingUnitType.PalletCode);

            // Needs _rmDocumentType from above, because the statuses are fetched by that type's
            // Id.
            await RefreshDocumentStatuses();

            // Must precede RefreshDestinationLocations, whose filter dereferences
            // _terminalBuilding.
            await RefreshTerminal();

            // These two run concurrently; each touches only its own collection and its own
            // DocumentModel property.
            await Task.WhenAll(RefreshDestinationLocations(), RefreshSeries());
        }

        protected async Task RefreshDocumentStatuses()
        {
            // Runs on the UI thread because DocumentStatuses is bound to the view.
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                string[] includes = ["DocumentStatus"];

                // Includes DocumentStatus so that each mapping carries its status entity and the
                // statuses can be read straight from the mappings.
                var typeDocumentStatusMappings = await _documentTypeDocumentStatusMappingService.GetByDocumentTypeIdAsync(_rmDocumentType.Id!.Value, includes);

                // Statuses follow the mappings' SortOrder, and mappings with no loaded status are
                // skipped.
                var newDocumentStatuses = typeDocumentStatusMappings.OrderBy(dsm => dsm.SortOrder)
                    .Where(dsm => dsm.DocumentStatus != null)
                    .Select(dsm => dsm.DocumentStatus!)
                    .ToList();

                // Cleared and refilled in place, so bindings keep pointing at the same collection
                // instance.
                DocumentStatuses.Clear();
                foreach (DocumentStatus? documentStatus in newDocumentStatuses)
                {
                    DocumentStatuses.Add(documentStatus);
                }
            });
        }

        protected async Task RefreshTerminal()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                // The `!` on TerminalId means a session without a terminal throws here;
                // InitializeAsync catches that and closes the view.
                _terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId!.Value);
                _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId!.Value);

                _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId!.Value);

                // Climbs one level only. For example, a terminal placed in a room whose parent is
                // a building resolves to the building, and no higher ancestor is consulted.
                if (_terminalBuilding.ParentId.HasValue)
                {
                    _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId.Value);
                }
            });
        }

        protected async Task RefreshSeries()
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                List<Series>? series = await _seriesService.GetAllAsync();

                // The selected series is remembered by Id so it can be re-selected among the
                // freshly loaded objects.
                var selectedSeriesId = DocumentModel.Series?.Id;

                DocumentModel.Series = null;

                Series.Clear();

                foreach (var s in series)
                {
                    Series.Add(s);
                };

                if (selectedSeriesId != null)
                {
                    // Points the model at the matching object from the new list. If that Id is
                    // gone, FirstOrDefault leaves the series null.
                    DocumentModel.Series = Series.FirstOrDefault(s => s.Id == selectedSeriesId);
                }
            });            
        }

        /// <summary>
        /// The query runs off the UI thread; only the collection update and re-selection are
        /// marshalled onto it.
        /// </summary>
        protected async Task RefreshDestinationLocations()
        {
            // Get Locations
            var locations = await _locationService.GetAllAsync(new LocationFilter { HasStock = true, ParentId = _terminalBuilding!.Id!.Value });

            _uiThreadHelper.RunOnUIThread(() =>
            {
                var selectedDestinationLocationId = DocumentModel.DestinationLocation?.Id;
                DestinationLocations.Clear();

                foreach (var p in locations)
                {
                    DestinationLocations.Add(p);
                }

                // Same keep-selection-by-Id rule as RefreshSeries: no previous selection stays
                // null, and a vanished location becomes null.
                if (selectedDestinationLocationId == null)
                {
                    DocumentModel.DestinationLocation = null;
                }
                else
                {
                    DocumentModel.DestinationLocation = DestinationLocations.FirstOrDefault(p => p.Id == selectedDestinationLocationId);
                }
            });

        }
        // methods
        private DocumentStatus GetInitialDocumentStatus()
        {
            // Uses the RM mapping flagged IsInitial. First throws if there is none, or if that
            // status is missing from DocumentStatuses.
            var initialDocumentStatusMapping = _documentTypeDocumentStatusMappings.First(m => m.DocumentTypeId == _rmDocumentType?.Id && m.IsInitial);
            return DocumentStatuses.First(ds => ds.Id == initialDocumentStatusMapping.DocumentStatusId);
        }

        /// <summary>
        /// Only IsEditMode and DocumentTitle are raised by the DocumentModel property itself, so
        /// the status-based visibilities need this explicit call.
        /// </summary>
        private void RefreshVisibilities()
        {
            OnPropertyChanged(nameof(IsConfirmButtonVisible));
            OnPropertyChanged(nameof(IsCancelDocumentButtonVisible));
        }

        private void PrepareNewDocument(Document? document = null)
        {
            // With no document supplied, the defaults are: today, the RM type, the initial status,
            // the terminal's series, and the first destination that can store finished products,
            // falling back to the first destination.
            if(document == null)
            {
                document = new Document
                {
                    Date = DateTime.Today,
                    DocumentType = _rmDocumentType,
                    DocumentStatus = GetInitialDocumentStatus(),
                    Series = Series.FirstOrDefault(s => s.Id == _terminalSeries!.Id),
                    DestinationLocation = DestinationLocations.FirstOrDefault(l => l.CanStoreFinishedProducts) ?? DestinationLocations.FirstOrDefault()
                };
            }

            // Assigning the property raises its change notifications, which re-evaluate the
            // dependent commands and DocumentTitle.
            DocumentModel = new DocumentModel(document);
            IsClosed = false;
            HandlingUnits.Clear();
            // Clearing also empties SourceDocumentString through the collection-changed handler.
            SourceDocuments.Clear();

            // Without this subscription, edits would not re-evaluate SaveCommand and a customer
            // change would not update the delivery address.
            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;

            RefreshVisibilities();
        }

        private void DuplicateDocument()
        {
            // Starts from the current model's entity. Clearing Id turns the result into a new,
            // unsaved document.
            Document document = DocumentModel.GetEntity();

            document.Id = null;

            // A null line list is treated as empty. Each line drops its allocations so the copy
            // carries no pallet assignments.
            foreach (DocumentLine documentLine in document.DocumentLines ?? new List<DocumentLine>())
            {
                documentLine.DocumentLineAllocations = new List<DocumentLineAllocation>();
            }

            DocumentModel = new DocumentModel(document);

            // Date and status are reset on the new model after construction, so the copy starts as
            // today's document in the initial status.
            DocumentModel.Date = DateTime.Today;
            DocumentModel.DocumentStatus = GetInitialDocumentStatus();

            IsClosed = false;
            // Pallets are cleared, but SourceDocuments is left as it is, so the origin barcodes
            // shown remain those of the copied document.
            HandlingUnits.Clear();

            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;

            RefreshVisibilities();
        }

        /// <summary>
        /// Throws when the document is not found or comes back without lines; callers either catch
        /// the exception or let it surface.
        /// </summary>
        public async Task LoadDocumentAsync(Guid documentId)
        {
            // Document
            var document = await _documentService.FindByIdAsync(documentId, DocumentUtil.DocumentRMIncludes);

            if (document == null)
            {
                throw new Exception("Documento não encontrado");
            }

            if (document.DocumentLines == null)
            {
                throw new Exception("Documento sem linhas");
            }

            DocumentModel = new DocumentModel(document);

            // Swaps the loaded status for the instance with the same Id in DocumentStatuses. If no
            // such instance exists, the loaded status is added so the list still contains the
            // selected value.
            if(DocumentModel.DocumentStatus != null)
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

            // Collects the pallet ids from every allocation of every line; lines with null
            // allocation lists count as having none.
            var handlingUnitIds = document.DocumentLines.SelectMany(dl => dl.DocumentLineAllocations ?? new List<DocumentLineAllocation>()).Where(dla => dla.DestinationHandlingUnitId.HasValue).Select(dla => dla.DestinationHandlingUnitId!.Value).ToList();

            var handlingUnits = await _handlingUnitService.GetByIdsAsync(handlingUnitIds);

            HandlingUnits.Clear();

            foreach(var handlingUnit in handlingUnits)
            {
                HandlingUnits.Add(handlingUnit);
            }

            // Each origin document is fetched once, even when several lines came from it.
            var originDocumentIds = document.DocumentLines.Where(dl => dl.OriginDocumentId.HasValue).Select(dl => dl.OriginDocumentId!.Value).Distinct().ToList();
            var documentFilter = new DocumentFilter { Ids = originDocumentIds };
            var originDocuments = await _documentService.GetAllAsync(documentFilter);
            SourceDocuments.Clear();
            foreach (var originDocument in originDocuments)
            {
                SourceDocuments.Add(originDocument);
            }

            // First throws when the document's status has no mapping for the RM type.
            var documentTypeDocumentStatusMapping = _documentTypeDocumentStatusMappings.First(m => m.DocumentTypeId == _rmDocumentType!.Id && m.DocumentStatusId == DocumentModel.DocumentStatusId);

            // A final status marks the document closed, which the line dialog receives as its
            // read-only flag.
            IsClosed = documentTypeDocumentStatusMapping.IsFinal;

            DocumentModel.PropertyChanged += DocumentModel_PropertyChanged;

            RefreshVisibilities();
        }

        private void DocumentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Choosing a customer sets the delivery address to that customer's first address, or
            // to null when the customer or its address list is null or empty.
            if (e.PropertyName == nameof(DocumentModel.Customer))
            {
                // Update Customer Address           
                DocumentModel.DeliveryCustomerAddress = DocumentModel.Customer?.CustomerAddresses?.FirstOrDefault();
            }
            // Runs on every model property change, because CanSave reads DocumentModel.IsChanged.
            SaveCommand.NotifyCanExecuteChanged();
        }

        // Commands
        [RelayCommand]
        private void SupplierSearch()
        {
            // Only active suppliers are offered. The second constructor argument is passed through
            // unchanged.
            var supplierFilter = new SupplierFilter { Active = true };
            SupplierSearchDialog supplierSearchDialog = new SupplierSearchDialog(supplierFilter, true);
            bool? dialogResult = supplierSearchDialog.ShowDialog();

            // A null dialog result or a null Result leaves the supplier unchanged.
            if (dialogResult == null || supplierSearchDialog.Result == null)
            {
                return;
            }

            DocumentModel.Supplier = supplierSearchDialog.Result;
        }

        [RelayCommand]
        private void SupplierClear()
        {
            DocumentModel.Supplier = null;
        }

        [RelayCommand]
        private async Task OriginDocumentSearch()
        {
            // The search is scoped to the current supplier, which may be null.
            DocumentRFSearchDialog documentRFSearchDialog = new(DocumentModel.Supplier);
            bool? dialogResult = documentRFSearchDialog.ShowDialog();

            // Continues only on an explicit true dialog result with a selection.
            if (dialogResult != true || documentRFSearchDialog.Result == null)
            {
                return;
            }

            // A document that is already linked is ignored, so its lines are never copied twice.
            if (SourceDocuments.Any(d => d.Id == documentRFSearchDialog.Result.Id))
            {
                return;
            }

            // Reloads the chosen document with the RM includes, so the copied lines have their
            // related data.
            var originDocument = await _documentService.FindByIdAsync(documentRFSearchDialog.Result.Id!.Value, DocumentUtil.DocumentRMIncludes);

            if (originDocument == null)
            {
                return;
            }

            // Takes the origin document's supplier only when none is set yet; an existing supplier
            // is kept.
            DocumentModel.Supplier ??= documentRFSearchDialog.Result.Supplier;

            foreach (var documentLine in DocumentUtil.ToOriginDocumentLines(originDocument))
            {
                DocumentModel.DocumentLines.Add(new DocumentLineModel(documentLine));
            }

            // Linked last, after its lines are appended, so SourceDocumentString updates once the
            // lines are in place.
            SourceDocuments.Add(originDocument);
        }
        [RelayCommand]
        private void OriginDocumentClear()
        {
            // Removes every line that has an OriginDocumentId. ToList snapshots the lines first,
            // because removing from the collection being enumerated would throw.
            foreach (var l in DocumentModel.DocumentLines.Where(l => l.OriginDocumentId.HasValue).ToList())
            {
                DocumentModel.DocumentLines.Remove(l);
            }

            SourceDocuments.Clear();
        }

        /// <summary>
        /// Throws when the product is missing. Otherwise the line's allocations are replaced by one
        /// allocation of the whole line quantity and UOM; for example, a line of 10 gets a single
        /// allocation of 10.
        /// </summary>
        public async Task LoadProduct(DocumentLineModel documentLine, Guid productId)
        {
            var productIncludes = new string[] { "EggProductionSystem", "ProductType", "StockTrackingType", "UOM" };

            var product = await _productService.FindByIdAsync(productId, productIncludes);

            if (product == null)
            {
                throw new Exception("Produto não encontrado");
            }

            ProductModel? productModel = new ProductModel(product);
            documentLine.Product = productModel;
            documentLine.DocumentLineAllocations.Clear();
            documentLine.DocumentLineAllocations.Add(new DocumentLineAllocationModel
            {
                Product = productModel,
                Quantity = documentLine.Quantity,
                UOM = documentLine.UOM
            });
        }

        private DocumentLine? ShowDocumentLineDetailDialog(DocumentLine documentLine)
        {
            // The dialog receives a snapshot list of the current pallets, the document entity, the
            // line and the closed flag.
            var handlingUnits = HandlingUnits.ToList();
            DocumentLineDetailDialog documentLineDetailDialog = new DocumentLineDetailDialog(DocumentModel.GetEntity(), documentLine, handlingUnits, IsClosed);
            bool? documentLineDetailDialogResult = documentLineDetailDialog.ShowDialog();

            // Cancel, close and a missing result all return null, which callers treat as "no
            // change".
            if (documentLineDetailDialogResult == null || documentLineDetailDialogResult == false || documentLineDetailDialog.Result == null)
            {
                return null;
            }

            return documentLineDetailDialog.Result;
        }

        [RelayCommand]
        public void AddLine()
        {
            // A new line is appended only when the dialog returns one.
            var emptyDocumentLine = new DocumentLine();
            var addDocumentLine = ShowDocumentLineDetailDialog(emptyDocumentLine);

            if (addDocumentLine is null)
            {
                return;
            }

            DocumentModel.DocumentLines.Add(new DocumentLineModel(addDocumentLine));
        }

        [RelayCommand]
        public void GridDoubleClick()
        {
            // Calls EditLine directly, bypassing CanExecute, which is why EditLine checks
            // SelectedLine itself.
            EditLine();
        }

        [RelayCommand(CanExecute = nameof(CanEditLine))]
        public void EditLine()
        {
            if (SelectedLine == null)
            {
                return;
            }

            var selectedDocumentLine = SelectedLine.GetEntity();
            // The dialog edits a clone, so cancelling leaves the selected line untouched.
            var editedDocumentLine = ShowDocumentLineDetailDialog(selectedDocumentLine.GetClone());

            if (editedDocumentLine is null)
            {
                return;
            }

            // Returns -1 if the selected line is no longer in the list, and in that case nothing
            // is replaced.
            int index = DocumentModel.DocumentLines.IndexOf(SelectedLine);

            if (index < 0)
            {
                return;
            }

            var documentLineModel = new DocumentLineModel(editedDocumentLine);
            // The edited line's quantity is recalculated before it replaces the old model.
            documentLineModel.RecalculateQuantity();

            // RemoveAt followed by Insert at the same index keeps the line's position in the grid.
            DocumentModel.DocumentLines.RemoveAt(index);

            DocumentModel.DocumentLines.Insert(index, documentLineModel);
        }

        private bool CanEditLine()
        {
            if (SelectedLine == null)
            {
                return false;
            }

            return true;
        }

        [RelayCommand(CanExecute = nameof(CanRemoveLine))]
        public void RemoveLine()
        {
            if (SelectedLine == null)
            {
                return;
            }

            // Index, type and origin are read before removal, because SelectedLine can change once
            // the line leaves the collection.
            int index = DocumentModel.DocumentLines.IndexOf(SelectedLine);
            var documentLineType = SelectedLine.DocumentLineType;
            var originDocumentId = SelectedLine.OriginDocumentId;

            DocumentModel.DocumentLines.Remove(SelectedLine);

            // Removing the last line also unlinks every origin document.
            if (DocumentModel.DocumentLines.Count == 0)
            {
                SourceDocuments.Clear();
                return;
            }

            if (originDocumentId.HasValue)
            {
                // Removing a note line from an origin removes every line of that origin and
                // unlinks the origin document.
                if (documentLineType == DocumentLineType.Note)
                {
                    foreach (var l in DocumentModel.DocumentLines.Where(l => l.OriginDocumentId == originDocumentId).ToList())
                    {
                        DocumentModel.DocumentLines.Remove(l);
                    }

                    var d = SourceDocuments.FirstOrDefault(d => d.Id == originDocumentId);

                    if (d != null)
                    {
                        SourceDocuments.Remove(d);
                    }

                }
                else
                {
                    // Removing a non-note line unlinks its origin only when that origin's note
                    // remains and no non-note lines of the origin are left. Example: origin D gave
                    // a note and two products. Removing one product keeps everything; removing the
                    // second also removes the note and unlinks D.
                    var l = DocumentModel.DocumentLines.FirstOrDefault(l => l.OriginDocumentId == originDocumentId && l.DocumentLineType == DocumentLineType.Note);

                    if (l != null && !DocumentModel.DocumentLines.Any(dl => dl.OriginDocumentId == originDocumentId && dl.DocumentLineType != DocumentLineType.Note))
                    {
                        foreach (var m in DocumentModel.DocumentLines.Where(l => l.OriginDocumentId == originDocumentId).ToList())
                        {
                            DocumentModel.DocumentLines.Remove(m);
                        }
                        var d = SourceDocuments.FirstOrDefault(d => d.Id == originDocumentId);

                        if (d != null)
                        {
                            SourceDocuments.Remove(d);
                        }
                    }
                }
            }

            // Group removal may have emptied the list, in which case there is nothing to select.
            if (DocumentModel.DocumentLines.Count == 0)
            {
                return;
            }

            // Keeps the selection near the removed line. For example, removing index 4 and leaving
            // 3 lines selects index 2.
            var selectedIndex = Math.Min(index, DocumentModel.DocumentLines.Count - 1);

            SelectedLine = DocumentModel.DocumentLines[selectedIndex];
        }

        private bool CanRemoveLine()
        {
            return SelectedLine != null;
        }

        [RelayCommand]
        public void PackLines()
        {
            // Gathers the allocations from all lines that have no pallet yet.
            var allocationsToPack = DocumentModel.DocumentLines.SelectMany(dl => dl.DocumentLineAllocations).Where(dla => dla.DestinationHandlingUnit == null).ToList();

            if (allocationsToPack.Count() == 0)
            {
                _messageDialogService.Show("Não existem produtos para paletizar", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Warning);
                return;
            }

            // Numbers the new pallet one past the highest counter among unsaved pallets, or 1 when
            // there are none. Saved pallets (with an Id) are not considered.
            int palletCounter = HandlingUnits.Where(hu => hu.Id == null).Select(hu => (int?)hu.Counter).Max().GetValueOrDefault() + 1;

            // For example, counter 3 gives the identifier "SSCC00000003", because D8 zero-pads to
            // eight digits.
            HandlingUnit handlingUnit = new HandlingUnit
            {
                HandlingUnitTypeId = _palletHandlingUnitType!.Id,
                Counter = palletCounter,
                HandlingUnitIdentifier = "SSCC" + palletCounter.ToString("D8")
            };

            HandlingUnits.Add(handlingUnit);

            // Every unpacked allocation goes onto this single new pallet.
            foreach (var allocation in allocationsToPack)
            {
                allocation.DestinationHandlingUnit = handlingUnit;
            }
        }

        private bool CanPackLines()
        {
            var allocationsToPack = DocumentModel.DocumentLines.SelectMany(dl => dl.DocumentLineAllocations).Where(dla => dla.DestinationHandlingUnit == null).ToList();

            if (allocationsToPack.Count() == 0)
            {
                return false;
            }

            return true;
        }

        [RelayCommand()]
        public void Cancel()
        {
            RequestClose?.Invoke();
        }

        /// <summary>
        /// Checks the header only, through DocumentValidator; the first failure reason is shown as
        /// a warning.
        /// </summary>
        protected bool Validate(Document document)
        {
            // Check Header
            ValidationResult documentValidationResult = _documentValidator.Validate(document);
            if (!documentValidationResult.IsValid)
            {
                _messageDialogService.Show(documentValidationResult.Reason, "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared by SaveAndFinish and CancelDocument, which pass the target status; with no
        /// argument the current status is kept.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSave))]
        public async Task Save(DocumentStatus? newDocumentStatus = null)
        {
            // Works on a clone, so a failed or cancelled save leaves the model as it was. The next
            // step keeps only section lines, note lines and lines with a product.
            Document document = DocumentModel.GetEntity().GetClone();

            // handling detached entities
            document.DocumentLines = document.DocumentLines.Where(dl => dl.DocumentLineType == DocumentLineType.Section || dl.DocumentLineType == DocumentLineType.Note || dl.Product != null).ToList();

            // Both the status entity and its Id are set, so the saved document carries the new
            // status.
            if (newDocumentStatus != null)
            {
                document.DocumentStatus = newDocumentStatus;
                document.DocumentStatusId = newDocumentStatus.Id;
            }

            // Validation
            if (!Validate(document))
            {
                return;
            }

            // When finishing, a prompt appears if any line's ordered quantity exceeds the sum of
            // its allocations, with null allocation lists counting as 0. For example, ordered 10
            // with allocations 6 and 3 (total 9) triggers the prompt.
            if(document.DocumentStatus.Code == "finished")
            {
                // lines whose allocations fall short of the ordered quantity
                if (document.DocumentLines.Any(dl => dl.OrderedQuantity > (dl.DocumentLineAllocations ?? new List<DocumentLineAllocation>()).Sum(dla => dla.Quantity)))
                {
                    if(_messageDialogService.Show("Existem linha não satisfeitas\n Tem a certeza que quer fechar o documento?", "Confirmação", MessageDialogButton.OKCancel, MessageDialogIcon.Question) == MessageDialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // Chosen before saving, because the save assigns an Id to a new document.
            string message = !document.Id.HasValue ? "Registo Criado!" : "Registo Atualizado!";
            try
            {
                document = await _documentService.SaveDocumentAsync(document);
                // Reloads by the returned Id, which refreshes lines, pallets, origin documents,
                // IsClosed and the change subscription from stored data.
                await LoadDocumentAsync(document.Id.Value);
                _toastManager.Show(message, "Successo", "WindowArea");
            }
            catch (Exception ex)
            {
                StringBuilder stringBuilder = new StringBuilder();

                // Walks the inner-exception chain, writing one line per message.
                for (var e = ex; e != null; e = e.InnerException)
                {
                    stringBuilder.AppendLine(e.Message);
                }

                _messageDialogService.Show("Erro: " + stringBuilder, "Erro", MessageDialogButton.OK, MessageDialogIcon.Warning);
            }
        }

        protected bool CanSave()
        {
            // Re-evaluated on every model property change and whenever DocumentModel is replaced.
            return DocumentModel.IsChanged;
        }

        [RelayCommand(CanExecute = nameof(CanSaveAndFinish))]
        public async Task SaveAndFinish()
        {
            // First throws if DocumentStatuses has no status with code "finished".
            var finishedDocumentStatus = DocumentStatuses.First(ds => ds.Code == "finished");
            await Save(finishedDocumentStatus);
        }

        protected bool CanSaveAndFinish()
        {
            if (DocumentModel.DocumentStatus == null)
            {
                return false;
            }

            // Finishing is offered only from the draft and open statuses, matching
            // IsConfirmButtonVisible.
            List<string> visibleStatusCodes = new List<string> { "draft", "open" };

            if (!visibleStatusCodes.Contains(DocumentModel.DocumentStatus.Code))
            {
                return false;
            }

            return true;
        }

        [RelayCommand(CanExecute = nameof(CanCancelDocument))]
        public async Task CancelDocument()
        {
            // Confirmation
            if (_messageDialogService.Show("Tem a certeza que quer cancelar este documento?\nEsta ação não pode ser anulada.", "Confirmação", MessageDialogButton.YesNo, MessageDialogIcon.Question) != MessageDialogResult.Yes)
            {
                return;
            }

            // Goes through Save with the current model, so it also validates and stores any
            // pending edits together with the canceled status.
            var canceledDocumentStatus = DocumentStatuses.First(ds => ds.Code == "canceled");
            await Save(canceledDocumentStatus);
        }

        protected bool CanCancelDocument()
        {
            if (DocumentModel.DocumentStatus == null)
            {
                return false;
            }

            // Same draft-or-open rule as CanSaveAndFinish, but saved documents are not required
            // here.
            List<string> visibleStatusCodes = new List<string> { "draft", "open" };

            if (!visibleStatusCodes.Contains(DocumentModel.DocumentStatus.Code))
            {
                return false;
            }

            return true;
        }

        [RelayCommand(CanExecute = nameof(CanPrintDocument))]
        private async Task PrintDocument()
        {
            var documentId = DocumentModel.Id;
            // Only saved documents print; CanPrintDocument applies the same check.
            if (documentId == null) return;

            try
            {
                // saved through this terminal's IDocumentService
                await _documentPrintingService.PrintDocument(documentId.Value, _terminal!.DocumentPrinter, _terminal.DocumentReport, _terminal.DocumentNumCopies, true);
            }
            catch (Exception ex)
            {
                // Print failures are logged and shown, but not rethrown.
                _logger.LogError(ex, "Erro impressão");
                _messageDialogService.Show(ex.Message, "Erro impressão");
            }
        }

        private bool CanPrintDocument()
        {
            if (!DocumentModel.Id.HasValue)
            {
                return false;
            }

            return true;
        }

        [RelayCommand(CanExecute = nameof(CanPrintPalletLabels))]
        private async Task PrintPalletLabels()
        {
            var documentId = DocumentModel.Id;
            if (documentId == null) return;

            try
            {
                // Uses the terminal's pallet label printer, report and copy count instead of its
                // document print settings.
                await _documentPrintingService.PrintPalletLabels(documentId.Value, _terminal!.PalletLabelPrinter, _terminal.PalletLabelReport, _terminal.PalletLabelNumCopies);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erro impressão");
                _messageDialogService.Show(ex.Message, "Erro impressão");
            }
        }

        private bool CanPrintPalletLabels()
        {
            if (!DocumentModel.Id.HasValue)
            {
                return false;
            }

            return true;
        }

            [RelayCommand]
        private void New()
        {
            // Replaces the current document with defaults, without saving or prompting.
            PrepareNewDocument(null);
        }

        [RelayCommand(CanExecute = nameof(CanDuplicate))]
        private void Duplicate()
        {
            DuplicateDocument();
        }

        private bool CanDuplicate()
        {
            // Only a saved document can be duplicated.
            return DocumentModel.Id.HasValue;
        }


        [RelayCommand(CanExecute = nameof(CanDelete))]
        private async Task Delete()
        {
            if (!DocumentModel.Id.HasValue)
            {
                return;
            }

            // Confirms and then sets the status through the service, without saving edits still
            // pending in the model.
            MessageDialogResult messageResult = _messageDialogService.Show("Tem a certeza que quer cancelar este documento?", "Confirmação", MessageDialogButton.YesNo, MessageDialogIcon.Question);

            if (messageResult != MessageDialogResult.Yes)
            {
                return;
            }

            try
            {
                await _documentService.SetDocumentStatusAsync(DocumentModel.Id!.Value, "canceled");
                // Reloads so the model reflects the stored canceled status.
                await LoadDocumentAsync(DocumentModel.Id!.Value);
            }
            catch (Exception ex)
            {
                _messageDialogService.Show("Erro ao cancelar documento: " + ex.Message, "Cancelar Documento", MessageDialogButton.OK, MessageDialogIcon.Warning);
            }
        }

        protected bool CanDelete()
        {
            if (!DocumentModel.Id.HasValue)
            {
                return false;
            }

            // Already-cancelled documents cannot be cancelled again.
            if (DocumentModel.DocumentStatus?.Code == "canceled")
            {
                return false;
            }

            return true;
        }

        [RelayCommand()]
        private async Task First()
        {
            // Navigation stays within the RM type and the model's current series.
            if (_rmDocumentType == null || DocumentModel.Series == null)
            {
                return;
            }

            var document = await _documentService.GetFirstAsync(_rmDocumentType.Id!.Value, DocumentModel.Series.Id!.Value);

            // Does nothing when the service finds no document or returns the one already shown. A
            // load replaces the model without saving or prompting.
            if (document == null || document.Id == DocumentModel.Id)
            {
                // No first document
                return;
            }

            await LoadDocumentAsync(document.Id!.Value);
        }

        [RelayCommand()]
        private async Task Next()
        {
            // Next and Previous need a saved document as their reference point.
            if (!DocumentModel.Id.HasValue)
            {
                return;
            }

            if (_rmDocumentType == null || DocumentModel.Series == null)
            {
                return;
            }

            // Looks up the document after the current one within the same type and series.
            var document = await _documentService.GetNextAsync(_rmDocumentType.Id!.Value, DocumentModel.Series.Id!.Value, DocumentModel.Id!.Value);

            if (document == null || document.Id == DocumentModel.Id)
            {
                // No next document
                return;
            }

            await LoadDocumentAsync(document.Id!.Value);
        }

        [RelayCommand()]
        private async Task Previous()
        {
            if (!DocumentModel.Id.HasValue)
            {
                return;
            }

            if (_rmDocumentType == null || DocumentModel.Series == null)
            {
                return;
            }

            // Looks up the document before the current one within the same type and series.
            var document = await _documentService.GetPreviousAsync(_rmDocumentType.Id!.Value, DocumentModel.Series.Id!.Value, DocumentModel.Id!.Value);

            if (document == null || document.Id == DocumentModel.Id)
            {
                // No previous document
                return;
            }

            await LoadDocumentAsync(document.Id!.Value);
        }


        [RelayCommand()]
        private async Task Last()
        {
            if (_rmDocumentType == null || DocumentModel.Series == null)
            {
                return;
            }

            // Same rules as First, taking the last document of the series instead.
            var document = await _documentService.GetLastAsync(_rmDocumentType.Id!.Value, DocumentModel.Series.Id!.Value);

            if (document == null || document.Id == DocumentModel.Id)
            {
                // No last document
                return;
            }

            await LoadDocumentAsync(document.Id!.Value);
        }
    }
}
